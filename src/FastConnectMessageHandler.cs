/*
 * Reads a reconnection ticket pushed by the server, forces KeepTableLimit on, and hands the ticket
 * to the connection manager to open the table connection.
 */
using System.IO;
using CommonGame.Messages.ClientGateway;

public class FastConnectMessageHandler : MessageHandler
{
    public FastConnectMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);
        var ticketReconnection = new TicketReconnection();
        ticketReconnection.Deserialize(reader);
        ticketReconnection.KeepTableLimit = true;

        Singleton<ConnectionManager>.Instance.ConnectToTable(ticketReconnection, false);
    }
}
