/*
 * Builds the data for the too-many-tables window and queues repeated requests for it. The service
 * keeps a single view: the first request creates and shows it, and later requests are stored. Each
 * dismissal loads the newest stored request into the same view, and the window closes only once
 * the queue is empty. Each window model has five table slots: up to four current tables, then
 * tables still waiting to open, with the newly requested table always in the last slot. Each slot
 * is a TableToCloseComponentInfo that follows a game table model and turns its type, blinds and
 * tournament ids into a localization key and a stakes string.
 */
using Core.Views;

using UnityEngine;

public class TableCountLimitExceededWindowModel : Model
{
    public GameTableModel WaitingTableModel;
    public TableConnection WaitingTableConnection;
    /// <summary>
    /// Five slots, and index 4 is always the requested table; slots InitWindow does not fill stay
    /// null.
    /// </summary>
    public TableToCloseComponentInfo[] TablesInfo = new TableToCloseComponentInfo[5];
}

/// <summary>
/// Pairs a pending request's connection and table model while it waits in the service queue.
/// </summary>
public class WaitingTableConfig
{
    public TableConnection Connection;
    public GameTableModel Model;

    public WaitingTableConfig(TableConnection connection, GameTableModel model)
    {
        Connection = connection;
        Model = model;
    }
}

/// <summary>
/// Display state for one table row, kept current by the listeners added in GetTableInfo.
/// </summary>
public class TableToCloseComponentInfo
{
    public ObservableField<string> GameType = new ObservableField<string>();
    public ObservableField<string> Stakes = new ObservableField<string>();
    public string TableGID;

    private long _smallBlind;
    private long _bigBlind;
    private int _tournamentTemplateID;
    /// <summary>
    /// -1 marks a cash table; any positive id switches the row to tournament display.
    /// </summary>
    private int _tournamentID = -1;

    public static TableToCloseComponentInfo GetTableInfo(GameTableModel gameTableModel)
    {
        var result = new TableToCloseComponentInfo();

        // Each listener writes into the new info object, so later changes to the game table model
        // keep the row current.
        gameTableModel.TableGID.AddListener(result.SetTableGID, true);
        gameTableModel.SmallBlind.AddListener(result.SetSmallBlind, true);
        gameTableModel.BigBlind.AddListener(result.SetBigBlind, true);
        gameTableModel.GameType.AddListener(result.SetGameType, true);
		gameTableModel.TournamentID.AddListener(result.SetTournamentID, true);
		gameTableModel.TournamentTemplateID.AddListener(result.SetTournamentTemplateID, true);
		return result;
    }

    public void SetTableGID(string value)
    {
        TableGID = value;
    }

    public void SetGameType(global::GameType gameType)
    {
		// Tournament rows ignore gameType: the key comes from the arena config for the stored
		// template id, falls back to "IDS_TOURNAMENT" when no config is found, and the stakes are
		// blanked.
		if ( _tournamentID != -1 )
		{
			var jackpotConfig = DashboardModelsContainer.Instance.JackpotArenaModel.GetJackpotArenaConfig( _tournamentTemplateID);
            GameType.Value   = jackpotConfig != null ? JackpotArenaUtilities.GetArenaTypeIDSFromConfig(jackpotConfig) : "IDS_TOURNAMENT";
            Stakes.Value     = string.Empty;
		}
		else
		{
			// Among cash tables only Texas and Omaha have keys; any other type leaves the label
			// empty.
			switch ( gameType )
			{
				case global::GameType.POKER_TEXAS:
					GameType.Value   = "IDS_TEXAS_HOLDEM_LOW";
					break;
	
				case global::GameType.POKER_OMAHA:
					GameType.Value   = "IDS_OMAHA_LOW";
					break;
	
				default:
					GameType.Value   = string.Empty;
					break;
			}
		}
    }

	public void SetTournamentID( int id )
	{
        // Non-positive ids are ignored, so a cash table keeps _tournamentID at -1.
        if (id <= 0)
            return;
		
		_tournamentID = id;
		// Refreshes the labels now that the row is a tournament; the UNDEFINED argument is not
		// read in that branch.
		SetGameType( global::GameType.UNDEFINED );
	}
	
	public void SetTournamentTemplateID( int id )
	{
		if ( id <= 0 )
            return;

        _tournamentTemplateID = id;
        // The tournament id and the template id can arrive in either order, and each one reapplies
        // the label; e.g. if the tournament id comes first, the lookup uses template 0, then
        // repeats with the real id when it arrives.
        SetGameType( global::GameType.UNDEFINED );
    }

    public void SetSmallBlind(long value)
    {
        _smallBlind = value;
        UpdateStakes();
    }

    public void SetBigBlind(long value)
    {
        _bigBlind = value;
        UpdateStakes();
    }

    /// <summary>
    /// Tournament rows show no stakes; cash rows show the two formatted blinds joined by a slash.
    /// </summary>
    void UpdateStakes()
    {
        if( _tournamentID != -1 )
		{
			Stakes.Value = string.Empty;
		}
		else
		{
			Stakes.Value = Utilities.FormatMoneyShort( _smallBlind, string.Empty, string.Empty ) + "/" + Utilities.FormatMoneyShort( _bigBlind, string.Empty, string.Empty );
		}
    }
}

public static class TableCountLimitExceededWindowService
{
    /// <summary>
    /// The single open window, or null when none is shown.
    /// </summary>
    private static TableCountLimitExceededWindowView _view;
    /// <summary>
    /// Requests that arrive while the window is open; HideWindow serves the last one added first.
    /// </summary>
    private static System.Collections.Generic.List<WaitingTableConfig> _waitingTableConfigList = new System.Collections.Generic.List<WaitingTableConfig>();

    public static void ShowWindow(TableConnection connection, GameTableModel model)
    {
        if (_view == null)
        {
            _view = WindowViewFactory.Instance.CreateTableCountLimitExceededWindow();
            InitWindow(connection, model);

            WindowsManager.Instance.ShowWindow(_view);
            return;
        }

        // A window is already up, so this request waits.
        _waitingTableConfigList.Add(new WaitingTableConfig(connection, model));
    }

    public static void HideWindow()
    {
        if (_waitingTableConfigList.Count > 0)
        {
            // The newest pending request replaces the current model without closing and reopening
            // the window.
            WaitingTableConfig waitingTableConfig = _waitingTableConfigList[_waitingTableConfigList.Count - 1];
            InitWindow(waitingTableConfig.Connection, waitingTableConfig.Model);
            _waitingTableConfigList.Remove(waitingTableConfig);
            return;
        }

        WindowsManager.Instance.CloseWindow(_view);
        _view = null;
    }

    private static void InitWindow(TableConnection connection, GameTableModel model)
    {
        var windowModel = new TableCountLimitExceededWindowModel();
        windowModel.WaitingTableModel = model;
        windowModel.WaitingTableConnection = connection;

        // Up to four current tables fill slots 0 to 3, in the order of the tables list.
        int count = Mathf.Min(4, TableManager.Instance.GameTablesModel.Tables.Count);
        for (int i = 0; i < count; i++)
        {
            var tableToCloseComponentModel = TableManager.Instance.GameTablesModel.Tables[i];
            windowModel.TablesInfo[i] = TableToCloseComponentInfo.GetTableInfo(tableToCloseComponentModel);
        }

        if (count < 4)
        {
            // Free slots among the first four go to tables still waiting to open.
            var waitingTablesCount = Mathf.Min(4 - count, TableManager.Instance.GameTablesModel.TablesWaitingToOpen.Count);
            for (int i = 0; i < waitingTablesCount; i++)
            {
                var tableToCloseComponentModel = TableManager.Instance.GameTablesModel.TablesWaitingToOpen[i];
                windowModel.TablesInfo[count + i] = TableToCloseComponentInfo.GetTableInfo(tableToCloseComponentModel);
            }
        }

        // The requested table always takes slot 4, which is the table the view's back action
        // leaves.
        windowModel.TablesInfo[4] = TableToCloseComponentInfo.GetTableInfo(model);

        _view.Model = windowModel;
    }
}
