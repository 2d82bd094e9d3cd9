/*
 * Leaves a table by disconnecting from it, then reports a close-table event tagged with the
 * too-many-tables window, using the table id derived from the GID.
 */
using Core.Views;

public class TableCountLimitExceededWindowController<TModel> : Controller<TModel> where TModel : Model
{
    public TableCountLimitExceededWindowController() : base()
    {
    }

    public void LeaveTable(string tableGID)
    {
        ConnectionManager.Instance.DisconnectFromTable(tableGID);

        AnalyticsManager.Instance.Send(EFGameStop.Instance.CreateCloseTableEvent(TableManager.Instance.TableIDFromTableGID(tableGID), "too_many_tables_window", false));
    }
}
