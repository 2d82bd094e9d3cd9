/*
 * Drives the settings pages' buttons through their anchor fields and checks the results in
 * ClientSettingsService and in what the clicks write to the console. Each test starts on a new
 * device set up by the constructor. The toggle test then resets the engine loop and starts the app
 * again, so the values it reads at the end can only have come back through the next login.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings' main, notification and social pages (as the settings view's prefab holds them)
/// from the program's start against the server stand-in.
/// </summary>
[Collection("Server")]
public class SettingsTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test starts from Lobby.NewDevice. The
    /// Server collection keeps these tests from running in parallel with other tests in that
    /// collection.
    /// </summary>
    public SettingsTests()
    {
        Lobby.NewDevice();
    }

    /// <summary>
    /// The nine toggled settings in a fixed order. The order only matters because two snapshots
    /// taken by this method are compared position by position.
    /// </summary>
    private static bool[] Values()
    {
        ClientSettingsService s = ClientSettingsService.Instance;
        return new[]
        {
            s.MuteSound.Value, s.MuteMusic.Value, s.Deck4Color.Value, s.AutoSwitch.Value, s.Vibration.Value,
            s.LocalNotificationBonus.Value, s.LocalNotificationJackpotArena.Value, s.LocalNotificationMission.Value, s.LocalNotificationTournament.Value
        };
    }

    [Fact]
    public void EveryToggleIsSentToTheServerAndReadBackAtTheNextLogin()
    {
        Lobby.LogInGuest();
        SettingsViewMainPage main = new GameObject("SettingsViewMainPage").AddComponent<SettingsViewMainPage>();
        SettingsViewNotificationsPage notifications = new GameObject("SettingsViewNotificationsPage").AddComponent<SettingsViewNotificationsPage>();
        // One frame runs before anything is read or clicked, so the pages have done their setup in
        // the engine loop.
        EngineLoop.RunFrame();
        bool[] before = Values();

        // The five main-page anchors and the four notification anchors together are the nine
        // values read by Values.
        foreach (string anchor in new[] { "_anchor1", "_anchor2", "_anchor3", "_anchor4", "_anchor5" })
        {
            Lobby.Setting(main, anchor).onClick.Invoke();
        }
        foreach (string anchor in new[] { "_anchor1", "_anchor2", "_anchor3", "_anchor4" })
        {
            Lobby.Setting(notifications, anchor).onClick.Invoke();
        }
        bool[] after = Values();
        // Each setting must flip exactly once. For example, a before of {false, true, ...} must
        // become {true, false, ...}. A button that toggled nothing, or toggled a setting twice,
        // fails here.
        Assert.Equal(before.Select(value => !value), after);
        // One second of loop time before the reset, for the changes to be sent to the server.
        EngineLoop.Run(null, 1f);

        // The app started again on the same device: the guest logs in by itself and gets them back.
        EngineLoop.Reset();
        LoginManager.GuestTransferTargetLoginType = LoginType.None;
        Lobby.Start();
        // Lobby.Ready is the condition Lobby.Run waits on. The message is shown if the restarted
        // guest never gets there.
        Assert.True(Lobby.Run(Lobby.Ready), "the guest did not log in again");
        Assert.Equal(after, Values());
    }

    [Fact]
    public void TheSocialPagesLinksOpenTheStoreAndTheSupportMail()
    {
        Lobby.LogInGuest();
        SettingsViewSocialPage social = new GameObject("SettingsViewSocialPage").AddComponent<SettingsViewSocialPage>();
        EngineLoop.RunFrame();

        // Lobby.Console collects what the two clicks write to the console; each opened link
        // appears as an OpenURL line.
        string opened = Lobby.Console(() =>
        {
            Lobby.Setting(social, "_anchor1").onClick.Invoke();
            Lobby.Setting(social, "_anchor2").onClick.Invoke();
        });

        Assert.Contains("OpenURL: market://details?id=com.example.poker.texas", opened);
        Assert.Contains("OpenURL: mailto:mobile@poker.example?subject=", opened);
        // The mail text ends with the escaped " | " and the player id, then a line break. This
        // pins the id to the end of the logged line.
        Assert.Contains(Uri.EscapeDataString(" | " + MobileAppParams.Instance.GetSessionParams().PlayerID) + Environment.NewLine, opened);
        // The other anchors hold switched-off buttons.
        Assert.False(Lobby.Setting(social, "_anchor3").enabled);
    }
}
