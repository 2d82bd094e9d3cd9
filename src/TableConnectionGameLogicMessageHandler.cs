using System.IO;

/// <summary>
/// IGM_GAME_LOGIC_MESSAGE on a table: string command, string JSON; routed like the lobby's.
/// </summary>
public class TableConnectionGameLogicMessageHandler : TableConnectionMessageHandler
{
    public TableConnectionGameLogicMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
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
