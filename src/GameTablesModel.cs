using System.Collections.Generic;

/// <summary>
/// The open tables, and the tables that wait for one of them to close.
/// </summary>
public class GameTablesModel : Model
{
    public ObservableList<GameTableModel> Tables = new ObservableList<GameTableModel>();
    public List<GameTableModel> TablesWaitingToOpen = new List<GameTableModel>();
}
