using System.Collections.Generic;
using System.IO;

/// <summary>
/// The tournaments the player is signed up for: an int32 count, then the ids.
/// </summary>
public class VirtualLobbyTournamentsSignedMessageHandler : MessageHandler
{
    public VirtualLobbyTournamentsSignedMessageHandler(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int count = reader.ReadInt32();
        var tournamentIds = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            tournamentIds.Add(reader.ReadInt32());
        }

        Singleton<TournamentsManager>.Instance.UpdateSignedTournaments(tournamentIds);
    }
}
