using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The bonuses and local notifications from the program's start against the server stand-in: the start and
/// reincarnation bonuses asked for at login, local notifications handed to Pushwoosh as the app goes to the
/// background, filtered by the settings' toggles.
/// </summary>
[Collection("Server")]
public class BonusTests
{
    public BonusTests()
    {
        Lobby.NewDevice();
    }

    [Fact]
    public void BelowFiveHundredChipsTheLoginBringsTheStartBonusOnceThenReincarnationBonuses()
    {
        Lobby.LogInGuest();
        string login = LocalClientSettingsService.Instance.GuestLogin;
        Assert.Null(Lobby.Window<MessageWindowView>());

        // Lost at the tables down to 400 chips: the next start asks, and the new account gets its start chips.
        LobbyJobsTests.Progress(login, "lost=9600");
        Assert.Equal(10000 + 400, ChipsAfterRestartWithBonus());

        // Down to 400 again: now the reincarnation bonus.
        LobbyJobsTests.Progress(login, "lost=10000");
        Assert.Equal(1000 + 400, ChipsAfterRestartWithBonus());
    }

    [Fact]
    public void LocalNotificationsGoToPushwooshInTheBackgroundSaveTheKindsTheSettingsTurnedOff()
    {
        Lobby.LogInGuest();
        MobileNotificationsManager notifications = MobileNotificationsManager.Instance;
        long now = TimeUtils.GetTimestampNow();
        // Aborting a mission schedules the next mission's notice; nothing in the client schedules the other kinds.
        Assert.True(Lobby.Run(() => DashboardModelsContainer.Instance.MissionsModel.MissionList.Count == 3), "no missions");
        MissionService.Instance.AbortMission(0);
        Assert.True(Lobby.Run(() => notifications.GetLocalNotification("new_mission") != null), "no new mission notice");
        // The aborted slot's next mission comes in an hour, and so does its notice.
        Assert.InRange(notifications.GetLocalNotificationTimestamp("new_mission").Value, now + 3600 - 60, now + 3600 + 60);
        notifications.ScheduleLocalNotification("daily_bonus_reminder_24h", "bonus", now + MobileNotificationsManager.DAILY_BONUS_REMINDER_24H, LocalNotificationType.BONUS);
        notifications.ScheduleLocalNotification("free_arena", "arena", now + MobileNotificationsManager.FREE_ARENA_REMINDER_8H, LocalNotificationType.JACKPOT_ARENA);

        // The settings' notifications page, as the settings view holds it: missions off.
        SettingsViewNotificationsPage page = new GameObject("SettingsViewNotificationsPage").AddComponent<SettingsViewNotificationsPage>();
        EngineLoop.RunFrame();
        Lobby.Setting(page, "_anchor3").onClick.Invoke();
        Assert.False(ClientSettingsService.Instance.LocalNotificationMission.Value);

        // The app goes to the background; a week later the device has shown what Pushwoosh was given.
        EngineLoop.SendApplicationPause(true);
        EngineLoop.Skip(MobileNotificationsManager.DAILY_BONUS_REMINDER_168H);
        var shown = new List<string>();
        Pushwoosh.Instance.OnPushNotificationsOpened += shown.Add;
        while (Pushwoosh.Instance.OpenDueNotification())
        {
        }
        Assert.Equal(new[] { "arena", "bonus" }, shown.OrderBy(text => text));
    }

    /// <summary>The app started again: the login's check brings a bonus, shown as the cheer-up dialog; the chips after it.</summary>
    private static long ChipsAfterRestartWithBonus()
    {
        StartTests.Restart();
        Assert.True(StartTests.RunUntil(Lobby.Ready), "the stored guest did not log in by itself");
        MessageWindowView dialog = Lobby.WaitForWindow<MessageWindowView>();
        Assert.Equal(LocalizationManager.GetText("IDS_CHEER_UP"), Lobby.Field<Text>(dialog, "_message").text);
        PlayerInfoMoney money = PlayerManager.Instance.OurPlayerInfoMoney;
        Assert.True(Lobby.Run(() => money.Gamechips.Value > 500), "no bonus chips");
        return money.Gamechips.Value;
    }
}
