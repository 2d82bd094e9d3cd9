using System;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start and the login jobs, each through the program's own chain: the example's scene
/// "GameMobile" (AppLifeCycleMobile) run by the frame loop against the server stand-in, the login
/// views driven through their components.
/// </summary>
[Collection("Server")]
public class StartTests
{
    private const float TIMEOUT = 15f;
    private const int GAME_NUMBER = 3000;

    public StartTests()
    {
        ServerFixture.NewDevice();
        // A new process starts with no guest transfer pending.
        LoginManager.GuestTransferTargetLoginType = LoginType.None;
    }

    [Fact]
    public void FirstRunShowsTheChooseLoginView()
    {
        Start();

        ChooseLoginMethodView view = WaitFor<ChooseLoginMethodView>();
        Assert.True(Find<Button>(view, "_guestButton").gameObject.activeInHierarchy);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ConnectionManager>());
    }

    [Fact]
    public void GuestLogsInWithANewAccountThenByItselfOnTheNextStart()
    {
        Start();
        Click(WaitFor<ChooseLoginMethodView>(), "_guestButton");

        Assert.True(RunUntil(LobbyReady), "the guest did not reach the lobby");
        LocalClientSettingsService settings = Singleton<LocalClientSettingsService>.Instance;
        Assert.Equal(LoginType.Guest, settings.LastLoginType);
        Assert.StartsWith("guest", settings.GuestLogin);
        Assert.Equal(32, settings.GuestPass.Length);
        string guest = settings.GuestLogin;
        int playerId = PlayerId();
        Assert.True(playerId > 0);
        Assert.True(RunUntil(StartUpAnswered), "the lobby's start-up requests were not answered");

        // The next start of the app on the same device: the stored guest logs in by itself.
        Restart();
        Assert.True(RunUntil(LobbyReady), "the stored guest did not log in by itself");
        Assert.Equal(guest, Singleton<LocalClientSettingsService>.Instance.GuestLogin);
        Assert.Equal(playerId, PlayerId());
    }

    [Fact]
    public void PortalAccountLogsInWithTheTypedPasswordSentAsItsHash()
    {
        string login = LogInAccount("secret7");

        Assert.True(RunUntil(LobbyReady), "the portal account did not reach the lobby");
        LocalClientSettingsService settings = Singleton<LocalClientSettingsService>.Instance;
        Assert.Equal(LoginType.GarvoTia, settings.LastLoginType);
        Assert.Equal(login, settings.GarvotiaLogin);
        Assert.Equal(Crypto.GetMD5String("secret7"), settings.GarvotiaPass);
    }

    [Fact]
    public void WrongPasswordShowsTheServersReasonAndClearsTheLoginType()
    {
        LogInAccount("wrong-password");
        LoginView view = UnityEngine.Object.FindObjectOfType<LoginView>();
        Text error = Find<Text>(view, "_errorText");
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(error.text)), "no reason was shown");
        Assert.Contains("Wrong login or password", error.text);
        Assert.True(Find<Transform>(view, "_errorPanel").gameObject.activeSelf);
        Assert.Equal(LoginType.None, Singleton<LocalClientSettingsService>.Instance.LastLoginType);
        Assert.NotEqual(true, UnityEngine.Object.FindObjectOfType<ConnectionManager>().VirtualLobbyConnection?.IsAccepted);
    }

    [Fact]
    public void RegistrationChecksTheFormThenCreatesTheAccountAndLogsIn()
    {
        Start();
        Click(WaitFor<ChooseLoginMethodView>(), "_garvotiaLoginButton");
        RegisterView view = WaitFor<RegisterView>();

        // The form's own checks, as each field is left.
        Assert.Equal("IDS_MOBILE_INCORRECT_EMAIL", EndEdit(view, "_email", "not-an-email", "_emailWarning"));
        Assert.Equal("IDS_MOBILE_TOO_SHORT", EndEdit(view, "_pass", "abc", "_passWarning"));
        Assert.Equal("IDS_MOBILE_DIFFERENT_PASSWORDS", EndEdit(view, "_rePass", "abd", "_rePassWarning"));

        string email = "start" + Unique() + "@example.com";
        Assert.Null(EndEdit(view, "_email", email, "_emailWarning"));
        Assert.Null(EndEdit(view, "_pass", "secret9", "_passWarning"));
        Assert.Null(EndEdit(view, "_rePass", "secret9", "_rePassWarning"));
        Click(view, "_register");

        // Validated by the portal, which proposes a login; the profile view offers it as the nick.
        CustomizeProfileView profile = WaitFor<CustomizeProfileView>();
        InputField nick = Find<InputField>(profile, "_nick");
        Assert.False(string.IsNullOrEmpty(nick.text));
        string login = nick.text;
        Click(profile, "_registerButton");

        Assert.True(RunUntil(LobbyReady), "the new account did not reach the lobby");
        LocalClientSettingsService settings = Singleton<LocalClientSettingsService>.Instance;
        Assert.Equal(LoginType.GarvoTia, settings.LastLoginType);
        Assert.Equal(login, settings.GarvotiaLogin);
        Assert.Equal(Crypto.GetMD5String("secret9"), settings.GarvotiaPass);
    }

    [Fact]
    public void PasswordReminderIsSentForTheTypedEmail()
    {
        RegisterAccount("secret7", out string email);
        Start();
        Click(OpenLoginView(), "_forgotButton");
        RemindPasswordView view = WaitFor<RemindPasswordView>();

        Type(view, "_nickOrEmail", email);
        Click(view, "_remindButton");

        Button ok = Find<Button>(view, "_okButton");
        Assert.True(RunUntil(() => ok.gameObject.activeSelf), "the reminder was not confirmed");
        Assert.False(string.IsNullOrEmpty(Find<Text>(view, "_errorText").text));

        Click(view, "_okButton");
        Assert.NotNull(WaitFor<LoginView>());
    }

    [Fact]
    public void MaintenanceIsShownWithItsRetryAndTheStartGoesOnOnceItEnds()
    {
        ServerFixture.SetMaintenance(true);
        try
        {
            Start();
            ConnectionErrorView view = WaitFor<ConnectionErrorView>("ConnectionError");
            Assert.False(string.IsNullOrEmpty(Find<Text>(view, "_message").text));
            Assert.True(Find<Button>(view, "_refresh").gameObject.activeSelf);
            Assert.Null(Shown<ChooseLoginMethodView>());

            // A retry while the maintenance goes on shows it again.
            Click(view, "_refresh");
            Assert.True(RunUntil(() => Find<Button>(view, "_refresh").interactable), "the retry did not come back");
            Assert.NotNull(Shown<ConnectionErrorView>());

            // The hidden back button leads nowhere: the retry stays the only way on.
            MobileAuthenticationViewsManager manager = Shown<MobileAuthenticationViewsManager>();
            manager.GetComponentsInChildren<Button>(true).Single(b => b.name == "_backButton" && b.transform.parent == manager.transform).onClick.Invoke();
            Assert.False(EngineLoop.Run(() => Shown<ChooseLoginMethodView>() != null, 2f), "back left the maintenance view");
        }
        finally
        {
            ServerFixture.SetMaintenance(false);
        }

        Click(Shown<ConnectionErrorView>(), "_refresh");
        Assert.NotNull(WaitFor<ChooseLoginMethodView>());
    }

    [Fact]
    public void LogOutGoesBackToTheLoginViews()
    {
        LogInAccount("secret7");
        Assert.True(RunUntil(LobbyReady), "the portal account did not reach the lobby");
        AppLifeCycleMobile firstLifeCycle = UnityEngine.Object.FindObjectOfType<AppLifeCycleMobile>();

        // The settings' main page, as the game scene's settings view holds it; its last button logs out.
        SettingsViewMainPage page = new GameObject("SettingsViewMainPage").AddComponent<SettingsViewMainPage>();
        EngineLoop.RunFrame();
        SettingButton logout = page.GetComponentsInChildren<SettingButton>().Last();
        logout.GetComponent<Button>().onClick.Invoke();

        Assert.True(RunUntil(() => firstLifeCycle == null), "log out did not reload the scene");
        Assert.NotNull(WaitFor<ChooseLoginMethodView>());
        Assert.Equal(LoginType.None, Singleton<LocalClientSettingsService>.Instance.LastLoginType);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ConnectionManager>()?.VirtualLobbyConnection);
    }

    [Fact]
    public void UnexpectedCloseOfTheLobbyConnectionReloadsTheScene()
    {
        Start();
        Click(WaitFor<ChooseLoginMethodView>(), "_guestButton");
        Assert.True(RunUntil(LobbyReady), "the guest did not reach the lobby");
        // In the device's first session, the reloaded scene logs the stored guest in again.
        DropLobbyAndLogInAgain(Singleton<LocalClientSettingsService>.Instance.GuestLogin);
    }

    /// <summary>
    /// The server drops the player's lobby connection: the scene reloads and logs the same player in.
    /// </summary>
    internal static void DropLobbyAndLogInAgain(string login)
    {
        AppLifeCycleMobile firstLifeCycle = UnityEngine.Object.FindObjectOfType<AppLifeCycleMobile>();
        int playerId = PlayerId();
        using (var client = new HttpClient())
        {
            client.PostAsync(ServerFixture.PORTAL + "/_standin/drop?login=" + Uri.EscapeDataString(login), null).Result.EnsureSuccessStatusCode();
        }

        Assert.True(RunUntil(() => firstLifeCycle == null), "the scene was not reloaded");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AppLifeCycleMobile>());
        Assert.True(RunUntil(LobbyReady), "the reloaded scene did not log in again");
        Assert.Equal(playerId, PlayerId());
    }

    // ---- the program's start ----

    internal static void Start()
    {
        SceneManager.RegisterScene(Program.SCENE_NAME, Program.BuildScene);
        SceneManager.LoadScene(Program.SCENE_NAME);
    }

    /// <summary>The app started again on the same device (same PlayerPrefs folder).</summary>
    internal static void Restart()
    {
        EngineLoop.Reset();
        LoginManager.GuestTransferTargetLoginType = LoginType.None;
        Start();
    }

    internal static bool RunUntil(Func<bool> condition)
    {
        return EngineLoop.Run(condition, TIMEOUT);
    }

    /// <summary>
    /// The lobby connection accepted, the session data arrived, the login views hidden and the game
    /// scene made.
    /// </summary>
    internal static bool LobbyReady()
    {
        ConnectionManager connections = UnityEngine.Object.FindObjectOfType<ConnectionManager>();
        return connections != null && connections.VirtualLobbyConnection != null
            && connections.VirtualLobbyConnection.IsAccepted
            && PlayerId() > 0
            && UnityEngine.Object.FindObjectOfType<MobileAuthenticationViewsManager>() == null;
    }

    /// <summary>Answers to the lobby's start-up requests have arrived (VIP, grind), the shop started.</summary>
    private static bool StartUpAnswered()
    {
        VIPManager vip = UnityEngine.Object.FindObjectOfType<VIPManager>();
        GrindManager grind = UnityEngine.Object.FindObjectOfType<GrindManager>();
        IAPManager iap = UnityEngine.Object.FindObjectOfType<IAPManager>();
        return vip != null && vip.VipStatus != null && vip.Configs != null
            && grind != null && grind.CashGrind != null && grind.GrindStakeModifiers != null
            && iap != null;
    }

    internal static int PlayerId()
    {
        MobileAppParams appParams = UnityEngine.Object.FindObjectOfType<MobileAppParams>();
        return appParams == null ? 0 : appParams.GetSessionParams().PlayerID;
    }

    // ---- the views, through their components ----

    /// <summary>The view of type T if it is the one shown (active), else null.</summary>
    private static T Shown<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Waits until the login views' scroll snap has settled on the view named after T (a click while
    /// it moves is not taken, as on the device), then gives its component T, as the view's prefab
    /// holds it.
    /// </summary>
    private static T WaitFor<T>(string name = null) where T : Component
    {
        name = name ?? typeof(T).Name;
        SwipeableView current = null;
        Assert.True(RunUntil(() =>
        {
            ScrollSnap snap = UnityEngine.Object.FindObjectOfType<ScrollSnap>();
            current = snap == null ? null : snap.GetCurrentView();
            return current != null && current.gameObject.activeInHierarchy && current.name.StartsWith(name);
        }), name + " was not shown");
        return current.GetComponent<T>();
    }

    private static LoginView OpenLoginView()
    {
        Click(WaitFor<ChooseLoginMethodView>(), "_garvotiaLoginButton");
        Click(WaitFor<RegisterView>(), "_login");
        return WaitFor<LoginView>();
    }

    /// <summary>A registered account (password "secret7") logs in from the login view with the password typed.</summary>
    private static string LogInAccount(string typedPassword)
    {
        string login = RegisterAccount("secret7", out _);
        Start();
        LoginView view = OpenLoginView();
        Type(view, "_login", login);
        Type(view, "_pass", typedPassword);
        Click(view, "_loginButton");
        return login;
    }

    /// <summary>The component T on the view's child named after the view's field.</summary>
    private static T Find<T>(Component view, string name) where T : Component
    {
        T found = view.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject.name == name);
        Assert.True(found != null, view.GetType().Name + " has no " + typeof(T).Name + " " + name);
        return found;
    }

    private static void Click(Component view, string button)
    {
        Find<Button>(view, button).onClick.Invoke();
    }

    private static void Type(Component view, string field, string text)
    {
        Find<InputField>(view, field).text = text;
    }

    /// <summary>Types into the field and leaves it; gives the warning shown (its text id), or null.</summary>
    private static string EndEdit(Component view, string field, string text, string warning)
    {
        InputField input = Find<InputField>(view, field);
        input.text = text;
        input.onEndEdit.Invoke(text);
        Text warningText = Find<Text>(view, warning);
        return warningText.enabled ? warningText.GetComponent<LocalizableText>().IDS : null;
    }

    // ---- accounts ----

    private static string Unique()
    {
        return Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    /// <summary>A new portal account, through the portal's registration feed.</summary>
    private static string RegisterAccount(string password, out string email)
    {
        email = "acc" + Unique() + "@example.com";
        var data = new MobileAuthenticationViewsManager.RegisterData
        {
            Email = email, Pass = password, RePass = password, Login = "p" + Unique(),
        };
        string result = null;
        new GDRegistrationFeed(ServerFixture.PORTAL, GAME_NUMBER).RequestAsync(l => result = "ok " + l, e => result = "error " + e, data);
        Assert.True(RunUntil(() => result != null), "the registration feed did not answer");
        Assert.StartsWith("ok ", result);
        return result.Substring(3);
    }
}
