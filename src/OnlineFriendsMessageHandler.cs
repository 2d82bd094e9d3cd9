using System.Collections.Generic;
using System.IO;

/// <summary>
/// The whole friends list: an int32 count, then that many friends as OnlineFriendMessageHandler
/// reads them. Friends not in the list are removed.
/// </summary>
public class OnlineFriendsMessageHandler : MessageHandler
{
    public OnlineFriendsMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int count = reader.ReadInt32();
        var ids = new HashSet<int>();
        var buddies = new List<Buddy>(count);
        for (int i = 0; i < count; i++)
        {
            Buddy buddy = OnlineFriendMessageHandler.ReadBuddy(reader);
            ids.Add(buddy.ID);
            buddies.Add(buddy);
        }

        ObservableList<Buddy> list = Singleton<BuddiesManager>.Instance.BuddiesList;
        foreach (Buddy old in list.FindAll(x => !ids.Contains(x.ID)))
        {
            list.Remove(old);
        }

        foreach (Buddy buddy in buddies)
        {
            OnlineFriendMessageHandler.AddOrUpdate(buddy);
        }
    }
}
