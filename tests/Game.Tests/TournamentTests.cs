using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tournaments and jackpot arenas from the program's start (a guest in the lobby) against the server
/// stand-in: the list and details, sign-up and leaving, the arenas and their tables, the result windows.
/// </summary>
[Collection("Server")]
public class TournamentTests
{
    private const int FREEROLL = 501, SIT_AND_GO = 502, OMAHA_EVENT = 503;
    private const int BRONZE_PRELIMINARY = 9100, BRONZE_JACKPOT = 9101, SILVER_PRELIMINARY = 9110;

    public TournamentTests()
    {
        Lobby.NewDevice();
    }

    private static TournamentsManager Tournaments
    {
        get { return TournamentsManager.Instance; }
    }

    private static void LogIn()
    {
        Lobby.Start();
        Assert.True(Lobby.Run(() => UnityEngine.Object.FindObjectOfType<ChooseLoginMethodView>() != null), "no login view");
        EngineLoop.RunFrame();
        Lobby.Click(UnityEngine.Object.FindObjectOfType<ChooseLoginMethodView>(), "_guestButton");
        Assert.True(Lobby.Run(() => ConnectionManager.Instance.VirtualLobbyConnection != null && ConnectionManager.Instance.VirtualLobbyConnection.IsAccepted
            && Chips > 0 && Tournaments.GetTournamentData(OMAHA_EVENT) != null
            && DashboardModelsContainer.Instance.JackpotArenaModel.JackpotArenaTypes.Count == 3), "no tournaments or arenas");
    }

    private static void Command(UserCommandType command, int value)
    {
        ConnectionManager.Instance.VirtualLobbyConnection.SendUserCommandMessage(command, value);
    }

    private static long Chips
    {
        get { return PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value; }
    }

    [Fact]
    public void TheListIsFilteredAndSortedAndATournamentShowsItsDetails()
    {
        LogIn();

        // Arenas are tournaments too, but not in the lists; all: by buy-in, events: by start, sit-and-go alone.
        Assert.Equal(new[] { FREEROLL, SIT_AND_GO, OMAHA_EVENT }, Ids(TournamentsFilterType.NONE));
        Assert.Equal(new[] { FREEROLL, OMAHA_EVENT }, Ids(TournamentsFilterType.EVENTS));
        Assert.Equal(new[] { SIT_AND_GO }, Ids(TournamentsFilterType.SIT_AND_GO));
        ViewsManager.Instance.ShowTournamentListView(TournamentsFilterType.EVENTS, OMAHA_EVENT);
        Assert.Equal(OMAHA_EVENT, DashboardModelsContainer.Instance.TournamentListModel.TournamentIdToSelect);

        // The details: payouts, blinds, the structure.
        Tournaments.RequestTournamentDetails(OMAHA_EVENT);
        TournamentData data = Tournaments.GetTournamentData(OMAHA_EVENT);
        Assert.True(Lobby.Run(() => data.DetailsReceived), "no details");
        Assert.Equal(3, data.PrizesList.Length);
        Assert.Equal(10, data.BlindsStructure.Length);
        Assert.Equal(30, data.BlindsStructure[0].SmallBlind);
        Assert.Equal(3000, data.StackStart);
        Assert.Equal(GameType.POKER_OMAHA, data.GameType);
    }

    [Fact]
    public void RegisteringAndLeavingMoveTheBuyInAndThePlayersSigned()
    {
        LogIn();
        TournamentData data = Tournaments.GetTournamentData(OMAHA_EVENT);
        long chips = Chips;
        Assert.True(data.CanJoin);

        Command(UserCommandType.EUCMD_TOURNAMENT_JOIN, OMAHA_EVENT);
        // The signed list and the balance come to the player before the tournament's state to every lobby.
        Assert.True(Lobby.Run(() => data.Registered && Chips == chips - 1100 && data.PlayersSigned == 1), "not registered");
        Assert.True(data.CanLeave);
        Assert.False(data.CanJoin);

        Command(UserCommandType.EUCMD_TOURNAMENT_LEAVE, OMAHA_EVENT);
        Assert.True(Lobby.Run(() => !data.Registered && Chips == chips && data.PlayersSigned == 0), "still registered");

        // Joining by template signs up for the open tournament of that template.
        Command(UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE, data.TemplateID);
        Assert.True(Lobby.Run(() => data.Registered), "not registered by template");
    }

    [Fact]
    public void AnArenaShowsItsTutorialOnceAndItsPreliminaryStartsAtItsTable()
    {
        LogIn();
        PlayArenaUtilities.PlayArena("lobby");
        MessageWindowView tutorial = Lobby.WaitForWindow<MessageWindowView>();
        tutorial.GetComponentsInChildren<Button>().Last().onClick.Invoke();
        Assert.True(ClientSettingsService.Instance.OpenedJackpotArenaTutorial.Value);
        EngineLoop.RunFrame();
        PlayArenaUtilities.PlayArena("lobby");
        EngineLoop.RunFrame();
        Assert.Null(Lobby.Window<MessageWindowView>());

        // The choose-arena view, as its prefab holds it: one preliminary and one jackpot button per tier.
        ChooseArenaView view = new GameObject("ChooseArenaView").AddComponent<ChooseArenaView>();
        ChoosePreliminaryButtonView silver = view.GetComponentsInChildren<ChoosePreliminaryButtonView>().Single(b => b.Model.TemplateId == SILVER_PRELIMINARY);
        long chips = Chips;
        Lobby.Click(silver, "_button");
        Assert.True(Lobby.Run(() => Chips == chips - 1000), "the preliminary's buy-in was not taken");
        Assert.True(silver.Model.Registered);

        // The start moves the player to the arena's table.
        GameTableLogic table = Lobby.WaitForTable();
        Assert.True(table.IsTournamentTable);
        Assert.Equal(SILVER_PRELIMINARY, table.TournamentTemplateId);
        Assert.True(Lobby.Run(() => Tournaments.GetTournamentData(table.TournamentID)?.TournamentStatus == TournamentStatusType.ROUND), "not started");
    }

    [Fact]
    public void TheJackpotRoundTakesTheFreeEntryOnceThenAsksForGold()
    {
        LogIn();
        PlayArenaButtonModel arena = DashboardModelsContainer.Instance.PlayModel.GetArenaButtonModel("bronze");
        Assert.True(Lobby.Run(() => arena.FreeEntryAvailable, 3f), "a new player's bronze free entry is not due");
        PlayArenaUtilities.PlayArena("lobby");
        ChooseArenaView view = new GameObject("ChooseArenaView").AddComponent<ChooseArenaView>();
        ChooseArenaButtonView bronze = view.GetComponentsInChildren<ChooseArenaButtonView>().Single(b => b.Model.TemplateId == BRONZE_JACKPOT);
        Assert.Equal("IDS_MOBILE_FREE", Lobby.Find<LocalizableText>(bronze, "_buyinValue").IDS);

        Lobby.Click(bronze, "_button");
        Assert.True(Lobby.Run(() => Tournaments.GetFirstRegisteredTournamentData(BRONZE_JACKPOT) != null), "the free entry did not register");
        Assert.True(Lobby.Run(() => !arena.FreeEntryAvailable), "the free entry was not used up");
        Assert.Equal(0, PlayerManager.Instance.OurPlayerInfoMoney.Gold.Value);

        // Without the free entry or a ticket the gold buy-in is due: short of gold, the shop opens instead.
        bronze.UpdateLayout();
        Lobby.Click(bronze, "_button");
        Assert.Equal(ShopModel.ShopCategory.VIP, DashboardModelsContainer.Instance.ShopModel.ActiveShopType.Value);

        // At the jackpot round's table the prize window draws the pot from the arena's prizes; it closes by itself after 7 s.
        GameTableLogic table = Lobby.WaitForTable();
        JackpotArenaPrizeWindowView prize = Lobby.WaitForWindow<JackpotArenaPrizeWindowView>();
        Assert.Contains(prize.Model.PotTotal, new long[] { 1000, 5000, 25000 });
        Assert.True(Lobby.Run(() => Lobby.Window<JackpotArenaPrizeWindowView>() == null, 10f), "the prize window stayed open");

        // A later prize window (the next jackpot round's) opens as the first did; its play-now button closes it.
        WindowsManager.Instance.ShowWindow(WindowViewFactory.Instance.CreateJackpotArenaPrizeWindow(table.TableGID, BRONZE_JACKPOT,
            prize.Model.PotTotal, prize.Model.PrizesList), table.TableGID);
        prize = Lobby.WaitForWindow<JackpotArenaPrizeWindowView>();
        Lobby.Click(prize, "_playNowButton");
        EngineLoop.RunFrame();
        Assert.Null(Lobby.Window<JackpotArenaPrizeWindowView>());
    }

    [Fact]
    public void AtTheArenaTableTheInfoShowsTheTournamentAndTheRebuyWindowBuysChips()
    {
        LogIn();
        // Joined by template, as the out-of-chips window's lower arena does; a new player's bronze entry is free.
        Command(UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE, BRONZE_PRELIMINARY);
        GameTableLogic table = Lobby.WaitForTable();
        Assert.True(table.IsJackpotArena);

        // The table-info and statistics views, as the tables screen holds them.
        TablesView tables = UnityEngine.Object.FindObjectOfType<TablesView>() ?? new GameObject("TablesView").AddComponent<TablesView>();
        GameObject infoObject = new GameObject("TableInfoView");
        infoObject.transform.SetParent(tables.transform);
        TableInfoView info = infoObject.AddComponent<TableInfoView>();
        TournamentStatisticsView statistics = new GameObject("TournamentStatisticsView").AddComponent<TournamentStatisticsView>();
        LocalizableText blinds = Lobby.Find<LocalizableText>(statistics, "_blindsLevel");
        blinds.SetParameters(new List<string> { "", "", "" });
        Assert.True(Lobby.Run(() => Lobby.Find<Transform>(info, "_tournamentPanel").gameObject.activeSelf && blinds.IDS == "IDS_BLINDS_LEVEL"), "no tournament info");
        Assert.Equal("IDS_BRONZE_PRELIMS_INFO", Lobby.Find<LocalizableText>(info, "_tournamentInfo").IDS);
        Assert.False(Lobby.Find<Transform>(info, "_cashPanel").gameObject.activeSelf);
        Assert.Equal(new[] { "30", "60" }, new[] { blinds.GetParameter(0), blinds.GetParameter(1) });
        Assert.Equal("3", Lobby.Find<Text>(statistics, "_placesPaid").text);

        // Short of the starting stack after folding: rebuy, add-on or both (the double rebuy is for the bankrupt).
        long chips = Chips;
        RebuyWindowView rebuy = null;
        Assert.True(Lobby.Run(() => Act(table, false) && (rebuy = Lobby.Window<RebuyWindowView>()) != null, 40f), "no rebuy offered");
        EngineLoop.RunFrame();
        Assert.True(Lobby.Find<Transform>(rebuy, "_addonButton").gameObject.activeSelf);
        Assert.True(Lobby.Find<Transform>(rebuy, "_rebuyAddonButton").gameObject.activeSelf);
        // Rebuy and add-on together cost twice the rebuy.
        Assert.Equal("(200)", Lobby.Find<Transform>(rebuy, "_rebuyAddonButton").GetComponentInChildren<LocalizableText>().GetParameter(0));
        Assert.False(Lobby.Find<Transform>(rebuy, "_doubleRebuyButton").gameObject.activeSelf);
        Lobby.Click(rebuy, "_rebuyButton");
        Assert.True(Lobby.Run(() => Chips == chips - 100), "the rebuy was not paid");
    }

    [Fact]
    public void TheResultWindowsButtonLeavesTheFinishedArenaForTheArenaView()
    {
        LogIn();
        // The arenas once opened (their tutorial seen), the choose-arena view as its prefab holds it: the arena's
        // button shows the sign-up; then the tournaments view.
        ClientSettingsService.Instance.OpenedJackpotArenaTutorial.Value = true;
        PlayArenaUtilities.PlayArena("lobby");
        ChoosePreliminaryButtonView bronze = new GameObject("ChooseArenaView").AddComponent<ChooseArenaView>()
            .GetComponentsInChildren<ChoosePreliminaryButtonView>().Single(b => b.Model.TemplateId == BRONZE_PRELIMINARY);
        ViewsManager.Instance.ShowTournamentsView();
        Command(UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE, BRONZE_PRELIMINARY);
        GameTableLogic table = Lobby.WaitForTable();
        Assert.True(bronze.Model.Registered);
        TournamentData tournament = Tournaments.GetTournamentData(table.TournamentID);
        // The tournament's room: the hero's state names the table.
        Assert.True(Lobby.Run(() => Tournaments.GetHeroTournamentState(table.TournamentID)?.TableNumber == table.TableID), "the hero's state does not name the table");

        // All in every hand: out of chips, the bankruptcy window is declined (back) after the table's pause
        // between hands (1 s): the player is out at once all the same. Else the others bust.
        bool bankrupt = false;
        Component result = PlayAllIn(table, rebuy =>
        {
            bankrupt = true;
            System.Threading.Thread.Sleep(1500);
            rebuy.OnBackAction();
        });
        Assert.True(Lobby.Run(() => Tournaments.GetHeroTournamentState(table.TournamentID).Status == TournamentPlayerStatus.FINISHED), "the hero's state is not finished");
        EngineLoop.RunFrame();
        Assert.Equal(bankrupt, result is TournamentLoseWindowView);
        Assert.True(Lobby.Run(() => tournament.TournamentStatus == TournamentStatusType.CLOSE), "the tournament did not close");

        Lobby.Click(result, result is TournamentLoseWindowView ? "_okButton" : "_playAgainButton");
        Assert.Empty(ConnectionManager.Instance.TableConnections);
        ViewsManager views = ViewsManager.Instance;
        Assert.True(Lobby.Run(() => views.CurrentViewType == ViewsManager.ViewType.DASHBOARD
            && views.GetDashboardScrollSnap().GetCurrentView() == views.Configurator.ChooseArenaSubView), "not back at the arenas");
        // The arena is over: its button takes a new sign-up.
        Assert.True(Lobby.Run(() => !bronze.Model.Registered && Lobby.Find<Button>(bronze, "_button").interactable), "the arena's button stays registered");
    }

    [Fact]
    public void ABankruptcyWindowLeftToRunOutEndsThePlayersTournament()
    {
        LogIn();
        // All in every hand until out of chips (a won arena is left and played again); the window counts down.
        bool bankrupt = false;
        Component result;
        do
        {
            Command(UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE, BRONZE_PRELIMINARY);
            result = PlayAllIn(Lobby.WaitForTable(), rebuy => bankrupt = true);
            EngineLoop.RunFrame();
            Lobby.Click(result, result is TournamentLoseWindowView ? "_okButton" : "_playAgainButton");
            Assert.True(Lobby.Run(() => TableManager.Instance.GameTablesModel.Tables.Count == 0), "the finished arena's table stayed open");
        }
        while (!bankrupt);
        Assert.IsType<TournamentLoseWindowView>(result);
    }

    [Fact]
    public void LeavingATournamentTableWhileStillInEndsThePlayersTournament()
    {
        LogIn();
        GameActionPanelView panel = Lobby.AddTablesScreen().GetComponentInChildren<GameActionPanelView>();
        Command(UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE, BRONZE_PRELIMINARY);
        GameTableLogic table = Lobby.WaitForTable();
        TournamentData tournament = Tournaments.GetTournamentData(table.TournamentID);

        // Still playing, as the tournament's room says: the action panel's leave asks first; yes leaves.
        Assert.True(Lobby.Run(() => Tournaments.GetHeroTournamentState(table.TournamentID)?.Status == TournamentPlayerStatus.PLAYING
            && panel.Model != null && panel.Model.ActiveLeaveTableButton.Value), "no leave button");
        Lobby.Click(panel, "_leaveTableButton");
        MessageWindowView confirm = Lobby.WaitForWindow<MessageWindowView>(table.TableGID);
        Lobby.Field<Transform>(confirm, "_buttonsGroup").GetComponentsInChildren<Button>()[0].onClick.Invoke();
        Assert.True(Lobby.Run(() => TableManager.Instance.GameTablesModel.Tables.Count == 0), "the table stayed open");

        // The player is out: the tournament, with no one else left in, ends and leaves the signed list.
        Assert.True(Lobby.Run(() => tournament.TournamentStatus == TournamentStatusType.CLOSE && !tournament.Registered), "the tournament goes on without the player");
    }

    /// <summary>
    /// All in every hand until the lose or win window; bankrupt is called once when the bankruptcy window
    /// (the double rebuy offered, the window counting down) opens.
    /// </summary>
    private static Component PlayAllIn(GameTableLogic table, Action<RebuyWindowView> bankrupt)
    {
        Component result = null;
        RebuyWindowView offered = null;
        // The win window prefab's offer (gold, after a preliminary): its tile's icons.
        ContextualOffer offer = Lobby.Field<ContextualOffer>(Lobby.Field<TournamentWinWindowView>(WindowViewFactory.Instance, "_tournamentWinWindowView"), "_contextOfferWindowPanel");
        Lobby.SetField(Lobby.Field<ShopTile>(offer, "_goldTilePrefab"), "_indexSprites", new Sprite[1]);
        Assert.True(Lobby.Run(() =>
        {
            Act(table, true);
            // Busted opponents are out: the seats never hold more than the three starting stacks.
            Assert.True(Lobby.Slots(table).Sum(s => s.Money + s.BetsHand) <= 3 * 1500, "chips from nowhere");
            RebuyWindowView rebuy = Lobby.Window<RebuyWindowView>();
            if (rebuy != null && rebuy != offered && rebuy.Model != null && rebuy.Model.TableActionButtons[9])
            {
                offered = rebuy;
                Assert.True(Lobby.Find<Transform>(rebuy, "_doubleRebuyButton").gameObject.activeSelf);
                Assert.Equal("IDS_REBUY_PANEL_REQUIRED_INFO", Lobby.Find<LocalizableText>(rebuy, "_info").IDS);
                bankrupt(rebuy);
            }
            result = (Component)Lobby.Window<TournamentLoseWindowView>() ?? Lobby.Window<TournamentWinWindowView>();
            return result != null;
        }, 60f), "no result");
        return result;
    }

    /// <summary>The hero's answer when asked: all in (or call, check), else fold (or check). Always true.</summary>
    private static bool Act(GameTableLogic table, bool allIn)
    {
        if (table.HeroToAct.Value)
        {
            bool answered = allIn
                ? table.Answer(PokerQueryType.RAISE, table.RaiseMax) || table.Answer(PokerQueryType.CALL, table.CallAmount)
                : table.Answer(PokerQueryType.FOLD, 0);
            if (!answered)
            {
                table.Answer(PokerQueryType.CHECK, 0);
            }
        }
        return true;
    }

    private static int[] Ids(TournamentsFilterType filter)
    {
        return TournamentsViewUtilities.GetTournaments(filter).Select(x => x.TournamentID).ToArray();
    }
}
