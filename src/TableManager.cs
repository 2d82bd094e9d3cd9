using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The open tables: their logic (by GID), their models for the table list, their views, and the
/// current table. A table opens when its connection receives the table's config and closes with
/// its connection. Over MAX_TABLES a table waits, and the too-many-tables window asks which to
/// leave. A table GID reads "T&lt;tableId&gt;" at a cash table and "T&lt;tableId&gt;.&lt;tournamentId&gt;" at a
/// tournament table.
/// </summary>
public class TableManager : Singleton<TableManager>
{
    public const int MAX_TABLES = 4;
    private const char GID_PREFIX = 'T';

    public GameTablesModel GameTablesModel = new GameTablesModel();

    public Action<string> OnCurrentTableGIDChanged;

    /// <summary>
    /// While on, and the player's auto-switch setting too, a table whose hero has to act becomes the
    /// current table, unless the current one waits for the hero too.
    /// </summary>
    public bool AutoSwitchActive { get; set; }

    private readonly Dictionary<string, TableConnection> _connections = new Dictionary<string, TableConnection>();
    private readonly Dictionary<string, GameTableModel> _models = new Dictionary<string, GameTableModel>();
    private readonly Dictionary<string, GameTableView> _views = new Dictionary<string, GameTableView>();
    private readonly Dictionary<string, MiniGameTableModel> _miniTables = new Dictionary<string, MiniGameTableModel>();
    private readonly List<string> _tableEvents = new List<string>();
    private string _currentTableGID;
    private MultitablingPreviewView _multitablingPreviewView;

    public string CurrentTableGID
    {
        get { return _currentTableGID; }
    }

    /// <summary>
    /// The current table's place in the open tables; setting it switches to that table (clamped).
    /// </summary>
    public int CurrentTableIndex
    {
        get { return GameTablesModel.Tables.FindIndex(model => model.TableGID.Value == _currentTableGID); }
        set
        {
            if (GameTablesModel.Tables.Count == 0)
            {
                return;
            }

            int index = Mathf.Clamp(value, 0, GameTablesModel.Tables.Count - 1);
            SetCurrentTable(GameTablesModel.Tables[index].TableGID.Value);
        }
    }

    /// <summary>
    /// Called once the lobby is connected: forgets tables whose connection is gone.
    /// </summary>
    public void Initialize()
    {
        foreach (KeyValuePair<string, TableConnection> entry in new List<KeyValuePair<string, TableConnection>>(_connections))
        {
            if (!Singleton<ConnectionManager>.Instance.TableConnections.Contains(entry.Value))
            {
                CloseTable(entry.Value);
            }
        }

        _tableEvents.RemoveAll(gid => !_connections.ContainsKey(gid));
    }

    public GameTableLogic GetGameTableLogic(string tableGID)
    {
        TableConnection connection;
        if (tableGID != null && _connections.TryGetValue(tableGID, out connection))
        {
            return connection.GameTableLogic;
        }

        return null;
    }

    public GameTableView GetGameTableView(string tableGID)
    {
        GameTableView view;
        if (tableGID != null && _views.TryGetValue(tableGID, out view) && view != null)
        {
            return view;
        }

        return null;
    }

    /// <summary>
    /// A table's view tells the manager that it shows the table (from its Bind).
    /// </summary>
    public void SetGameTableView(string tableGID, GameTableView view)
    {
        if (tableGID == null)
        {
            return;
        }

        if (view == null)
        {
            _views.Remove(tableGID);
            return;
        }

        _views[tableGID] = view;
    }

    /// <summary>
    /// The multitabling preview shows a mini table for each open table.
    /// </summary>
    public void SetMultitablingPreviewView(MultitablingPreviewView view)
    {
        _multitablingPreviewView = view;
        if (view == null)
        {
            return;
        }

        if (view.Model == null)
        {
            view.Model = new MultitablingPreviewModel();
        }

        MultitablingPreviewModel model = view.Model;
        foreach (GameTableModel table in GameTablesModel.Tables)
        {
            MiniGameTableModel miniTable = GetMiniTable(table.TableGID.Value);
            if (!model.MiniTables.Contains(miniTable))
            {
                model.MiniTables.Add(miniTable);
            }
        }

        model.CurrentTableGID.Value = _currentTableGID;
    }

    public void SetCurrentTable(string tableGID)
    {
        if (tableGID != null && !_models.ContainsKey(tableGID))
        {
            return;
        }

        if (_currentTableGID == tableGID)
        {
            return;
        }

        _currentTableGID = tableGID;

        if (_multitablingPreviewView != null && _multitablingPreviewView.Model != null)
        {
            _multitablingPreviewView.Model.CurrentTableGID.Value = tableGID;
        }

        if (OnCurrentTableGIDChanged != null)
        {
            OnCurrentTableGIDChanged(tableGID);
        }

        // The windows and sounds of the table shown are those of its context (the table's GID).
        if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.TABLES)
        {
            Singleton<GUIController>.Instance.ShowTablesView();
        }
    }

    /// <summary>
    /// Marks (active) or clears a table's pending event: the hero has to act there. With auto-switch
    /// on, the current table follows the events.
    /// </summary>
    public void TriggerTableEvent(string tableGID, bool active)
    {
        if (tableGID == null)
        {
            return;
        }

        bool autoSwitch = AutoSwitchActive && Singleton<ClientSettingsService>.Instance.AutoSwitch.Value;
        if (active)
        {
            if (!_tableEvents.Contains(tableGID))
            {
                _tableEvents.Add(tableGID);
            }

            if (autoSwitch && (_currentTableGID == null || !_tableEvents.Contains(_currentTableGID)))
            {
                SetCurrentTable(tableGID);
            }
        }
        else
        {
            _tableEvents.Remove(tableGID);

            if (autoSwitch && tableGID == _currentTableGID && _tableEvents.Count > 0)
            {
                SetCurrentTable(_tableEvents[0]);
            }
        }
    }

    public bool HasTableEvent(string tableGID)
    {
        return tableGID != null && _tableEvents.Contains(tableGID);
    }

    /// <summary>
    /// The table id in a GID; 0 when it cannot be read.
    /// </summary>
    public int TableIDFromTableGID(string tableGID)
    {
        GameTableLogic logic = GetGameTableLogic(tableGID);
        if (logic != null && logic.TableID != 0)
        {
            return logic.TableID;
        }

        return GIDPart(tableGID, 0);
    }

    /// <summary>
    /// The tournament id in a GID; 0 for a cash table or when it cannot be read.
    /// </summary>
    public int TournamentIDFromTableGID(string tableGID)
    {
        GameTableLogic logic = GetGameTableLogic(tableGID);
        if (logic != null && logic.TournamentID != 0)
        {
            return logic.TournamentID;
        }

        return GIDPart(tableGID, 1);
    }

    public static string CreateTableGID(int tableId, int tournamentId)
    {
        return GID_PREFIX + tableId.ToString() + (tournamentId > 0 ? "." + tournamentId : string.Empty);
    }

    /// <summary>
    /// Called by the table handler once the table's config arrived: makes the table's model (and,
    /// through the table list, its view) and makes it current when no table is. Over MAX_TABLES the
    /// table waits and the too-many-tables window opens.
    /// </summary>
    public void OpenTable(TableConnection connection)
    {
        GameTableLogic logic = connection.GameTableLogic;
        string gid = logic.TableGID;
        if (string.IsNullOrEmpty(gid))
        {
            return;
        }

        TableConnection known;
        if (_connections.TryGetValue(gid, out known) && known == connection)
        {
            UpdateModel(_models[gid], logic);
            return;
        }

        // A new connection to a table already open (a reconnection) takes the table over.
        GameTableModel model;
        bool isOpen = _models.TryGetValue(gid, out model);
        if (!isOpen)
        {
            model = new GameTableModel();
            _models[gid] = model;
        }

        model.BuyInWindowModel = logic.BuyInWindowModel;
        UpdateModel(model, logic);
        _connections[gid] = connection;

        // The table connection showed the connection loader when it started connecting.
        ConnectionLoaderService.HideConnectionLoader();

        Action closed = connection.ConnectionClosed;
        connection.ConnectionClosed = () =>
        {
            if (closed != null)
            {
                closed();
            }

            CloseTable(connection);
        };

        logic.Changed += () => UpdateModel(model, logic);
        logic.Changed += () => UpdateMiniTable(logic);
        logic.CardsMoved += (slot, action, cards) => UpdateMiniTable(logic);
        logic.ActiveSlotID.AddListener(slot => UpdateMiniTable(logic));
        logic.MoneyMoved += moneyMove => UpdateMiniTableWin(logic, moneyMove);

        if (isOpen)
        {
            return;
        }

        if (GameTablesModel.Tables.Count >= MAX_TABLES && !connection.IsReconnect)
        {
            GameTablesModel.TablesWaitingToOpen.Add(model);
            TableCountLimitExceededWindowService.ShowWindow(connection, model);
            return;
        }

        ShowTable(model);
    }

    /// <summary>
    /// Removes a table whose connection closed; a waiting table takes its place.
    /// </summary>
    public void CloseTable(TableConnection connection)
    {
        string gid = null;
        foreach (KeyValuePair<string, TableConnection> entry in _connections)
        {
            if (entry.Value == connection)
            {
                gid = entry.Key;
                break;
            }
        }

        if (gid == null)
        {
            return;
        }

        GameTableModel model = _models[gid];
        _connections.Remove(gid);
        _models.Remove(gid);
        _views.Remove(gid);
        _tableEvents.Remove(gid);
        GameTablesModel.TablesWaitingToOpen.Remove(model);

        MiniGameTableModel miniTable;
        if (_miniTables.TryGetValue(gid, out miniTable))
        {
            _miniTables.Remove(gid);
            if (_multitablingPreviewView != null && _multitablingPreviewView.Model != null)
            {
                _multitablingPreviewView.Model.MiniTables.Remove(miniTable);
            }
        }

        EFGame analytics = Singleton<EFGame>.Instance;
        if (analytics != null)
        {
            analytics.CloseTable(connection.GameTableLogic);
        }

        int index = GameTablesModel.Tables.IndexOf(model);
        if (index >= 0)
        {
            GameTablesModel.Tables.RemoveAt(index);
        }

        if (GameTablesModel.TablesWaitingToOpen.Count > 0 && GameTablesModel.Tables.Count < MAX_TABLES)
        {
            GameTableModel waiting = GameTablesModel.TablesWaitingToOpen[0];
            GameTablesModel.TablesWaitingToOpen.RemoveAt(0);
            ShowTable(waiting);
        }

        if (_currentTableGID == gid)
        {
            if (GameTablesModel.Tables.Count > 0)
            {
                SetCurrentTable(GameTablesModel.Tables[Mathf.Clamp(index, 0, GameTablesModel.Tables.Count - 1)].TableGID.Value);
            }
            else
            {
                SetCurrentTable(null);
                Singleton<ViewsManager>.Instance.ShowDashboard();
            }
        }
    }

    private void ShowTable(GameTableModel model)
    {
        string gid = model.TableGID.Value;
        GameTablesModel.Tables.Add(model);

        if (_multitablingPreviewView != null && _multitablingPreviewView.Model != null)
        {
            _multitablingPreviewView.Model.MiniTables.Add(GetMiniTable(gid));
        }

        if (_currentTableGID == null || !_models.ContainsKey(_currentTableGID))
        {
            SetCurrentTable(gid);
            Singleton<ViewsManager>.Instance.ShowTables();
        }
    }

    private static void UpdateModel(GameTableModel model, GameTableLogic logic)
    {
        model.TableGID.Value = logic.TableGID;
        model.GameType.Value = logic.GameType;
        model.SmallBlind.Value = logic.SmallBlind;
        model.BigBlind.Value = logic.BigBlind;
        model.TournamentID.Value = logic.IsTournamentTable ? logic.TournamentID : -1;
        model.TournamentTemplateID.Value = logic.TournamentTemplateId;
    }

    private MiniGameTableModel GetMiniTable(string tableGID)
    {
        MiniGameTableModel miniTable;
        if (!_miniTables.TryGetValue(tableGID, out miniTable))
        {
            miniTable = new MiniGameTableModel();
            miniTable.TableGID = tableGID;
            _miniTables[tableGID] = miniTable;
            UpdateMiniTable(GetGameTableLogic(tableGID));
        }

        return miniTable;
    }

    private void UpdateMiniTable(GameTableLogic logic)
    {
        MiniGameTableModel miniTable;
        if (logic == null || logic.TableGID == null || !_miniTables.TryGetValue(logic.TableGID, out miniTable))
        {
            return;
        }

        PlayerSlotLogic hero = logic.GetHeroSlotLogic();
        miniTable.IsHeroOnTable.Value = hero != null;
        miniTable.HaveCards.Value = hero != null && hero.Cards.Count > 0;
        bool heroToAct = hero != null && logic.ActiveSlotID.Value == hero.SlotID;
        miniTable.MaxTimeToMakeMove = logic.TimeToMove;
        miniTable.TimeToMakeMove.Value = heroToAct ? logic.TimeToMove : 0f;
        if (logic.HandRunning)
        {
            miniTable.Win.Value = false;
        }
    }

    private void UpdateMiniTableWin(GameTableLogic logic, MoneyMove moneyMove)
    {
        MiniGameTableModel miniTable;
        int heroSlot = logic.HeroSlotIndex;
        if (moneyMove.Animation != MoneyMoveAnimationType.ANIMATION_FROM_POT || heroSlot < 0 || logic.TableGID == null ||
            !_miniTables.TryGetValue(logic.TableGID, out miniTable))
        {
            return;
        }

        if (heroSlot < moneyMove.PlayersMoney.Count && moneyMove.PlayersMoney[heroSlot] > 0)
        {
            miniTable.Win.Value = true;
        }
    }

    private static int GIDPart(string tableGID, int part)
    {
        if (string.IsNullOrEmpty(tableGID))
        {
            return 0;
        }

        string[] parts = tableGID.TrimStart(GID_PREFIX).Split('.');
        int value;
        if (part < parts.Length && int.TryParse(parts[part], out value))
        {
            return value;
        }

        return 0;
    }
}
