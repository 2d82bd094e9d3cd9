using System.IO;

/// <summary>
/// Game-logic messages on a tournament room connection, routed as the lobby's are.
/// </summary>
public class TournamentRoomConnectionGameLogicMessageHandler : MessageHandler
{
    public TournamentRoomConnectionGameLogicMessageHandler(TournamentRoomConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        string command;
        string payload;
        VirtualLobbyGameLogicMessageHandler.Read(_connection, reader, out command, out payload);
        VirtualLobbyGameLogicMessageHandler.Route(_connection, command, payload);
    }
}
