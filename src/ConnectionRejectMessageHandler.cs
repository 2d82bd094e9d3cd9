/*
 * Reads the server's rejection reason and, when a reject listener is attached, passes the reason
 * on and closes the connection; with no listener, the connection stays open.
 */
using System.IO;
using CommonGame;
using Messages;
public class ConnectionRejectMessageHandler : MessageHandler
{
    public ConnectionRejectMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);
        string reason = reader.ReadUTFString();
        if (_connection.ConnectionReject != null)
        {
            _connection.ConnectionReject(reason);
            _connection.Close();
        }
    }
}
