/// <summary>
/// A handler of a table connection, with that table's logic at hand.
/// </summary>
public class TableConnectionMessageHandler : MessageHandler
{
    protected readonly TableConnection _tableConnection;

    public TableConnectionMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
        _tableConnection = tableConnection;
    }

    public GameTableLogic GameTableLogic
    {
        get { return _tableConnection.GameTableLogic; }
    }
}
