/*
 * Creates window views by instantiating serialized prefab templates and attaching newly built
 * models, reading data from singleton managers for tables, player money, tournaments and jackpot
 * arenas. The created window is returned for the caller to show through WindowsManager, except
 * when the player can't afford a buy-in: CreateBuyInWindow then shows an out-of-gamechips window
 * itself and returns null. Windows that display the balance subscribe callbacks to the player's
 * observable gamechips or gold fields and unsubscribe in the window's onDestroy, so each
 * subscription ends with its window. The result methods find the player's own result row and
 * choose a win or a lose window from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Фабрика всех окон.
/// </summary>
public class WindowViewFactory : Singleton<WindowViewFactory>
{
    /// <summary>
    /// Serialized prefab templates; each Create method instantiates its template and casts the
    /// result to the concrete view type.
    /// </summary>
    [SerializeField]
    private BuyInWindowView _buyInWindowView;
    [SerializeField]
    private MessageWindowView _messageWindowView;
    [SerializeField]
    private OutOfGamechipsWindowView _outOfGamechipsWindowView;
    [SerializeField]
    private ConnectionLoaderView _connectionLoaderView;
    [SerializeField]
    private JackpotArenaPrizeWindowView _jackpotArenaPrizeView;
    [SerializeField]
    private TableCountLimitExceededWindowView _tableCountLimitExceededWindowView;
    [SerializeField]
    private CheckFoldWindowView _checkFoldWindowView;
    [SerializeField]
    private TournamentLoseWindowView _tournamentLoseWindowView;
    [SerializeField]
    private RebuyWindowView _rebuyWindowView;
    [SerializeField]
    private TournamentWinWindowView _tournamentWinWindowView;
    /// <summary>
    /// A separate template of type MessageWindowView, returned by CreateCollectoinTutorialWindow
    /// without a title or message being set.
    /// </summary>
    [SerializeField]
    private MessageWindowView _collectionTutorialView;

    public void CreateJackpotArenaGrindCollectionWindow(int activeMilestone)
    {
        Debug.Log("CreateJackpotArenaGrindCollectionWindow");
    }

    public void CreateCashGrindCollectionWindow(int activeMilestone)
    {
        Debug.Log("CreateCashGrindCollectionWindow");
    }

    public TableCountLimitExceededWindowView CreateTableCountLimitExceededWindow()
    {
        return _tableCountLimitExceededWindowView.Instantiate() as TableCountLimitExceededWindowView;
    }

    public BuyInWindowView CreateBuyInWindow(string tableGID)
    {
        var model = Singleton<TableManager>.Instance.GetGameTableLogic(tableGID).BuyInWindowModel;

        // The player's gamechips must cover the minimum buy-in plus the money already on the
        // table. For example, a minimum of 1000 with 200 on the table needs 1200, and a balance of
        // 1199 takes this branch.
        if (Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value < model.MinValue.Value + model.MoneyOnTable.Value)
        {
            // Sends a buy-in message with MoneyRequested -1 on this table's connection before the
            // out-of-gamechips window is built.
            Singleton<ConnectionManager>.Instance.GetTableConnection(tableGID).SendBuyInMessage(new TicketBuyin() { MoneyRequested = -1 });
            // The message text is localized with the same required total used in the check, and
            // closeTable is passed as false.
            var window = CreateOutOfGamechipsWindow(LocalizationManager.GetText("IDS_MORE_GC_WINDOW", model.MinValue.Value + model.MoneyOnTable.Value), false, tableGID) as OutOfGamechipsWindowView;
            // The window is shown here in the table's context, and null is returned so the caller
            // gets no buy-in window.
            WindowsManager.Instance.ShowWindow(window, tableGID);
            return null;
        }

        var buyinWindow = _buyInWindowView.Instantiate() as BuyInWindowView;
        buyinWindow.Model = model;

        return buyinWindow;
    }

    public MessageWindowView CreateMessageWindow(string title, string message)
    {
        // Sets only the title and text and adds no buttons; callers add their own, as
        // CreateCloseTableWindow does.
        MessageWindowView window = _messageWindowView.Instantiate() as MessageWindowView;
        window.SetTitle(title);
        window.SetMessage(message);

        return window;
    }

    /// <summary>
    /// The title and the OK button color both follow the dialog type. tableGID defaults to the same
    /// context string that WindowsManager starts with as its current context.
    /// </summary>
    public IWindow CreateMessageDialogWindow(string message, DialogType dialogType, bool closeTable, string tableGID = "CONTEXT_DASHBOARD")
    {
        // Error dialogs during the first 60 seconds of real time since startup are also logged as
        // a warning; the window is still built.
        if (Time.realtimeSinceStartup < 60.0f && dialogType == DialogType.DLG_ERROR)
        {
            Singleton<ApplicationLogger>.Instance.HandleLog("Early Error Window", string.Empty, LogType.Warning);
        }

        //При отображении предупреждения перед выходом из игры закрываем окно выбора стола, чтобы не было наслоений окон
        if (dialogType == DialogType.DLG_WARNING && !closeTable && tableGID != string.Empty)
        {
            // Closes the first window in this tableGID's context whose runtime type is
            // BuyInWindowView, if there is one.
            WindowsManager.Instance.CloseWindowWithType(Type.GetType("BuyInWindowView"), tableGID);
        }

        // Green is kept only for dialog types that reach the default case, which also get an empty
        // title.
        var buttonColor = MessageWindowView.ButtonColor.GREEN;
        MessageWindowView window = _messageWindowView.Instantiate() as MessageWindowView;
        switch (dialogType)
        {
            case DialogType.DLG_ERROR:
                window.SetTitle(LocalizationManager.GetText("IDS_MOBILE_TITLE_ERROR"));
                buttonColor = MessageWindowView.ButtonColor.RED;
                break;
            case DialogType.DLG_WARNING:
                window.SetTitle(LocalizationManager.GetText("IDS_MOBILE_TITLE_WARNING"));
                buttonColor = MessageWindowView.ButtonColor.YELLOW;
                break;
            case DialogType.DLG_INFO:
                window.SetTitle(LocalizationManager.GetText("IDS_MOBILE_TITLE_INFO"));
                buttonColor = MessageWindowView.ButtonColor.BLUE;
                break;
            default:
                window.SetTitle(string.Empty);
                break;
        }

        window.SetMessage(message);
        // The OK callback disconnects from tableGID only when closeTable is set; otherwise it does
        // nothing.
        window.AddButton(LocalizationManager.GetText("IDS_OK"), buttonColor, () =>
        {
            if (closeTable)
            {
                Singleton<ConnectionManager>.Instance.DisconnectFromTable(tableGID);
            }
        });

        return window;
    }

    /// <summary>
    /// Reads the table's game type from its connection to choose between the Omaha stakes configs
    /// and the default ones.
    /// </summary>
    public IWindow CreateOutOfGamechipsWindow(string message, bool closeTable, string tableGID)
    {
        var gameType = Singleton<ConnectionManager>.Instance.GetTableConnection(tableGID).GameTableLogic.GameType;
        var model = new OutOfGamechipsWindowModel();
        model.Message = message;
        model.CloseTable = closeTable;
        model.TableGID = tableGID;
        // Omaha tables get OmahaStakesConfigs, and every other game type gets StakesConfigs.
        model.StakesConfigs = (gameType == GameType.POKER_OMAHA) ? Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel.OmahaStakesConfigs : Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel.StakesConfigs;
        model.GameType = gameType;

        var window = _outOfGamechipsWindowView.Instantiate() as OutOfGamechipsWindowView;
        window.Model = model;

        // Copies each gamechips change into model.Bankroll, so the open window follows the live
        // balance.
        ObservableField<long>.ChangedEventHandler bankrollCallback = new ObservableField<long>.ChangedEventHandler((value) => model.Bankroll.Value = value);

        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.AddListener(bankrollCallback, true);

        // The same delegate instance is removed on destroy, so the subscription ends together with
        // the window.
        window.onDestroy += () => Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.RemoveListener(bankrollCallback);
        return window;
    }

    /// <summary>
    /// Arena variant of the out-of-gamechips window. It has no table, stakes or game type, carries
    /// a template id and an arena flag, and tracks both gamechips and gold.
    /// </summary>
    public IWindow CreateArenaOutOfMoneyWindow(string message, bool closeTable, int templateId, bool isArena = false)
    {
        var model = new OutOfGamechipsWindowModel();
        model.Message = message;
        model.CloseTable = closeTable;
        model.TableGID = string.Empty;
        model.StakesConfigs = null;
        model.GameType = GameType.UNDEFINED;
        model.TemplateId = templateId;
        model.IsArena = isArena;

        var window = _outOfGamechipsWindowView.Instantiate() as OutOfGamechipsWindowView;
        window.Model = model;

        ObservableField<long>.ChangedEventHandler bankrollCallback = new ObservableField<long>.ChangedEventHandler((value) => model.Bankroll.Value = value);
        // Each callback is kept in a local variable so the exact instance can be removed in
        // onDestroy.
        ObservableField<int>.ChangedEventHandler bankrollGoldCallback = new ObservableField<int>.ChangedEventHandler((value) => model.BankrollGold.Value = value);

        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.AddListener(bankrollCallback, true);
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.AddListener(bankrollGoldCallback, true);

        // Both listeners are removed together when the window is destroyed.
        window.onDestroy += () =>
        {
            Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.RemoveListener(bankrollCallback);
            Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.RemoveListener(bankrollGoldCallback);
        };
        return window;
    }

    public IWindow CreateCloseTableWindow(string tableGID)
    {
        var isTournament = Singleton<TableManager>.Instance.GetGameTableLogic(tableGID).IsTournamentTable;
        // Tournament tables get a tournament-specific header and text; other tables get the
        // generic info header and the close confirmation.
        var header = LocalizationManager.GetText(isTournament ? "IDS_CLOSE_TOURNAMENT_HEADER" : "IDS_INFO");
        var text = LocalizationManager.GetText(isTournament ? "IDS_CLOSE_TOURNAMENT_CONTENT" : "IDS_CLOSE_THE_TABLE_CONFIRMATION");
        var window = CreateMessageWindow(header, text);
        window.AddButton(LocalizationManager.GetText("IDS_YES"), MessageWindowView.ButtonColor.GREEN, () =>
        {
            // On Yes, the analytics close-table event is sent first and the table is disconnected
            // after it.
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGameStop>.Instance.CreateCloseTableEvent(Singleton<TableManager>.Instance.TableIDFromTableGID(tableGID), "close_table", false));

            Singleton<ConnectionManager>.Instance.DisconnectFromTable(tableGID);
        });
        window.AddButton(LocalizationManager.GetText("IDS_NO"), MessageWindowView.ButtonColor.RED, null);

        return window;
    }

    public IWindow CreateConnectionLoader()
    {
        return _connectionLoaderView.Instantiate() as ConnectionLoaderView;
    }

    public IWindow CreateTournamentResultWindow(List<TournamentResults> resultsList, string tableGID)
    {
        // Finds the player's own row by matching PlayerInfo.ID against OurPlayerID. If the row is
        // missing, null is returned and no window is built.
        var ourResults = resultsList.Find(x => x.PlayerInfo.ID == Singleton<PlayerManager>.Instance.OurPlayerID.Value);

        if (ourResults == null)
        {
            return null;
        }

        var currentPlace = ourResults.CurrentPlace;
        // First place, or any place for which IsPrize holds, gets the win window with template 0
        // and a gamechips offer. Every other place gets the lose window.
        if (currentPlace == 1)
        {
            return CreateTournamentWinWindow(ourResults, tableGID, 0, ShopModel.ShopCategory.GAMECHIPS);
        }

        if (ourResults.IsPrize())
        {
            return CreateTournamentWinWindow(ourResults, tableGID, 0, ShopModel.ShopCategory.GAMECHIPS);
        }

        return CreateTournamentLoseWindow(currentPlace, tableGID);
    }

    /// <summary>
    /// Only first place wins here; there is no IsPrize check, so every other place gets the lose
    /// window.
    /// </summary>
    public IWindow CreateJackpotArenaResultsWindow(List<TournamentResults> resultsList, string tableGID, JackpotArenaConfig arenaConfig)
    {
        var ourResults = resultsList.Find(x => x.PlayerInfo.ID == Singleton<PlayerManager>.Instance.OurPlayerID.Value);

        if (ourResults == null)
        {
            return null;
        }

        var currentPlace = ourResults.CurrentPlace;
        if (currentPlace == 1)
        {
            // A prelim offers gold
            if (arenaConfig.Round == 0)
            {
                return CreateTournamentWinWindow(ourResults, tableGID, arenaConfig.TemplateId, ShopModel.ShopCategory.GOLD);
            }
            else
            {
                // Later rounds offer gamechips. Both branches pass the arena's TemplateId, so
                // CreateTournamentWinWindow finds the arena config and can add grind points.
                return CreateTournamentWinWindow(ourResults, tableGID, arenaConfig.TemplateId, ShopModel.ShopCategory.GAMECHIPS);
            }
        }

        return CreateTournamentLoseWindow(currentPlace, tableGID);
    }

    public IWindow CreateJackpotArenaPrizeWindow(string tableGID, int templateId, long potTotal, List<long> prizesList)
    {
        var window = _jackpotArenaPrizeView.Instantiate() as JackpotArenaPrizeWindowView;

        var model = new JackpotArenaPrizeWindowModel();
        model.TableGID = tableGID;
        model.TemplateID = templateId;
        model.PotTotal = potTotal;
        model.PrizesList = prizesList;
        window.Model = model;
        // The animation starts here, before the window is returned to the caller to be shown.
        window.StartAnimation();

        return window;
    }

    public CheckFoldWindowView CreateCheckFoldWindowView(int step, PokerAnswerCategory category, string tableGID, ObservableField<bool> foldButtonState)
    {
        var model = new CheckFoldWindowModel();
        model.Step = step;
        model.PokerAnswerCategory = category;
        model.tableGID = tableGID;
        model.FoldButtonState = foldButtonState;

        var window = _checkFoldWindowView.Instantiate() as CheckFoldWindowView;
        window.Model = model;

        return window;
    }

    public IWindow CreateRebuyWindow(string tableGID, TournamentData tournamentData, BitArray32 tableActionButtons)
    {
        var model = new RebuyWindowModel();
        model.TableGID = tableGID;
        model.TournamentID = tournamentData.TournamentID;
        model.Rebuy = (long)tournamentData.RebuyFee;
        model.StackAddon = tournamentData.StackAddon;
        // StackRebuy is filled from the tournament's starting stack.
        model.StackRebuy = tournamentData.StackStart;
        model.TableActionButtons = tableActionButtons;
        // The current level's type is read by indexing BlindsStructure with CurrentBlindsLevel.
        model.BlindsType = tournamentData.BlindsStructure[tournamentData.CurrentBlindsLevel].Type;
        // Estimated next round time minus current server time, in the units the two share. For
        // example, 1200 and 1150 give 50, and an estimate already in the past gives a negative
        // value.
        model.BreakTimeLeft = tournamentData.EstimatedNextRoundTime - TimeUtils.GetCurrentServerTime();

        var window = _rebuyWindowView.Instantiate() as RebuyWindowView;
        window.Model = model;

        // Live gamechips feed model.OurMoney for as long as the window exists.
        ObservableField<long>.ChangedEventHandler ourMoneyCallback = new ObservableField<long>.ChangedEventHandler((value) => model.OurMoney.Value = value);

        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.AddListener(ourMoneyCallback, true);

        window.onDestroy += () => Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.RemoveListener(ourMoneyCallback);

        return window;
    }

    public void CreateHeroProfileWindow()
    {
        Debug.Log("CreateHeroProfileWindow");
    }

    private IWindow CreateTournamentLoseWindow(int place, string tableGID)
    {
        var window = _tournamentLoseWindowView.Instantiate() as TournamentLoseWindowView;

        var model = new TournamentLoseWindowModel();
        model.Placement = place;
        model.TableGID = tableGID;
        int tournamentID = Singleton<TableManager>.Instance.TournamentIDFromTableGID(tableGID);
        var tournamentData = Singleton<TournamentsManager>.Instance.GetTournamentData(tournamentID);
        // Tournament data is looked up through the table's tournament ID. If none is found,
        // IsJackpotArena is false and BuyIn is 0.
        model.IsJackpotArena = tournamentData != null ? tournamentData.IsJackpotArena() : false;
        model.BuyIn = tournamentData != null ? tournamentData.BuyIn : 0;
        
        window.Model = model;

        return window;
    }

    /// <summary>
    /// Builds the win model from the result's prize arrays. If templateId matches a jackpot arena
    /// config, arena grind points are appended as an extra prize.
    /// </summary>
    public IWindow CreateTournamentWinWindow(TournamentResults results, string tableGID, int templateId, ShopModel.ShopCategory offerCategory = ShopModel.ShopCategory.GAMECHIPS)
    {
        // Check jackpot arena
        JackpotArenaConfig jackpotArena = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(templateId);
		int tournamentID = Singleton<TableManager>.Instance.TournamentIDFromTableGID(tableGID);
		TournamentData tournamentData = Singleton<TournamentsManager>.Instance.GetTournamentData(tournamentID);
		

        // ToList makes new lists, so an extra prize can be appended without changing the result's
        // own arrays.
        List<TournamentPrizeType> prizes = results.PrizeTypes.ToList();
        List<long> values = results.PrizeValues.ToList();
        if (jackpotArena != null)
        {
            // The arena's position in JackpotArenaTypes selects the points entry; IndexOf gives -1
            // when the type is absent.
            int typeIndex = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.JackpotArenaTypes.IndexOf(jackpotArena.ArenaType);
            ArenaModifiers arenaGrindModifiers = Singleton<GrindManager>.Instance.ArenaGrindModifiers.Value;
            // Use preliminary values unless it's the main jackpot arena
            long[] pointsList = jackpotArena.Round == 0 ? arenaGrindModifiers.points_per_arena_preliminary : arenaGrindModifiers.points_per_jackpot_arena;
            // Points are added only when the list exists and the index is inside it. For example,
            // typeIndex 2 with a 3-entry list adds pointsList[2], but with a 2-entry list nothing
            // is added. Types and values stay paired by position.
            if (pointsList != null && typeIndex >= 0 && typeIndex < pointsList.Length)
            {
                prizes.Add(TournamentPrizeType.ETP_ARENA_GRIND_POINTS);
                values.Add(pointsList[typeIndex]);
            }
        }

        var model = new TournamentWinWindowModel();
        model.PrizeTypes = prizes.ToArray();
        model.PrizeValues = values.ToArray();
        model.TableGID = tableGID;
        model.TemplateId = templateId;
        // Round is -1 when no arena config was found.
        model.Round = (jackpotArena != null) ? jackpotArena.Round : -1;
        model.IsJackpotArena = jackpotArena != null;
        model.BuyIn = (tournamentData != null) ? tournamentData.BuyIn : 0;
        model.OfferCategory = offerCategory;
        model.Placement = results.CurrentPlace;
        var window = Instantiate<TournamentWinWindowView>(_tournamentWinWindowView);

        window.Model = model;
        return window;
    }
    /// <summary>
    /// Returns a new instance of the collection tutorial template with no text set here.
    /// </summary>
    public MessageWindowView CreateCollectoinTutorialWindow()
    {
        return _collectionTutorialView.Instantiate() as MessageWindowView;
    }
}
