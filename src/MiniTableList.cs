/// <summary>
/// Holds the mini table views and stores the current table GID. Setting the GID marks as selected
/// each view whose model GID matches it and clears all others. Disable clears every selection,
/// Enable reapplies them from the stored GID, and Awake registers the list with GUIController.
/// </summary>
public class MiniTableList : UIList<MiniGameTableModel, MiniGameTableView, MiniGameTableController<MiniGameTableModel>>
{
	private string _currentTableGID;

	public string CurrentTableGID
	{
		get
		{
			return _currentTableGID;
		}
		set
		{
			_currentTableGID = value;
			UpdateTableSelection();
		}
	}

	public void DisableTablesSelection()
	{
		foreach (MiniGameTableView view in _views)
		{
			view.Selected = false;
		}
	}

	public void EnableTablesSelection()
	{
		UpdateTableSelection();
	}

	private void UpdateTableSelection()
	{
		foreach (MiniGameTableView view in _views)
		{
			view.Selected = view.Model.TableGID == _currentTableGID;
		}
	}

	private void Awake()
	{
		Singleton<GUIController>.Instance.MiniTableList = this;
	}
}
