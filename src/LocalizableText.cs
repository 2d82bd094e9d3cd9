/*
 * A Unity component that fills the Text on its own GameObject with the translation of the key in
 * _ids. The translation is formatted with translated parameters, can get literal affixes and can
 * be upper-cased. On Start it registers with LocalizationManager so a language change translates
 * it again, and it unregisters on destroy. The setters translate again only when the value
 * actually changes. A key written as "{+}KEY" or "KEY{:}" gets the braced text added as a prefix
 * or suffix without translating it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizableText : MonoBehaviour
{
    [SerializeField]
    private string _ids;

    [SerializeField]
    private bool _upperCase;

    [SerializeField]
    private List<string> _parameters;

    private Text _text;

    public bool UpperCase
    {
        get { return _upperCase; }
        set
        {
            if (_upperCase != value)
            {
                _upperCase = value;
                Translate();
            }
        }
    }

    public string IDS
    {
        get { return _ids; }
        set
        {
            // A non-null key that differs is trimmed before it is stored. A null value fails the
            // first test and stores an empty string through the second branch.
            if (_ids != value && value != null)
            {
                _ids = value.Trim();
                Translate();
            }
            else if (string.IsNullOrEmpty(value))
            {
                _ids = string.Empty;
                Translate();
            }
        }
    }

    public void Start()
    {
        LocalizationManager.AddLocalizableTextComponent(this);
        Translate();
    }

    public void OnDestroy()
    {
        LocalizationManager.RemoveLocalizableTextComponent(this);
    }

    public string GetParameter(int index)
    {
        // Returns null when there is no list or the index is past its end.
        if (_parameters != null && index < _parameters.Count)
        {
            return _parameters[index];
        }

        return null;
    }

    public void SetParameter(int index, string value)
    {
        // Cannot grow the list: an index past the end is ignored.
        if (_parameters != null && index < _parameters.Count && _parameters[index] != value)
        {
            _parameters[index] = value;
            Translate();
        }
    }

    public void SetParameters(List<string> parameters)
    {
        // Only the list reference is stored, so later changes to the caller's list show up at the
        // next Translate.
        _parameters = parameters;
        Translate();
    }

    /// <summary>
    /// GetPrefix and GetSufix remove the braces from _ids itself, so the key is put back after its
    /// translation and the affixes apply on every translation.
    /// </summary>
    public void Translate()
    {
        // Without a Text on the same GameObject, nothing is done.
        _text = GetComponent<Text>();
        if (_text != null)
        {
            if (string.IsNullOrEmpty(_ids))
            {
                // Processing goes on after this, so an empty key can still end up with affixes.
                _text.text = string.Empty;
            }

            // GetPrefix and GetSufix strip the braces from _ids, so the original key is saved here
            // first.
            string ids = _ids;
            string prefix = GetPrefix();
            string sufix = GetSufix();

            string translation = LocalizationManager.GetText(_ids);
            _ids = ids;
            if (_parameters == null || _parameters.Count == 0)
            {
                _text.text = translation;
            }
            else
            {
                List<string> parametersReplaced = new List<string>();
                foreach (var parameter in _parameters)
                {
                    // Each parameter is looked up as a key too; a parameter with no entry, such as
                    // "500", comes back unchanged.
                    parametersReplaced.Add(LocalizationManager.GetText(parameter));
                }

                // A translation of "Win {0}" with parameter "500" gives "Win 500".
                _text.text = string.Format(translation, parametersReplaced.ToArray());
            }

            if (_upperCase)
            {
                _text.text = _text.text.ToUpper();
            }

            if (!string.IsNullOrEmpty(prefix))
            {
                _text.text = prefix + _text.text;
            }
            if (!string.IsNullOrEmpty(sufix))
            {
                _text.text = _text.text + sufix;
            }

            if (_upperCase)
            {
                // This repeat also upper-cases the affixes, which were added after the first pass.
                _text.text = _text.text.ToUpper();
            }
        }
    }

    /// <summary>
    /// Applies only when '{' is the first character: "{+}BONUS" yields "+" and leaves _ids as
    /// "BONUS".
    /// </summary>
    private string GetPrefix()
    {
        string result = string.Empty;
        int lowerIndex = _ids.IndexOf("{", System.StringComparison.InvariantCulture);
        int upperIndex = _ids.IndexOf("}", System.StringComparison.InvariantCulture);
        if (lowerIndex == 0 && upperIndex > 0)
        {
            result = _ids.Substring(lowerIndex + 1, upperIndex - lowerIndex - 1);
            _ids = _ids.Remove(lowerIndex, upperIndex - lowerIndex + 1);
        }
        return result;
    }

    /// <summary>
    /// Applies only when '{' comes after the start and '}' is the last character: "COINS{:}" yields
    /// ":". Because it runs after GetPrefix, "{+}COINS{:}" gives both affixes.
    /// </summary>
    private string GetSufix()
    {
        string result = string.Empty;
        int lowerIndex = _ids.IndexOf("{", System.StringComparison.InvariantCulture);
        int upperIndex = _ids.IndexOf("}", System.StringComparison.InvariantCulture);
        if (lowerIndex > 0 && upperIndex == _ids.Length - 1)
        {
            result = _ids.Substring(lowerIndex + 1, upperIndex - lowerIndex - 1);
            _ids = _ids.Remove(lowerIndex, upperIndex - lowerIndex + 1);
        }
        return result;
    }
}
