using UnityEngine;

/// <summary>
/// The tables screen: the strip of open tables (one GameTableView per open table, made as the table
/// manager opens tables) and the views shared by all tables, which register here and show the
/// current table: the action panel, the hand strength meter and the table info.
/// </summary>
public class TablesView : MonoBehaviour
{
    [SerializeField] private TablesViewList _tablesViewList;

    private GameActionPanelView _gameActionPanelView;
    private HandStrengthMeterMobileView _handStrengthMeterView;
    private TableInfoView _tableInfoView;
    private string _currentTableGID;
    private bool _subscribed;

    public void SetGameActionPanelView(GameActionPanelView gameActionPanelView)
    {
        _gameActionPanelView = gameActionPanelView;
        BindCurrentTable();
    }

    public void SetHandStrengthMeterView(HandStrengthMeterMobileView handStrengthMeterView)
    {
        _handStrengthMeterView = handStrengthMeterView;
        BindCurrentTable();
    }

    public void SetTableInfoView(TableInfoView tableInfoView)
    {
        _tableInfoView = tableInfoView;
        BindCurrentTable();
    }

    private void Awake()
    {
        TableManager tableManager = Singleton<TableManager>.Instance;
        tableManager.GameTablesModel.Tables.ItemAdded += OnTableAdded;
        tableManager.GameTablesModel.Tables.ItemRemoved += OnTableRemoved;
        tableManager.OnCurrentTableGIDChanged += OnCurrentTableGIDChanged;
        _subscribed = true;

        foreach (GameTableModel table in tableManager.GameTablesModel.Tables.ToArray())
        {
            OnTableAdded(table);
        }

        OnCurrentTableGIDChanged(tableManager.CurrentTableGID);
    }

    private void OnDestroy()
    {
        TableManager tableManager = Singleton<TableManager>.Instance;
        if (!_subscribed || tableManager == null)
        {
            return;
        }

        tableManager.GameTablesModel.Tables.ItemAdded -= OnTableAdded;
        tableManager.GameTablesModel.Tables.ItemRemoved -= OnTableRemoved;
        tableManager.OnCurrentTableGIDChanged -= OnCurrentTableGIDChanged;
        _subscribed = false;
    }

    private void OnTableAdded(GameTableModel table)
    {
        _tablesViewList.AddItem(table);
        if (table.TableGID.Value == _currentTableGID)
        {
            BindCurrentTable();
        }
    }

    private void OnTableRemoved(GameTableModel table)
    {
        _tablesViewList.RemoveItem(table);
    }

    private void OnCurrentTableGIDChanged(string tableGID)
    {
        _currentTableGID = tableGID;
        _tablesViewList.CurrentTableGID = tableGID;
        BindCurrentTable();
    }

    /// <summary>
    /// The shared views show the current table's models (none without a current table).
    /// </summary>
    private void BindCurrentTable()
    {
        GameTableView tableView = Singleton<TableManager>.Instance.GetGameTableView(_currentTableGID);

        if (_gameActionPanelView != null)
        {
            GameActionPanelModel model = tableView != null ? tableView.ActionPanelModel : null;
            if (!ReferenceEquals(_gameActionPanelView.Model, model))
            {
                if (model != null)
                {
                    // The panel sets the waiting and rebuy labels as it binds, which it can only do
                    // while these buttons are shown; the table puts them right after.
                    model.ActiveWaitingButton.Value = true;
                    model.ActiveRebuyButton.Value = true;
                }

                _gameActionPanelView.Model = model;
                if (tableView != null)
                {
                    tableView.RefreshActionPanel();
                }
            }
        }

        if (_handStrengthMeterView != null)
        {
            HandStrengthMeterModel model = tableView != null ? tableView.HandStrengthMeterModel : null;
            if (!ReferenceEquals(_handStrengthMeterView.Model, model))
            {
                _handStrengthMeterView.Model = model;
            }
        }

        if (_tableInfoView != null)
        {
            TableInfoModel model = tableView != null ? tableView.TableInfoModel : null;
            if (!ReferenceEquals(_tableInfoView.Model, model))
            {
                _tableInfoView.Model = model;
                if (model != null)
                {
                    // The table info view draws itself when the table id changes.
                    model.TableGID.ForceValue = _currentTableGID;
                }
            }
        }
    }
}
