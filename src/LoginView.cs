/*
 * Sign-in form for an existing account. The login button raises the fade, records GarvoTia as the
 * last login type, clears any guest-transfer target, and passes the typed login and password to
 * LoginManager. The forgot and register buttons only switch views.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginView : MobileAuthenticationView
{
    [SerializeField]
    private Button _loginButton;

    [SerializeField]
    private Button _forgotButton;

    [SerializeField]
    private Button _registerButton;

    [SerializeField]
    private InputField _login;

    [SerializeField]
    private InputField _pass;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private GameObject _errorPanel;

    /// <summary>
    /// A null or empty message hides the panel and keeps its old text. ShowLoginView passes an
    /// empty string to clear the panel.
    /// </summary>
    public override void UpdateMessagePanel(string message)
    {
        if (!string.IsNullOrEmpty(message))
        {
            _errorPanel.SetActive(true);
            _errorText.text = message;
        }
        else
        {
            _errorPanel.SetActive(false);
        }
    }

    private void Start()
    {
        UpdateFade(false);
        _loginButton.onClick.AddListener(delegate
        {
            UpdateFade(true);

            Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.GarvoTia;
            LoginManager.GuestTransferTargetLoginType = LoginType.None;
            
            Singleton<LoginManager>.Instance.LogIn(_login.text, _pass.text, false);
        });

        _forgotButton.onClick.AddListener(delegate { Singleton<MobileAuthenticationViewsManager>.Instance.ShowRemindPasswordView(); });

        _registerButton.onClick.AddListener(delegate { Singleton<MobileAuthenticationViewsManager>.Instance.ShowRegisterView(); });

        AddListenersToInputFields();
    }

    /// <summary>
    /// When an edit ends, the field is deactivated, which takes focus off it once the value is
    /// committed.
    /// </summary>
    private void AddListenersToInputFields()
    {
        _login.onEndEdit.AddListener(delegate (string value) { _login.DeactivateInputField(); });

        _pass.onEndEdit.AddListener(delegate (string value) { _pass.DeactivateInputField(); });
    }

    private void OnDestroy()
    {
        _loginButton.onClick.RemoveAllListeners();
        _forgotButton.onClick.RemoveAllListeners();
        _registerButton.onClick.RemoveAllListeners();
    }
}
