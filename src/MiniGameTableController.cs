/// <summary>
/// Controller of a table preview: a click makes its table the current one.
/// </summary>
public class MiniGameTableController<TModel> : Controller<TModel> where TModel : MiniGameTableModel
{
    public void SwitchCurrentTable(string tableGID)
    {
        Singleton<TableManager>.Instance.SetCurrentTable(tableGID);
    }
}
