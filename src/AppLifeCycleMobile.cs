/*
 * Drives the mobile startup and reconnection flow. Awake sets up the screen, start parameters,
 * login screen and LoginManager callbacks, then starts a network check. From there control goes
 * from the network check to the maintenance check, then to analytics and the login choice.
 * AppDataReady saves the credentials and initializes ConnectionManager, and its rooms-ready
 * callback opens the virtual lobby and the game scene. Session data arrives in OnSessionDataReady,
 * and the lobby coroutine sends the first server requests. Logout, an unexpected lobby close or a
 * long stay in the background closes all connections and reloads the GameMobile scene, with
 * _userLogout and _connectionError deciding the lobby-close case.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
///     Класс жизненного цикла мобильного приложения.
/// </summary>
public class AppLifeCycleMobile : AppLifeCycle
{
    /// <summary>
    /// Minimum time away, in the units returned by TimeUtils.GetTimestampNow, before a resume
    /// forces a full reload.
    /// </summary>
    private const long BACKGROUND_REFRESH_MIN_TIME = 20;

    [SerializeField] private Transform _loginScreenPrefab;

    private MobileStartParams _startParams;
    private LoginData _loginData;
    private MobileSessionParams _sessionParams;

    /// <summary>
    /// Zero means the app has not gone to the background since Awake, and OnApplicationPause skips
    /// the reload check in that case.
    /// </summary>
    private long _goIntoBackgroundTimestamp;

    /// <summary>
    /// Set before each intentional shutdown (quit, logout, background reload) and inside
    /// VirtualLobbyClosed itself, so the resulting lobby close does not start a second reload.
    /// </summary>
    private bool _userLogout;
    /// <summary>
    /// Set when the lobby rejects the connection and cleared on each RoomsReady; while it is set, a
    /// lobby close does not reload the scene.
    /// </summary>
    private bool _connectionError;

    private Transform _loginViewsManager;


    protected override void Awake()
    {
        base.Awake();

        // Keeps the device screen from dimming while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        _goIntoBackgroundTimestamp = 0;

        Application.targetFrameRate = 60;

        // SetAffiliate must run before GetStartParams, because the start params copy the affiliate
        // ID it chooses.
        Singleton<MobileAppParams>.Instance.SetAffiliate();

        _startParams = Singleton<MobileAppParams>.Instance.GetStartParams();

        // The analytics factories are initialized here with the start params, and again in
        // OnSessionDataReady once the player ID, access source and new-user info arrive.
        InitializeAnalyticsFactories(_sessionParams.PlayerID, _startParams.AffiliateID, _startParams.LocaleChain,
            _sessionParams.AccessSource,
            _startParams.TimeZone, _sessionParams.NewUserInfo, _startParams.GameNumber);

        _loginViewsManager = Instantiate(_loginScreenPrefab);
        _loginViewsManager.GetComponent<MobileAuthenticationViewsManager>().InitializeScrollSnaps();
        Singleton<LoginManager>.Instance.Initialize(_startParams.XmlHost, _startParams.GameNumber,
            _startParams.LocaleChain);
        // These callbacks send login results back here: errors go to LoginError, logout goes to
        // LoggedOut, and credentials go to AppDataReady, which continues startup.
        Singleton<LoginManager>.Instance.onError = LoginError;
        Singleton<LoginManager>.Instance.onLoggedOut = LoggedOut;
        Singleton<LoginManager>.Instance.onCredentialsReady = AppDataReady;

        Singleton<SoundManager>.Instance.Init();
        Singleton<ClientSettingsService>.Instance.Initialize();

        // Starts the check loop: network check, then maintenance check, whose retry action calls
        // this method again.
        CheckNetworkConnection();
    }

    private void CheckNetworkConnection()
    {
        Singleton<NetworkAvailabilityChecker>.Instance.CheckNetworkAvailability(_startParams.XmlHost,
            CheckMaintenance);
    }

    private void CheckMaintenance()
    {
        // NetworkConnectionStable runs when no maintenance is reported; on an error or active
        // maintenance, the retry on the shown view restarts from the network check.
        MaintenanceLogic.CheckMaintenance(_startParams.XmlHost, _startParams.GameNumber, NetworkConnectionStable,
            CheckNetworkConnection);
    }

    private void NetworkConnectionStable()
    {
        AppsFlyerManager appsFlyerTest = Singleton<AppsFlyerManager>.Instance;

        // With affiliate 0, the optional second tracker is registered only if
        // SupportedAffiliate(0) returns true.
        InitalizeAnalytics(_startParams.XmlHost, 0);
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateAppStartEvent());

        Singleton<SoundManager>.Instance.PlaySound(SoundName.dashboard_song, SoundType.MUSIC, "CONTEXT_DASHBOARD");

        Singleton<ABTestManager>.Instance.Initialize(null);

        // Hands control to LoginManager, which reports back through the callbacks wired in Awake.
        Singleton<LoginManager>.Instance.ChooseLoginOptions();
    }

    private void AppDataReady(string login, string hashedPassword)
    {
        _loginData.Login = login;
        _loginData.HashedPassword = hashedPassword;
        // The credentials are stored only for the Guest and GarvoTia login types; any other type
        // is not saved.
        switch (Singleton<LocalClientSettingsService>.Instance.LastLoginType)
        {
            case LoginType.Guest:
                Singleton<LocalClientSettingsService>.Instance.GuestLogin = _loginData.Login;
                Singleton<LocalClientSettingsService>.Instance.GuestPass = _loginData.HashedPassword;
                break;
            case LoginType.GarvoTia:
                Singleton<LocalClientSettingsService>.Instance.GarvotiaLogin = _loginData.Login;
                Singleton<LocalClientSettingsService>.Instance.GarvotiaPass = _loginData.HashedPassword;
                break;
        }

        // Registered before connecting, so the session handler is in place whenever
        // MobileAppParams.SetSessionParams is called.
        Singleton<MobileAppParams>.Instance.OnSessionDataReady = OnSessionDataReady;

        // RoomsReady and RoomsFailed are the two outcomes of this call, and RoomsFailed's retry
        // repeats it with the same stored credentials.
        Singleton<ConnectionManager>.Instance.Initialize(RoomsReady, RoomsFailed,
            _startParams.GameNumber, _startParams.VirtualLobbyRoom,
            _startParams.XmlHost, _loginData.Login, _loginData.HashedPassword, _startParams.AffiliateID,
            _startParams.LocaleChain, _startParams.GameInstance);
    }

    protected override void RoomsReady()
    {
        // Cleared on each successful rooms step so that a later unexpected lobby close reloads the
        // scene again.
        _connectionError = false;

        Singleton<ConnectionManager>.Instance.ConnectToVirtualLobby(VirtualLobbyConnected, VirtualLobbyClosed,
            VirtualLobbyConnectionReject);

        InstantiateGameScene();

        // Unity expects a single enabled AudioListener, so the login screen's listener is turned
        // off once the game scene exists.
        var audioListenerComponent = _loginViewsManager.GetComponentInChildren<AudioListener>();
        if (audioListenerComponent != null)
        {
            audioListenerComponent.enabled = false;
        }
    }

    protected void RoomsFailed()
    {
        string error = LocalizationManager.GetText("IDS_MOBILE_UNABLE_CONNECT");
        // The retry action rebuilds the connection with the same start params and saved
        // credentials, so RoomsFailed can repeat until RoomsReady is reached.
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowConnectionErrorView(error, () =>
        {
            Singleton<ConnectionManager>.Instance.Initialize(RoomsReady, RoomsFailed, _startParams.GameNumber,
                _startParams.VirtualLobbyRoom, _startParams.XmlHost, _loginData.Login, _loginData.HashedPassword,
                _startParams.AffiliateID, _startParams.LocaleChain, _startParams.GameInstance);
        });
    }

    private void OnSessionDataReady(MobileSessionParams sessionParams)
    {
        // Kept for VirtualLobbyConnectedCoroutine, which reads PlayerID from it for the purchase
        // setup.
        _sessionParams = sessionParams;

        Singleton<ApplicationLogger>.Instance.Initialize(_loginData.Login, _startParams.VirtualLobbyRoom,
            _startParams.AffiliateID, _sessionParams.NewUserInfo,
            _startParams.LocaleChain, _startParams.TimeZone);

        // The second analytics initialization, now with the player ID, access source and new-user
        // info from the session.
        InitializeAnalyticsFactories(_sessionParams.PlayerID, _startParams.AffiliateID, _startParams.LocaleChain,
            _sessionParams.AccessSource, _startParams.TimeZone, _sessionParams.NewUserInfo, _startParams.GameNumber);

        // Hides the login screen once a session exists.
        _loginViewsManager.gameObject.SetActive(false);

        Singleton<PlayerManager>.Instance.Initialize(_startParams.XmlHost, _startParams.GameNumber);
        Singleton<BuddiesManager>.Instance.Initialize(_startParams.GameNumber);
        Singleton<MissionService>.Instance.Init(_startParams.GameNumber, _startParams.LocaleChain);
        Singleton<CrmService>.Instance.Initialize();
    }

    protected override IEnumerator VirtualLobbyConnectedCoroutine()
    {
        //Загружаем настройки пользователя с сервера.
        Singleton<ClientSettingsService>.Instance.RequestSettings();

        Singleton<TableManager>.Instance.Initialize();

        // Each yield return null puts the rest off to the next frame, so the startup requests are
        // spread over three frames.
        yield return null;

        Singleton<CrmManager>.Instance.Initialize();

        // Sent first, ahead of the A/B test, jackpot arena and daily bonus requests on the same
        // connection.
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendClientIdentificationMessage();
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendUserCommandMessage(
            UserCommandType.EUCMD_ABTEST_INFO_GET, 0);
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendJackpotArenaInfoGetUserCommand();
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendProgressiveDailyBonusInfoGetUserCommand();

        yield return null;

        Singleton<MissionService>.Instance.GetMissionInfo();

        Singleton<GrindManager>.Instance.GetGrindInfo();
        Singleton<GrindManager>.Instance.GetGrindStakesModifies();
        Singleton<GrindManager>.Instance.GetArenaGrindStakesModifies();

        Singleton<VIPManager>.Instance.InitVIP();
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage("get_planned_tournaments",
            "{}");

        MobileNotificationsManager mobileNotificationsManager = Singleton<MobileNotificationsManager>.Instance;

        Singleton<BonusManager>.Instance.Initialize();

        //Чтобы проинициализировать ShopService. Не очень хорошая заглушка, но работает.
        ShopService shopService = Singleton<ShopService>.Instance;

        // Uses _sessionParams.PlayerID, which OnSessionDataReady sets.
        Singleton<IAPManager>.Instance.Initialize(_startParams.XmlHost, _startParams.GameNumber, _sessionParams.PlayerID,
            _startParams.AffiliateID,
            _startParams.LocaleChain);
    }

    protected override void VirtualLobbyConnectionReject(string message)
    {
        // Setting _connectionError keeps the following lobby close from reloading the scene, and
        // LastLoginType is reset to None before the error is shown.
        IsConnected = false;
        _connectionError = true;
        Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.None;
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowErrorMessage(message);
    }

    protected void OnApplicationQuit()
    {
        // Marks the shutdown as intentional, so a lobby close during quit does not load the scene
        // again.
        _userLogout = true;
    }

    protected override void VirtualLobbyClosed()
    {
        IsConnected = false;

        // A reload happens only for an unexpected close, meaning not after logout, quit, a
        // background refresh or a rejection.
        if (!_userLogout && !_connectionError)
        {
            // Set first so that any further close callback during the teardown below does not
            // start another reload.
            _userLogout = true;

            if (Singleton<ConnectionManager>.Instance != null)
            {
                Singleton<ConnectionManager>.Instance.VirtualLobbyConnection = null;
                Singleton<ConnectionManager>.Instance.CloseAllConnections();
            }

            if (!Singleton<ConnectionManager>.Instance.GetOldVersion)
            {
                SceneManager.LoadScene("GameMobile");
            }
        }
    }

    protected void InitalizeAnalytics(string xmlHost, int affiliateID)
    {
        // The main tracker is registered on every call, and a second one is added only for
        // affiliates that SupportedAffiliate accepts.
        GarvotiaTracker garvotiaTracker = new GarvotiaTracker(xmlHost);
        Singleton<AnalyticsManager>.Instance.RegisterTracker(garvotiaTracker);

        if (FacebookTracker.SupportedAffiliate(affiliateID))
        {
            FacebookTracker facebookTracker = new FacebookTracker();
            Singleton<AnalyticsManager>.Instance.RegisterTracker(facebookTracker);
        }
    }

    private void LoggedOut(bool transferAccount)
    {
        // The last login type is kept during an account transfer; for a plain logout it is reset
        // to None.
        if (!transferAccount)
        {
            Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.None;
        }

        // Marked as intentional before the connections close, so VirtualLobbyClosed does not start
        // its own reload.
        _userLogout = true;
        Singleton<ConnectionManager>.Instance.CloseAllConnections();
        SceneManager.LoadScene("GameMobile");
    }

    private void LoginError(LoginManager.Stage stage, int errorCode, string errorMessage)
    {
        Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.None;

        // Placeholder text; each known stage overwrites it, and the default case shows
        // errorMessage directly instead.
        var nextAuthError = "LoginError";

        switch (stage)
        {
            case LoginManager.Stage.Token:
                // errorCode is format argument 0 and errorMessage is argument 1 in the localized
                // template.
                nextAuthError = string.Format(LocalizationManager.GetText("IDS_MOBILE_FAILED_AQUIRE_TOKEN"), errorCode,
                    errorMessage);
                Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(nextAuthError);
                break;
            case LoginManager.Stage.Session:
                nextAuthError = string.Format(LocalizationManager.GetText("IDS_MOBILE_FAILED_CREATE_SESSION"),
                    errorCode, errorMessage);
                Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(nextAuthError);
                break;
            case LoginManager.Stage.Transfer:
                nextAuthError = string.Format(LocalizationManager.GetText("IDS_MOBILE_ACCOUNT_TRANSFER_FAILED"),
                    errorCode, errorMessage);
                // A failed transfer falls back to a new guest login: the transfer target is
                // cleared, the last login type becomes Guest, and the guest credentials saved by
                // AppDataReady are reused.
                Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(nextAuthError,
                    loadingPanel: true);

                LoginManager.GuestTransferTargetLoginType = LoginType.None;
                Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.Guest;
                Singleton<LoginManager>.Instance.LogIn(Singleton<LocalClientSettingsService>.Instance.GuestLogin,
                    Singleton<LocalClientSettingsService>.Instance.GuestPass, true);
                break;
            default:
                Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(errorMessage);
                break;
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            _goIntoBackgroundTimestamp = TimeUtils.GetTimestampNow();
        }
        else
        {
            // Example: backgrounded at 1000 and resumed at 1021 gives 1021 > 1020, so the app
            // reloads, while resuming at 1020 does not. The > 0 check skips a resume with no
            // recorded pause, and the reload happens only while connected.
            if (IsConnected && TimeUtils.GetTimestampNow() > (_goIntoBackgroundTimestamp + BACKGROUND_REFRESH_MIN_TIME) &&
                _goIntoBackgroundTimestamp > 0)
            {
                _userLogout = true;
                Singleton<ConnectionManager>.Instance.CloseAllConnections();
                SceneManager.LoadScene("GameMobile");
            }
        }
    }
}
