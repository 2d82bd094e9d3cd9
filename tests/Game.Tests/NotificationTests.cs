using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// In-app notifications from the start against the server stand-in, shown in the notification panel (as the
/// game scene holds it) and swiped away as its slots take a sideways drag; the meter's free trial notice among them.
/// </summary>
[Collection("Server")]
public class NotificationTests
{
    public NotificationTests()
    {
        Lobby.NewDevice();
    }

    [Fact]
    public void AnotherPlayersFriendAndTableInvitationsAreShownAndSwipedAwayWithoutAcceptingThem()
    {
        using RemotePlayer friend = new RemotePlayer();
        Lobby.LogInGuest();
        int playerId = StartTests.PlayerId();
        NotificationPanel panel = new GameObject("NotificationPanel").AddComponent<NotificationPanel>();
        // The social notification's prefab text holds its three parameters: the stakes, the time left, the nick.
        SocialNotification prefab = Lobby.Field<SocialNotification>(NotificationsFactory.Instance, "_socialNotification");
        Lobby.Field<LocalizableText>(prefab, "_descriptionText").SetParameters(new List<string> { "", "", "" });

        // The other player asks to be friends: shown with the request's text; swiped right, it goes unanswered.
        friend.Send(ConnectionMessageSerializer.SerializeMessage<int, int>(MessageType.IGM_USER_COMMAND,
            (int)UserCommandType.EUCMD_ADD_TO_FRIENDS_INVITATION, playerId));
        SocialNotification request = Shown<SocialNotification>(panel, "invited_to_buddies");
        Assert.Equal("IDS_MOBILE_NOTIFICATION_FRIEND_INVITE", Lobby.Field<LocalizableText>(request, "_descriptionText").IDS);
        SwipeAway(request, 150f);
        Assert.DoesNotContain(BuddiesManager.Instance.BuddiesList, b => b.ID == friend.Id);

        // The other player, at a 5/10 table, invites the player there: the stakes shown; swiped left, the player stays away.
        friend.Send(ConnectionMessageSerializer.SerializeMessage<int, int, long>(MessageType.IGM_QUICK_START, 1, 0, 1000L));
        BinaryReader ticket = friend.WaitFor(MessageType.IGM_FAST_CONNECT);
        string gid = ticket.ReadUTFString();
        int tableId = ticket.ReadInt32();
        friend.JoinTable(tableId, gid);
        friend.Send(ConnectionMessageSerializer.SerializeMessage<int, int, int>(MessageType.IGM_INVITE_PLAYER_TO_GAME, 0, playerId, tableId));
        SocialNotification invitation = Shown<SocialNotification>(panel, "invited_to_table");
        LocalizableText text = Lobby.Field<LocalizableText>(invitation, "_descriptionText");
        Assert.Equal("IDS_MOBILE_NOTIFICATION_TABLE_INVITATION_MESSAGE", text.IDS);
        Assert.Contains(">5/10<", text.GetParameter(0));
        SwipeAway(invitation, -150f);
        Assert.False(Lobby.Run(() => ConnectionManager.Instance.GetTableConnection(gid) != null, 1f), "the player went to the table");
    }

    [Fact]
    public void TheMetersFreeTrialNoticeIsShownAtTheTableSwipedAwayAndTheTrialGoesOn()
    {
        Lobby.LogInGuest();
        NotificationPanel panel = new GameObject("NotificationPanel").AddComponent<NotificationPanel>();
        Lobby.AddTablesScreen();

        // Sitting down at a Hold'em table with the meter on, the player is given the trial: its first award is shown.
        Lobby.Click(ViewsManager.Instance.Configurator.PlayView.GetComponent<PlayView>(), "_quickPlay");
        GameTableLogic table = Lobby.WaitForTable();
        Lobby.Click(Lobby.WaitForWindow<BuyInWindowView>(table.TableGID), "_playButton");
        InfoNotification info = Shown<InfoNotification>(panel, "hsm_free");
        Assert.Equal("IDS_HSM_INTRODUCTION_BODY_BOTTOM", Lobby.Field<LocalizableText>(info, "_descriptionText").IDS);

        // A drag shorter than the slot's snap distance springs back; a longer one closes it.
        Drag(info, -60f);
        Assert.Contains(info, NotificationsManager.Instance.GetAllNotifications(false));
        SwipeAway(info, -150f);
        Assert.Equal(HandStrengthMeterBonusStatusType.AWARDED_FIRST_TIME, HandStrengthMeterModel.HandStrengthMeterBonusStatusType);

        // The meter turned off and on again (settings' game page): the trial goes on, no first-time status.
        SettingsViewGamePage page = Lobby.OpenGamePage();
        Lobby.Setting(page, "_anchor6").onClick.Invoke();
        Lobby.Setting(page, "_anchor6").onClick.Invoke();
        Assert.True(Lobby.Run(() => HandStrengthMeterModel.HandStrengthMeterBonusStatusType == HandStrengthMeterBonusStatusType.AWARDED), "the trial did not go on");
    }

    /// <summary>The notification of type T and that name, once the panel shows it in a slot.</summary>
    private static T Shown<T>(NotificationPanel panel, string name) where T : BaseNotification
    {
        T shown = null;
        Assert.True(Lobby.Run(() => (shown = panel.GetComponentsInChildren<T>().FirstOrDefault(n => n.NotificationName == name)) != null
            && shown.GetComponentInParent<SwipeDecisionSlot>() != null), "no notification " + name + " in the panel");
        return shown;
    }

    /// <summary>A finger drags the notification's slot sideways by dx and lifts.</summary>
    private static SwipeDecisionSlot Drag(BaseNotification notification, float dx)
    {
        SwipeDecisionSlot slot = notification.GetComponentInParent<SwipeDecisionSlot>();
        slot.OnPointerDown(new PointerEventData(null));
        slot.OnDrag(new PointerEventData(null) { delta = new Vector2(dx, 0f) });
        slot.OnPointerUp(new PointerEventData(null));
        return slot;
    }

    /// <summary>Dragged far enough: closed at once, then gone from the panel.</summary>
    private static void SwipeAway(BaseNotification notification, float dx)
    {
        SwipeDecisionSlot slot = Drag(notification, dx);
        Assert.DoesNotContain(notification, NotificationsManager.Instance.GetAllNotifications(false));
        Assert.True(Lobby.Run(() => slot == null && notification == null), notification.NotificationName + " is still in the panel");
    }
}
