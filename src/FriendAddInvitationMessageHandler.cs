/*
 * Handles an incoming friend invitation. It reads the inviter's mini profile, queues a
 * notification whose accept action calls AcceptInvitation with the inviter's ID, and reports the
 * received request to analytics. Accepting goes through the lobby connection, not through this
 * handler's own connection.
 */
using Messages;
using System.IO;

class FriendAddInvitationMessageHandler : MessageHandler
{
    public FriendAddInvitationMessageHandler(Connection connection)
        : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        PlayerInfoMini playerInfoMini = new PlayerInfoMini();
        playerInfoMini.Deserialize(reader);

        Singleton<NotificationsManager>.Instance.AddNotification(
            Singleton<NotificationsFactory>.Instance.CreateInvitedToBuddiesNotification(playerInfoMini.Nick, playerInfoMini.ID,
            () => { AcceptInvitation(playerInfoMini.ID); }));

        Singleton<AnalyticsManager>.Instance.Send(
            Singleton<EFSocial>.Instance.CreateSocialGetEvent(EFSocial.SocialEventType.FRIEND_REQUEST, playerInfoMini.ID));
    }

    private void AcceptInvitation(int invitingPlayerId)
    {
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_ADD_TO_FRIENDS_INVITATION_ACCEPT, invitingPlayerId);

        Singleton<AnalyticsManager>.Instance.Send(
            Singleton<EFSocial>.Instance.CreateSocialJoinEvent(EFSocial.SocialEventType.FRIEND_REQUEST, invitingPlayerId));

        // This is the manager's own list and is changed in place. If the inviter is not in it yet,
        // a Buddy holding only the ID is added so the profile view can open on that player.
        var list = Singleton<BuddiesManager>.Instance.BuddiesList;

        var buddy = list.Find(x => x.ID == invitingPlayerId);

        if (buddy == null)
        {
            buddy = new Buddy();
            buddy.ID = invitingPlayerId;
            list.Add(buddy);
        }

        Singleton<ViewsManager>.Instance.ShowProfileView(list, PlayersPanelType.BUDDIES_PANEL, invitingPlayerId);
    }
}
