using System.Collections.Generic;
using System.IO;

/// <summary>
/// One friend, new or changed: int32 id, nick, online flag, then an int32 count of the tables the
/// friend sits at, each a table GID and a fast-poker flag.
/// </summary>
public class OnlineFriendMessageHandler : MessageHandler
{
    public OnlineFriendMessageHandler(Connection connection) : base(connection)
    {
    }

    public static Buddy ReadBuddy(BinaryReader reader)
    {
        var buddy = new Buddy();
        buddy.ID = reader.ReadInt32();
        reader.ReadUTFString();
        buddy.Online = reader.ReadBoolean();
        int count = reader.ReadInt32();
        buddy.Games = new List<BuddyGame>(count);
        for (int i = 0; i < count; i++)
        {
            var game = new BuddyGame();
            game.TableGid = reader.ReadUTFString();
            game.FastPoker = reader.ReadBoolean();
            game.IsTableOpen = Singleton<ConnectionManager>.Instance.GetTableConnection(game.TableGid) != null;
            buddy.Games.Add(game);
        }

        return buddy;
    }

    /// <summary>
    /// Replaces the friend with the same id, or adds it.
    /// </summary>
    public static void AddOrUpdate(Buddy buddy)
    {
        ObservableList<Buddy> buddies = Singleton<BuddiesManager>.Instance.BuddiesList;
        int index = buddies.FindIndex(x => x.ID == buddy.ID);
        if (index >= 0)
        {
            buddies.Update(index, buddy);
        }
        else
        {
            buddies.Add(buddy);
        }
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        AddOrUpdate(ReadBuddy(reader));
    }
}
