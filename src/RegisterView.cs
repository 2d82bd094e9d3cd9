/*
 * Registration form with email, password and repeated-password fields. Selecting a field clears
 * its warning and opens a touch keyboard. Ending an edit marks the field as touched and validates
 * it, showing a localized warning and the error background. The register button, if both passwords
 * match, chains a validation feed and then a login-proposal feed. The entered data and proposed
 * login are then passed to MobileAuthenticationViewsManager, which opens the customize-profile
 * view. A failure in either feed removes the fade and shows the error in _globalError.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Register new account view.
/// </summary>
public class RegisterView : MobileAuthenticationView 
{
    [SerializeField]
    private Button _register;
    [SerializeField]
    private Button _login;

    [SerializeField]
    private InputField _email;
    [SerializeField]
    private InputField _pass;
    [SerializeField]
    private InputField _rePass;

    [SerializeField]
    private Image _emailBg;
    [SerializeField]
    private Image _passBg;
    [SerializeField]
    private Image _rePassBg;

    [SerializeField]
    private Text _emailWarning;
    [SerializeField]
    private Text _passWarning;
    [SerializeField]
    private Text _rePassWarning;

    [SerializeField]
    private Sprite _bgNormal;

    [SerializeField]
    private Sprite _bgError;

    [SerializeField]
    private Text _globalError;

    /// <summary>
    /// Set on a field's first end-edit, so the password checks skip a field the user has not
    /// touched yet.
    /// </summary>
    private bool _emailValidated;
    private bool _passValidated;
    private bool _rePassValidated;

    /// <summary>
    /// Restores normal backgrounds and clears all text; the touched flags keep their values.
    /// </summary>
    public void ResetPanel()
    {
        _emailBg.sprite = _bgNormal;
        _passBg.sprite = _bgNormal;
        _rePassBg.sprite = _bgNormal;
        _emailWarning.enabled = false;
        _passWarning.enabled = false;
        _rePassWarning.enabled = false;
        _email.text = string.Empty;
        _pass.text = string.Empty;
        _rePass.text = string.Empty;
        _globalError.text = string.Empty;
    }

    public override void UpdateMessagePanel(string message)
    {
        // Null and empty messages both clear the panel.
        if (!string.IsNullOrEmpty(message))
        {
            _globalError.text = message;
        }
        else
        {
            _globalError.text = string.Empty;
        }
    }

    #region Events
    
    private void Start()
    {
        _login.onClick.AddListener(() => 
        { 
            Singleton<MobileAuthenticationViewsManager>.Instance.ShowLoginView(false); 
        });

        _register.onClick.AddListener(ValidateRegistrationData);

        AddListenersToInputFields();
        // The panel starts empty and without warnings once the listeners are attached.
        ResetPanel();
    }

    private void AddListenersToInputFields()
    {
        // When input field is selected show keyboard
        EventTrigger trigger = _email.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();

        // email keyboard on email input field, without autocorrection
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Select;
        entry.callback.AddListener((eventData) => { TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.EmailAddress, false, false, true); _emailWarning.enabled = false; _emailBg.sprite = _bgNormal; } );
        trigger.triggers.Add(entry);

        // default keyboard on pass input field, without autocorrection
        trigger = _pass.gameObject.AddComponent<EventTrigger>();
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Select;
        entry.callback.AddListener((eventData) => { TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, true); _passWarning.enabled = false; _passBg.sprite = _bgNormal; } );
        trigger.triggers.Add(entry);

        // default keyboard on rePass input field, without autocorrection
        trigger = _rePass.gameObject.AddComponent<EventTrigger>();
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Select;
        entry.callback.AddListener((eventData) => { _rePassWarning.enabled = false; _rePassBg.sprite = _bgNormal; TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, true); } );
        trigger.triggers.Add(entry);

        // Validation runs only when editing ends, not on each keystroke.
        _email.onEndEdit.AddListener((value) => 
        { 
            _emailValidated = true;
            ValidateMailAddress(value); 
        });

        _pass.onEndEdit.AddListener((value) => 
        { 
            // The other field's current text is passed in, so editing the password also rechecks
            // the match if the repeat field was already touched.
            _passValidated = true; BothPasswordsValidation(value, _rePass.text); 
        });

        _rePass.onEndEdit.AddListener((value) =>
        { 
            _rePassValidated = true; BothPasswordsValidation(_pass.text, value); 
        });
    }

    private void DeselectAllFields()
    {
        _email.DeactivateInputField();
    }

    private void OnDestroy()
    {
        _login.onClick.RemoveAllListeners();
        _register.onClick.RemoveAllListeners();
    }

    #endregion

    private void ValidateRegistrationData()
    {
        // The request starts whenever the two password texts match; otherwise the click does
        // nothing. The per-field warning state is not consulted.
        if (_pass.text == _rePass.text)
        {
            UpdateFade(true);
            var startParams = Singleton<MobileAppParams>.Instance.GetStartParams();
            var validationFeed = new NewAccountValidationFeed(startParams.XmlHost, startParams.GameNumber);
            // On success the feed passes the email to LoginProposalRequest, which chains the
            // second request.
            validationFeed.RequestAsync(LoginProposalRequest, OnValidationError, _email.text, _pass.text);
        }
    }

    private void LoginProposalRequest(string email)
    {
        var startParams = Singleton<MobileAppParams>.Instance.GetStartParams();
        var proposalFeed = new LoginProposalFeed(startParams.XmlHost, startParams.GameNumber);
        proposalFeed.RequestAsync(OpenCustomizeProfileView, OnValidationError, email);
    }

    /// <summary>
    /// The fields are read again at this point, not when the first request was sent.
    /// </summary>
    private void OpenCustomizeProfileView(string proposedLogin)
    {
        UpdateFade(false);
        MobileAuthenticationViewsManager.RegisterData data = new MobileAuthenticationViewsManager.RegisterData();
        data.Email = _email.text;
        data.Pass = _pass.text;
        data.RePass = _rePass.text;
        data.Login = proposedLogin;
        Singleton<MobileAuthenticationViewsManager>.Instance.Credentials = data;
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowCustomizeProfileView();
    }

    private void OnValidationError(string error)
    {
        UpdateFade(false);
        UpdateMessagePanel(error);
    }

    #region Validate fields
    
    private void ValidateMailAddress(string email)
    {
        var isValid = new RegexUtilities().IsValidEmail(email);
        if (isValid)
        {
            _emailWarning.enabled = false;
        }
        else
        {
            // Empty text gets EMPTY_FIELD, other invalid text gets INCORRECT_EMAIL. A valid
            // address only hides the warning; the background is restored on select.
            _emailWarning.GetComponent<LocalizableText>().IDS = email.Length > 0 ? "IDS_MOBILE_INCORRECT_EMAIL" : "IDS_MOBILE_EMPTY_FIELD";
            _emailWarning.enabled = true;
            _emailBg.sprite = _bgError;
        }
    }

    private void ValidatePassword(string pass)
    {
        // The minimum is six characters: "" gives EMPTY_FIELD, "abc" gives TOO_SHORT, "abcdef"
        // passes.
        if (pass.Length < 6)
        {
            _passWarning.GetComponent<LocalizableText>().IDS = pass.Length == 0 ? "IDS_MOBILE_EMPTY_FIELD" : "IDS_MOBILE_TOO_SHORT";
            _passWarning.enabled = true;
            _passBg.sprite = _bgError;
        }
        else
        {
            _passWarning.enabled = false;
            _passBg.sprite = _bgNormal;
        }
    }

    private void ValidateRePassword(string pass, string rePass)
    {
        // An empty repeat is reported as EMPTY_FIELD before any comparison. "abc" against "abd"
        // gives DIFFERENT_PASSWORDS, and the comparison is case-sensitive.
        if (rePass.Length == 0 || !pass.Equals(rePass))
        {
            _rePassWarning.GetComponent<LocalizableText>().IDS = rePass.Length == 0 ? "IDS_MOBILE_EMPTY_FIELD" : "IDS_MOBILE_DIFFERENT_PASSWORDS";
            _rePassWarning.enabled = true;
            _rePassBg.sprite = _bgError;
        }
        else
        {
            _rePassWarning.enabled = false;
            _rePassBg.sprite = _bgNormal;
        }
    }

    /// <summary>
    /// Each check runs only for a field already touched. For example, after editing just the
    /// password, no warning appears on the repeat field.
    /// </summary>
    private void BothPasswordsValidation(string pass, string rePass)
    {
        if (_passValidated)
        {
            ValidatePassword(pass);
        }

        if (_rePassValidated)
        {
            ValidateRePassword(pass, rePass);
        }
    }
    #endregion
}
