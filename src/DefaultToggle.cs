/*
 * Wraps a Toggle so its on state and interactable flag can be set before or after Awake, and
 * raises onChange whenever the toggle's value changes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class DefaultToggle : MonoBehaviour {

    public System.Action<bool> onChange;

    [SerializeField] private Text _labelText;
    [SerializeField] private Color _nonInteractableTextColor = new Color32(53, 54, 59, 255);

    private Color _normalTextColor;

    /// <summary>
    /// Values set before Awake are kept here and pushed onto the Toggle in Awake.
    /// </summary>
    private bool _interactable = true;

    private Toggle _toggle;
    private bool _isOn;

    public bool Interactable {

        get { return _interactable; }
        set {
            _interactable = value;
            if (_toggle) {
                _toggle.interactable = _interactable;

                // The label colour only changes once the Toggle has been found, so setting this
                // before Awake leaves the label as it is.
                if (!value) {
                    _labelText.color = _nonInteractableTextColor;
                }
                else {
                    _labelText.color = _normalTextColor;
                }
            }
        }
    }

    public bool IsOn {
        get { return _isOn; }
        set {

            // Toggle.isOn fires onValueChanged when the value really changes, so after Awake this
            // setter also raises onChange.
            _isOn = value;

            if (_toggle) {
                _toggle.isOn = _isOn;
            }
        }
    }

    protected void Awake() {
        _toggle = GetComponent<Toggle>();
        _toggle.interactable = _interactable;

        // This runs before the listener is added, so applying the stored value in Awake never
        // raises onChange.
        _toggle.isOn = _isOn;

        _toggle.onValueChanged.AddListener((value) => {
            _isOn = value;

            if (onChange != null) {
                onChange.Invoke(value);
            }
        });

        // The normal colour is read from the label as it is at Awake time, so Interactable = true
        // restores that colour later.
        _normalTextColor = _labelText.color;
    }
}
