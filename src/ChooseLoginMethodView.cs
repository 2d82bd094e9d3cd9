/*
 * Shows the first sign-in screen and offers three ways into LoginManager: registering an account,
 * Facebook, or a guest account. Start adds the button listeners and OnDestroy removes them. Each
 * click records the chosen login type and sends one analytics event that names the route.
 * MobileAuthenticationViewsManager sends error text in through UpdateMessagePanel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLoginMethodView : MobileAuthenticationView
{
    [SerializeField]
    private Button _garvotiaLoginButton;

    [SerializeField]
    private Button _fbLoginButton;

    [SerializeField]
    private Button _guestButton;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private GameObject _errorPanel;

    [SerializeField]
    private GameObject _gdConnection;

    [SerializeField]
    private GameObject _orObject;

    [SerializeField]
    private GameObject _guestConnection;

    /// <summary>
    /// A null or empty message hides the panel but leaves the old text in place. Any other message
    /// shows the panel with that text.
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

    /// <summary>
    /// Awake runs before Start, so these objects are already off before the first frame. When
    /// HideGuest is set, the guest button and its separator stay hidden too.
    /// </summary>
    private void Awake()
    {
        this._gdConnection.SetActive(false);
        this._orObject.SetActive(false);
        if (Singleton<LocalClientSettingsService>.Instance.HideGuest)
        {
            this._orObject.SetActive(false);
            this._guestConnection.SetActive(false);
        }
    }

	private void Start()
	{
        _garvotiaLoginButton.onClick.AddListener(OnGarvotiaClick);
        _fbLoginButton.onClick.AddListener(OnFacebookClick);
        _guestButton.onClick.AddListener(OnGuestClick);
	}

	private void OnDestroy()
	{
        _garvotiaLoginButton.onClick.RemoveListener(OnGarvotiaClick);
        _fbLoginButton.onClick.RemoveListener(OnFacebookClick);
        _guestButton.onClick.RemoveListener(OnGuestClick);
	}

    /// <summary>
    /// This click does not log in. It marks GarvoTia as the transfer target and moves to the
    /// register view, so the fade is not raised here.
    /// </summary>
    private void OnGarvotiaClick()
    {
        Singleton<LoginManager>.Instance.SetGuestTransferTargetLoginType(LoginType.GarvoTia);
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowRegisterView();

        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLoginEvent("garvotia"));
    }

    private void OnFacebookClick()
    {
        UpdateFade(true);

        Singleton<LoginManager>.Instance.SetGuestTransferTargetLoginType(LoginType.Facebook);
        Singleton<LoginManager>.Instance.LogIn(new FacebookProvider());

        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLoginEvent("facebook"));
    }

    private void OnGuestClick()
    {
        UpdateFade(true);

        // Stored guest credentials are reused only when both the login and the password are
        // non-empty. Otherwise a new guest account is requested, and the analytics event tells the
        // two cases apart.
        if (!string.IsNullOrEmpty(Singleton<LocalClientSettingsService>.Instance.GuestLogin) &&
            !string.IsNullOrEmpty(Singleton<LocalClientSettingsService>.Instance.GuestPass))
        {
            Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.Guest;
            Singleton<LoginManager>.Instance.LogIn(Singleton<LocalClientSettingsService>.Instance.GuestLogin,
                Singleton<LocalClientSettingsService>.Instance.GuestPass, true);

            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLoginEvent("guest"));
        }
        else
        {
            Singleton<LoginManager>.Instance.GetNewGuestAccount();
            
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLoginEvent("new_guest"));
        }
    }
}
