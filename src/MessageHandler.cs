using System.IO;

/// <summary>
/// Handles one message type of a connection; the reader stands after the message type.
/// </summary>
public class MessageHandler
{
    protected Connection _connection;

    public MessageHandler(Connection connection)
    {
        _connection = connection;
    }

    public void Handle(BinaryReader reader)
    {
        HandleInternal(reader);
    }

    protected virtual void HandleInternal(BinaryReader reader)
    {
    }
}
