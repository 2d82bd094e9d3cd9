using System.IO;

/// <summary>
/// Something a friend did that concerns the player: int32 event type (0 joined a cash table,
/// 1 invites the player to a table), the friend (PlayerInfoMini), the stakes text, the table id and
/// the notification's lifetime in seconds. Joining reserves a seat at that table.
/// </summary>
public class SocialEventMessageHandler : MessageHandler
{
    public const int BUDDY_JOINED_CASH_TABLE = 0;
    public const int INVITED_TO_TABLE = 1;

    public SocialEventMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int eventType = reader.ReadInt32();
        var friend = new PlayerInfoMini();
        friend.Deserialize(reader);
        string stakes = reader.ReadUTFString();
        int tableId = reader.ReadInt32();
        uint lifetime = reader.ReadUInt32();

        System.Action join = () => Singleton<GameController>.Instance.ReserveTable(tableId);
        BaseNotification notification;
        switch (eventType)
        {
            case BUDDY_JOINED_CASH_TABLE:
                notification = Singleton<NotificationsFactory>.Instance.CreateBuddyJoinedCashTableNotification(friend.Nick, friend.ID, stakes, join);
                break;
            case INVITED_TO_TABLE:
                notification = Singleton<NotificationsFactory>.Instance.CreateBuddyInvitedToTableNotification(friend.ID, stakes, lifetime, join, null);
                break;
            default:
                return;
        }

        Singleton<NotificationsManager>.Instance.AddNotification(notification);
    }
}
