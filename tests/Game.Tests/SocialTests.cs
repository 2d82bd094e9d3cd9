using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Facebook login, linking a guest, friends, profile, avatar and push notifications, each from the
/// program's start (scene "GameMobile") against the server stand-in and the sign-in and device stand-ins.
/// </summary>
[Collection("Server")]
public class SocialTests
{

    public SocialTests()
    {
        ServerFixture.NewDevice();
        // A new process starts with no guest transfer pending.
        LoginManager.GuestTransferTargetLoginType = LoginType.None;
        typeof(LoginManager).GetField("_logoutFromGuest", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    [Fact]
    public void FacebookLoginUsesItsSessionIdAsThePasswordAndKeepsTheSessionAlive()
    {
        StartTests.Start();
        Click(WaitFor<ChooseLoginMethodView>(), "_fbLoginButton");

        Assert.True(StartTests.RunUntil(StartTests.LobbyReady), "the Facebook user did not reach the lobby");
        Assert.Equal(LoginType.Facebook, Singleton<LocalClientSettingsService>.Instance.LastLoginType);
        int playerId = StartTests.PlayerId();
        JObject account = Account(playerId);
        Assert.True((bool)account["facebook"]);
        // The lobby took the portal's session id in place of a password hash.
        Assert.Equal((string)account["sid"], MobileAppParams.Instance.GetSessionParams().SID);
        Assert.True(StartTests.RunUntil(() => (int)Account(playerId)["login_count"] == 1), "the success-login feed was not sent");
        Assert.Equal(0, (int)account["keep_alives"]);

        // Ten minutes later the keep-alive feed renews the session.
        EngineLoop.Skip(600f);
        Assert.True(StartTests.RunUntil(() => (int)Account(playerId)["keep_alives"] == 1), "no keep-alive after 600 s");
        StartTests.DropLobbyAndLogInAgain((string)account["login"]);

        // The next start logs the same Facebook user in by itself, as the same player.
        StartTests.Restart();
        Assert.True(StartTests.RunUntil(StartTests.LobbyReady), "the Facebook user did not log in by itself");
        Assert.Equal(playerId, StartTests.PlayerId());
    }

    [Fact]
    public void GuestLogsOutAndLinksItsAccountToFacebook()
    {
        int guestId = GuestInLobbyThenLogOut();

        Click(WaitFor<ChooseLoginMethodView>(), "_fbLoginButton");

        Assert.True(StartTests.RunUntil(() => StartTests.LobbyReady() && StartTests.PlayerId() == guestId), "the linked account did not reach the lobby as the guest's player");
        LocalClientSettingsService settings = Singleton<LocalClientSettingsService>.Instance;
        Assert.Equal(LoginType.Facebook, settings.LastLoginType);
        Assert.Equal(string.Empty, settings.GuestLogin);
        JObject account = Account(guestId);
        Assert.False((bool)account["guest"]);
        Assert.True((bool)account["facebook"]);
        // The link is done: a reload of the scene logs the Facebook user in, with no second transfer.
        StartTests.DropLobbyAndLogInAgain((string)account["login"]);
    }

    [Fact]
    public void GuestLinksToANewPortalAccountThroughTheRegistrationViews()
    {
        int guestId = GuestInLobbyThenLogOut();

        Click(WaitFor<ChooseLoginMethodView>(), "_garvotiaLoginButton");
        RegisterView register = WaitFor<RegisterView>();
        string email = "link" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        Type(register, "_email", email);
        Type(register, "_pass", "secret9");
        Type(register, "_rePass", "secret9");
        Click(register, "_register");
        CustomizeProfileView profile = WaitFor<CustomizeProfileView>();
        string login = Find<InputField>(profile, "_nick").text;
        Click(profile, "_registerButton");

        Assert.True(StartTests.RunUntil(() => StartTests.LobbyReady() && StartTests.PlayerId() == guestId), "the linked account did not reach the lobby as the guest's player");
        LocalClientSettingsService settings = Singleton<LocalClientSettingsService>.Instance;
        Assert.Equal(LoginType.GarvoTia, settings.LastLoginType);
        Assert.Equal(login, settings.GarvotiaLogin);
        Assert.Equal(Crypto.GetMD5String("secret9"), settings.GarvotiaPass);
        JObject account = Account(guestId);
        Assert.False((bool)account["guest"]);
        Assert.Equal(email, (string)account["email"]);
    }

    [Fact]
    public void LinkingToAFacebookUserWithAnAccountShowsWhyAndLogsTheGuestBackIn()
    {
        // The device's Facebook user already plays with an account of its own.
        string token = null;
        FB.Init();
        FB.LogInWithReadPermissions(null, r => token = r.AccessToken.TokenString);
        FB.LogOut();
        int facebookId = 0;
        new SocialLoginFeed(ServerFixture.PORTAL, 3000, "en").RequestFeedDataAsync("fb", token, (id, l, s) => facebookId = id, (c, m) => facebookId = -1);
        Assert.True(StartTests.RunUntil(() => facebookId != 0) && facebookId > 0, "no Facebook account");
        int guestId = GuestInLobbyThenLogOut();

        ChooseLoginMethodView choose = WaitFor<ChooseLoginMethodView>();
        Click(choose, "_fbLoginButton");

        Text error = Find<Text>(choose, "_errorText");
        Assert.True(StartTests.RunUntil(() => error.text.Contains("Account already exists")), "the reason was not shown");
        Assert.True(StartTests.RunUntil(() => StartTests.LobbyReady() && StartTests.PlayerId() == guestId), "the guest did not log in again");
        Assert.Equal(LoginType.Guest, Singleton<LocalClientSettingsService>.Instance.LastLoginType);
        Assert.True((bool)Account(guestId)["guest"]);
    }

    [Fact]
    public void FriendIsAcceptedListedWithTheirTableJoinedThereAndInvited()
    {
        using RemotePlayer friend = new RemotePlayer();
        GuestInLobby();
        int playerId = StartTests.PlayerId();

        // The other player asks to be friends; accepting the notification opens the buddies page on the new friend.
        friend.Send(ConnectionMessageSerializer.SerializeMessage<int, int>(MessageType.IGM_USER_COMMAND,
            (int)UserCommandType.EUCMD_ADD_TO_FRIENDS_INVITATION, playerId));
        Notification("invited_to_buddies").Action();
        ObservableList<Buddy> buddies = Singleton<BuddiesManager>.Instance.BuddiesList;
        Assert.True(StartTests.RunUntil(() => buddies.Find(b => b.ID == friend.Id && b.Online) != null), "the friend is not listed online");
        PlayersPanelModel panel = UnityEngine.Object.FindObjectOfType<PlayersPanel>().Model;
        Assert.Equal(PlayersPanelType.BUDDIES_PANEL, panel.PanelType);
        Assert.Equal(friend.Id, panel.SelectedPlayerID);

        // The friend sits down at a cash table: listed with the friend, and the notification takes the player there.
        friend.Send(ConnectionMessageSerializer.SerializeMessage<int, int, long>(MessageType.IGM_QUICK_START, 1, 0, 1000L));
        BinaryReader ticket = friend.WaitFor(MessageType.IGM_FAST_CONNECT);
        string gid = ticket.ReadUTFString();
        int tableId = ticket.ReadInt32();
        friend.JoinTable(tableId, gid);
        Assert.True(StartTests.RunUntil(() => buddies.Find(b => b.ID == friend.Id).Games.Any(g => g.TableGid == gid)), "the friend's table is not listed");
        Notification("buddy_joined_cash").Action();
        Assert.True(StartTests.RunUntil(() => ConnectionManager.Instance.GetTableConnection(gid) != null), "the player did not join the friend's table");

        // The player invites the friend to the table.
        ConnectionManager.Instance.VirtualLobbyConnection.SendInviteToTableMessage(friend.Id, tableId);
        BinaryReader invitation = friend.WaitFor(MessageType.IGM_SOCIAL_EVENT);
        Assert.Equal(SocialEventMessageHandler.INVITED_TO_TABLE, invitation.ReadInt32());
        Assert.Equal(playerId, invitation.ReadInt32());
        invitation.ReadUTFString();
        invitation.ReadUTFString();
        Assert.Equal(tableId, invitation.ReadInt32());
    }

    [Fact]
    public void ProfilePagesShowThePortalProfileAndAnotherPlayersFromTheTablesPlayers()
    {
        using RemotePlayer other = new RemotePlayer();
        GuestInLobby();
        int playerId = StartTests.PlayerId();

        // The top panel's avatar opens the career view on the profile; its toggles switch the pages.
        ViewsManager.Instance.ShowProfileView(0);
        Assert.True(StartTests.RunUntil(() => ViewsManager.Instance.GetCurrentViewName() == "career"), "the career view was not shown");
        CareerView career = ViewsManager.Instance.Configurator.CareerView.GetComponent<CareerView>();
        ScrollSnap pages = Find<ScrollSnap>(career, "_scrollSnap");
        // The page toggles share a group, as the prefab holds them.
        ToggleGroup group = career.gameObject.AddComponent<ToggleGroup>();
        foreach (string toggle in new[] { "_profileButton", "_collectionsButton", "_vipProgramButton", "_buddiesButton" })
        {
            Find<Toggle>(career, toggle).group = group;
        }
        foreach ((string toggle, int index, string name) in new[] { ("_collectionsButton", 1, "collection"), ("_vipProgramButton", 2, "vip"),
            ("_buddiesButton", 3, "buddies"), ("_profileButton", 0, "profile") })
        {
            Find<Toggle>(career, toggle).isOn = true;
            Assert.Equal(index, DashboardModelsContainer.Instance.CareerModel.SelectedPage);
            Assert.True(StartTests.RunUntil(() => !pages.DuringAnimation && pages.GetCurrentView().ViewName == name), "page " + name + " was not shown");
        }

        // The profile page (as its prefab holds it) shows the player's portal profile and results through PlayerManager.
        GameObject page = new GameObject("PlayerProfileDetailsInfo");
        page.SetActive(false);
        PlayerProfileDetailsInfo details = page.AddComponent<PlayerProfileDetailsInfo>();
        typeof(PlayerProfileDetailsInfo).GetField("_vipIcons", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(details, new Sprite[10]);
        page.SetActive(true);
        TextScroller nick = Find<TextScroller>(details, "_nick");
        CardSetRenderer bestHand = Find<CardSetRenderer>(details, "_bestHandCards");
        Assert.True(StartTests.RunUntil(() => nick.Text == "Guest" + playerId && bestHand.CardSet != null), "the portal profile was not shown");
        // The records the lobby keeps (its answer to player_info_request): a new guest's biggest bankroll is its chips.
        Assert.Equal(Utilities.FormatMoneyShort(PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value, "<color=#24CAD0FF><size=36>", "</size></color>"), Find<Text>(details, "_biggestBankroll").text);

        // A table's player tapped: the players panel lists the table's other players with that one selected.
        ObservableList<Buddy> players = new ObservableList<Buddy>();
        players.Add(new Buddy { ID = other.Id });
        ViewsManager.Instance.ShowProfileView(players, PlayersPanelType.TABLE_PLAYERS_PANEL, other.Id);
        PlayersPanelModel panel = UnityEngine.Object.FindObjectOfType<PlayersPanel>().Model;
        Assert.Equal(PlayersPanelType.TABLE_PLAYERS_PANEL, panel.PanelType);
        Assert.Equal(other.Id, panel.SelectedPlayerID);
        Assert.Equal("IDS_MOBILE_PLAYERS", Find<LocalizableText>(career, "_buddiesButtonText").IDS);
        BasicPlayerInfo info = null;
        PlayerManager.Instance.RequestBasicPlayerInfoAsync(other.Id, i => info = i);
        Assert.True(StartTests.RunUntil(() => info != null), "no profile of the other player");
        Assert.Equal("Guest" + other.Id, info.Nick);
    }

    [Fact]
    public void PickedImageIsScaledUploadedAsJpegAndShownAsTheNewAvatar()
    {
        GuestInLobby();
        int playerId = StartTests.PlayerId();
        // The profile's avatar button, as its prefab holds it.
        AvatarUploader uploader = new GameObject("AvatarUploader").AddComponent<AvatarUploader>();
        EngineLoop.RunFrame();
        // A second upload replaces the first at once: a new profile and a new image.
        var earlier = new System.Collections.Generic.List<UnityEngine.Object>();
        foreach (int width in new[] { 1280, 640 })
        {
            string file = Path.Combine(Path.GetTempPath(), "avatar" + Guid.NewGuid().ToString("N") + ".png");
            Texture2D picture = new Texture2D(width, 64);
            picture.SetPixels(Enumerable.Repeat(new Color(0.8f, 0.2f, 0.1f, 1f), width * 64).ToArray());
            File.WriteAllBytes(file, picture.EncodeToPNG());
            Environment.SetEnvironmentVariable("PICKER_IMAGE", file);
            try
            {
                // The picked image is scaled to 1024 px at most.
                JObject before = Account(playerId);
                string oldUrl = (string)before["avatar_url"];
                Find<Button>(uploader, "_avatarButton").onClick.Invoke();
                Sprite scaled = Find<Image>(uploader, "_avatar").sprite;
                Assert.Equal(Math.Min(width, 1024), scaled.texture.width);
                Assert.True(StartTests.RunUntil(() => (int)Account(playerId)["photo_bytes"] != (int)before["photo_bytes"]), "the photo was not uploaded");

                // The portal's profile names the new avatar; an avatar image loads it: the uploaded JPEG.
                BasicPlayerInfo info = null;
                PlayerManager.Instance.RequestBasicPlayerInfoAsync(playerId, i => info = i);
                Assert.True(StartTests.RunUntil(() => info != null), "no profile");
                // The avatar shown before, and its texture, are released.
                Assert.All(earlier, shown => Assert.True(shown == null, "an earlier avatar is kept"));
                earlier.Add(scaled);
                earlier.Add(scaled.texture);
                Assert.Contains("/avatars/" + playerId + ".jpg", info.AvatarURL);
                Assert.NotEqual(oldUrl, info.AvatarURL);
                GameObject avatar = new GameObject("Avatar");
                Image image = avatar.AddComponent<Image>();
                avatar.AddComponent<SpriteFromUrlDownloader>().URL = info.AvatarURL;
                Assert.True(StartTests.RunUntil(() => image.sprite != null && image.sprite.texture != null && image.sprite.texture.width == Math.Min(width, 1024)), "the new avatar was not shown");
                Assert.Equal(scaled.texture.height, image.sprite.texture.height);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PICKER_IMAGE", null);
                File.Delete(file);
            }
        }
    }

    [Fact]
    public void PushRegistrationAtTheLobbyThenAReminderOpenedFromTheBackground()
    {
        string token = null;
        Pushwoosh.Instance.OnRegisteredForPushNotifications += t => token = t;
        GuestInLobby();
        Assert.True(StartTests.RunUntil(() => token != null), "not registered for push notifications");
        Assert.Equal("PUSHWOOSH_APP_CODE_TEXAS", Pushwoosh.ApplicationCode);

        // A reminder a day ahead is handed to Pushwoosh when the app goes to the background; a day later the user opens it.
        MobileNotificationsManager.Instance.ScheduleLocalNotification("daily_bonus_reminder_24h", "Your daily bonus is waiting",
            TimeUtils.GetTimestampNow() + MobileNotificationsManager.DAILY_BONUS_REMINDER_24H, LocalNotificationType.BONUS);
        int before = AnalyticsEvents().Count(e => e == "notification/notification_enter");
        EngineLoop.SendApplicationPause(true);
        Assert.False(Pushwoosh.Instance.OpenDueNotification());
        EngineLoop.Skip(MobileNotificationsManager.DAILY_BONUS_REMINDER_24H + 1);
        Assert.True(Pushwoosh.Instance.OpenDueNotification());
        EngineLoop.SendApplicationPause(false);

        Assert.True(StartTests.RunUntil(() => AnalyticsEvents().Count(e => e == "notification/notification_enter") > before), "the opened notification was not reported");
    }

    // ---- the program's start ----

    /// <summary>
    /// Starts the program and logs a new guest in; the dashboard is the game scene's ViewsManager (made at its
    /// first use, where the scene would hold it).
    /// </summary>
    private static void GuestInLobby()
    {
        StartTests.Start();
        Click(WaitFor<ChooseLoginMethodView>(), "_guestButton");
        Assert.True(StartTests.RunUntil(StartTests.LobbyReady), "the guest did not reach the lobby");
        ViewsManager views = ViewsManager.Instance;
        Assert.True(StartTests.RunUntil(() => views.IsDashboardScrollSnapActive), "the dashboard is not shown");
    }

    /// <summary>The notification of that name, once it has come.</summary>
    private static BaseNotification Notification(string name)
    {
        BaseNotification found = null;
        Assert.True(StartTests.RunUntil(() => (found = Singleton<NotificationsManager>.Instance.GetAllNotifications(false)
            .FirstOrDefault(n => n.NotificationName == name)) != null), "no notification " + name);
        return found;
    }

    /// <summary>A new guest in the lobby logs out through the settings' main page; gives its player id.</summary>
    private static int GuestInLobbyThenLogOut()
    {
        StartTests.Start();
        Click(WaitFor<ChooseLoginMethodView>(), "_guestButton");
        Assert.True(StartTests.RunUntil(StartTests.LobbyReady), "the guest did not reach the lobby");
        int guestId = StartTests.PlayerId();
        AppLifeCycleMobile lifeCycle = UnityEngine.Object.FindObjectOfType<AppLifeCycleMobile>();
        SettingsViewMainPage page = new GameObject("SettingsViewMainPage").AddComponent<SettingsViewMainPage>();
        EngineLoop.RunFrame();
        page.GetComponentsInChildren<SettingButton>().Last().GetComponent<Button>().onClick.Invoke();
        Assert.True(StartTests.RunUntil(() => lifeCycle == null), "log out did not reload the scene");
        return guestId;
    }

    /// <summary>What the portal holds for the account (the stand-in's admin route).</summary>
    private static JObject Account(int playerId)
    {
        using var client = new HttpClient();
        return JObject.Parse(client.GetStringAsync(ServerFixture.PORTAL + "/_standin/account?id=" + playerId).Result);
    }

    /// <summary>The last events the analytics endpoint got (category/name).</summary>
    private static string[] AnalyticsEvents()
    {
        using var client = new HttpClient();
        return JObject.Parse(client.GetStringAsync("https://stats.analytics.example/_standin/events").Result)["events"].ToObject<string[]>();
    }

    // ---- the views, through their components ----

    private static T Shown<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// The login view T once the login views' scroll snap has come to rest on it (it keeps its neighbours active
    /// and takes no new move while it animates); the view's object holds T as its prefab would.
    /// </summary>
    private static T WaitFor<T>() where T : Component
    {
        ScrollSnap snap = null;
        Assert.True(StartTests.RunUntil(() => (snap = UnityEngine.Object.FindObjectOfType<ScrollSnap>()) != null && !snap.DuringAnimation
            && snap.GetCurrentView() != null && snap.GetCurrentView().name.StartsWith(typeof(T).Name)), typeof(T).Name + " was not shown");
        return snap.GetCurrentView().GetComponent<T>();
    }

    private static T Find<T>(Component view, string name) where T : Component
    {
        T found = view.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject.name == name);
        Assert.True(found != null, view.GetType().Name + " has no " + typeof(T).Name + " " + name);
        return found;
    }

    private static void Type(Component view, string field, string text)
    {
        InputField input = Find<InputField>(view, field);
        input.text = text;
        input.onEndEdit.Invoke(text);
    }

    private static void Click(Component view, string button)
    {
        Find<Button>(view, button).onClick.Invoke();
    }
}
