/*
 * After base handling, answers an accept by sending the code-off message and then the connection's
 * access message, in that order.
 */
using System.IO;
using CommonGame;
public class AcceptMessageHandler : MessageHandler
{
    public AcceptMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);
        _connection.SendCodeOffMessage();
        _connection.SendAccessMessage();
    }
}
