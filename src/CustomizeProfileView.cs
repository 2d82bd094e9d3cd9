/*
 * Last registration step, where the user picks a nickname. The email and passwords come from
 * MobileAuthenticationViewsManager.Credentials. When GarvoTia is the guest-transfer target, the
 * data goes to LoginManager.TransferGuest. Otherwise a registration request is posted, and on
 * success the user is logged in with the returned login and the stored password.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeProfileView : MobileAuthenticationView
{
    [SerializeField] private InputField _nick;
    [SerializeField] private Button _registerButton;
    [SerializeField] private Text _loginError;

    private void Start()
    {
        _loginError.text = string.Empty;
        _registerButton.onClick.AddListener(RegisterNewAccount);
    }

    /// <summary>
    /// Prefills the nickname from Credentials.Login each time the view is enabled. This only
    /// happens when the field, Credentials and its Login are all set.
    /// </summary>
    private void OnEnable()
    {
        if (_nick != null && Singleton<MobileAuthenticationViewsManager>.Instance.Credentials != null &&
            Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Login != null)
        {
            _loginError.text = string.Empty;
            _nick.text = Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Login;
        }
    }

    private void OnDestroy()
    {
        _registerButton.onClick.RemoveAllListeners();
    }

    private void RegisterNewAccount()
    {
        _loginError.text = string.Empty;

        // On this branch TransferGuest gets an empty first argument and the nickname in third
        // place. The fade is not raised here.
        if (LoginManager.GuestTransferTargetLoginType == LoginType.GarvoTia)
        {
            Singleton<LoginManager>.Instance.TransferGuest(string.Empty,
                Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Email,
                _nick.text,
                Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Pass);
        }
        else
        {
            UpdateFade(true);

            var registerData = new MobileAuthenticationViewsManager.RegisterData
            {
                Email = Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Email,
                Pass = Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Pass,
                RePass = Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.RePass,
                Login = _nick.text
            };

            // The host and game number for the registration request come from the app start
            // parameters.
            var startParams = Singleton<MobileAppParams>.Instance.GetStartParams();
            var registrationFeed = new GDRegistrationFeed(startParams.XmlHost, startParams.GameNumber);

            registrationFeed.RequestAsync(OnSuccess, OnError, registerData);
        }
    }

    private void OnSuccess(string login)
    {
        _loginError.text = string.Empty;
        Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.GarvoTia;

        LoginManager.GuestTransferTargetLoginType = LoginType.None;

        Singleton<LoginManager>.Instance.LogIn(login,
            Singleton<MobileAuthenticationViewsManager>.Instance.Credentials.Pass, false);
    }

    private void OnError(string error)
    {
        // Resets the last login type and hides the fade so the user can fix the nickname and
        // retry. The error text stays until the next attempt clears it.
        Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.None;
        UpdateFade(false);
        _loginError.text = error;
    }
}
