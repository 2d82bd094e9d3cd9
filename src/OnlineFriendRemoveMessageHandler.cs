using System.IO;

/// <summary>
/// A friend gone from the friends list: the player id.
/// </summary>
public class OnlineFriendRemoveMessageHandler : MessageHandler
{
    public OnlineFriendRemoveMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int playerId = reader.ReadInt32();
        ObservableList<Buddy> buddies = Singleton<BuddiesManager>.Instance.BuddiesList;
        Buddy buddy = buddies.Find(x => x.ID == playerId);
        if (buddy != null)
        {
            buddies.Remove(buddy);
        }
    }
}
