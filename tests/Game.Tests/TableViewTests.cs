/*
 * Runs the full connection path for each table. OpenTable starts a ScriptedTableServer on its own
 * port, hands a reconnection ticket to ConnectionManager.ConnectToTable, and runs the engine loop
 * until the table view exists and the hero is seated. Tests then send messages with server.Send
 * and read what the client sends back with Take, decoded by ReceiveQuery and ReceiveButton. The
 * constructor builds the tables screen with the action panel and the meter under it. Dispose
 * closes every server and connection and resets the loop, so the next test starts with no tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// src's table views (the tables screen, the seats, the action panel, the mini tables, the hand
/// strength meter) on tables opened through ConnectionManager against a scripted table server: what
/// the server says shows in the views, and the player's clicks reach the server.
/// </summary>
public class TableViewTests : IDisposable
{
    private const int HERO = 7;
    private const int BOT = 9;
    /// <summary>
    /// Seconds of loop time RunUntil allows before it fails the test.
    /// </summary>
    private const float TIMEOUT = 10f;

    /// <summary>
    /// Every server that OpenTable starts is kept here so Dispose can shut them all.
    /// </summary>
    private readonly List<ScriptedTableServer> _servers = new List<ScriptedTableServer>();
    private readonly TablesView _tablesView;
    private readonly GameActionPanelView _actionPanel;
    private readonly HandStrengthMeterMobileView _handStrengthMeter;

    public TableViewTests()
    {
        ServerFixture.NewDevice();
        Singleton<PlayerManager>.Instance.OurPlayerID.Value = HERO;
        // The lobby is not part of these tests: its messages (the seats' grind info) are dropped.
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection = new VirtualLobbyConnection(new ConnectionConfig(), "127.0.0.1", new List<ushort>());

        // The tables screen as the scene holds it: the strip of tables and, under it, the action
        // panel and the hand strength meter (with the chip icons the panel's prefab holds).
        _tablesView = new GameObject("TablesView").AddComponent<TablesView>();
        // Two chip-icon mappings, for the values 100 and 1000000, both without a sprite. They are
        // set before the panel wakes.
        _actionPanel = AddUnder<GameActionPanelView>(_tablesView.transform, panel =>
            Lobby.SetField(panel, "_gamechipsMappings", new List<GameActionPanelView.GamechipsMapping>
            {
                new GameActionPanelView.GamechipsMapping { Value = 100, Icon = null },
                new GameActionPanelView.GamechipsMapping { Value = 1000000, Icon = null }
            }));
        _handStrengthMeter = AddUnder<HandStrengthMeterMobileView>(_tablesView.transform, null);
    }

    public void Dispose()
    {
        foreach (ScriptedTableServer server in _servers)
        {
            server.Dispose();
        }

        // Closing all connections after the servers, then resetting the loop, keeps tables and
        // models from this test out of the next one.
        Singleton<ConnectionManager>.Instance.CloseAllConnections();
        EngineLoop.Reset();
    }

    [Fact]
    public void CheckCallRaiseAndFoldFromTheActionPanelReachTheTable()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        StartHand(server);

        // Facing the big blind: call.
        server.Send(Query((1u << (int)PokerQueryType.CALL) | (1u << (int)PokerQueryType.RAISE) | (1u << (int)PokerQueryType.FOLD), 10, 40, 1000));
        // Model can still be null before the client binds the panel; checking it first keeps the
        // condition from throwing.
        RunUntil(() => _actionPanel.Model != null && _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP);
        Assert.Equal("T5", _actionPanel.Model.TableGID);
        Assert.True(Lobby.Field<Button>(_actionPanel, "_checkButton").interactable);
        // The check button answers with CALL because the query does not allow CHECK. The amount
        // sent is the call cost, 10.
        Click(_actionPanel, "_checkButton");
        PokerQuery call = ReceiveQuery(server);
        Assert.Equal(PokerQueryType.CALL, call.QueryType);
        Assert.Equal(10L, call.MoneyCount);
        // Waiting for the panel to leave PREFLOP means the next wait for PREFLOP sees the new
        // question, not this one.
        RunUntil(() => _actionPanel.Model.ActionPanelState.Value != GameActionPanelState.PREFLOP);

        // Free to check: raise instead, to three big blinds with the preset, then confirm.
        server.Send(Status(0, 20, 20), Query((1u << (int)PokerQueryType.CHECK) | (1u << (int)PokerQueryType.RAISE) | (1u << (int)PokerQueryType.FOLD), 0, 40, 1000));
        RunUntil(() => _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP);
        // The first click on raise opens the slider group and sends nothing; the second click
        // sends the raise.
        Click(_actionPanel, "_raiseButton");
        Assert.True(Lobby.Field<GameObject>(_actionPanel, "_raiseSliderGroup").activeSelf);
        // The three-big-blind preset gives 3 × 20 = 60, the amount the next raise click sends.
        Click(_actionPanel, "_3BBButton");
        Click(_actionPanel, "_raiseButton");
        PokerQuery raise = ReceiveQuery(server);
        Assert.Equal(PokerQueryType.RAISE, raise.QueryType);
        Assert.Equal(60L, raise.MoneyCount);

        // Re-raised: the slider at its maximum (all-in) would be the next raise; fold instead.
        server.Send(Status(0, 60, 200), Query((1u << (int)PokerQueryType.CALL) | (1u << (int)PokerQueryType.RAISE) | (1u << (int)PokerQueryType.FOLD), 140, 340, 940));
        // CallCost is 140, the bot's 200 minus the hero's 60. Waiting for it as well makes sure
        // the new query is bound, not the earlier one.
        RunUntil(() => _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP && _actionPanel.Model.CallCost == 140);
        // RaiseMax is the query's 940, which is the hero's 1000 minus the 60 already bet.
        Assert.Equal(940L, _actionPanel.Model.RaiseMax);
        Click(_actionPanel, "_foldButton");
        PokerQuery fold = ReceiveQuery(server);
        Assert.Equal(PokerQueryType.FOLD, fold.QueryType);
    }

    [Fact]
    public void TheRaiseSliderDraggedToItsLowestStaysAtTheMinimumRaise()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        StartHand(server);
        server.Send(Query((1u << (int)PokerQueryType.CALL) | (1u << (int)PokerQueryType.RAISE) | (1u << (int)PokerQueryType.FOLD), 10, 50, 1000));
        RunUntil(() => _actionPanel.Model != null && _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP);

        // The minimum raise (50) is no multiple of the big blind (20); the slider is dragged up and back to its lowest.
        Click(_actionPanel, "_raiseButton");
        Slider slider = Lobby.Field<Slider>(_actionPanel, "_raiseSlider");
        // Starts a drag through the slider's EventTrigger before the value moves, the way a finger
        // on the slider would.
        slider.GetComponent<EventTrigger>().OnBeginDrag(new PointerEventData(null));
        slider.value = 200;
        // Back at minValue, both the tooltip and the amount sent must be the minimum raise of 50,
        // not a big-blind step such as 40 or 60.
        slider.value = slider.minValue;
        Assert.Equal("50", Lobby.Field<Text>(_actionPanel, "_raiseSliderTooltip").text);
        Click(_actionPanel, "_raiseButton");
        Assert.Equal(50L, ReceiveQuery(server).MoneyCount);
    }

    [Fact]
    public void FoldingWhenCheckingIsFreeAsksFirst()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        StartHand(server);
        server.Send(Status(0, 20, 20), Query((1u << (int)PokerQueryType.CHECK) | (1u << (int)PokerQueryType.RAISE) | (1u << (int)PokerQueryType.FOLD), 0, 40, 1000));
        RunUntil(() => _actionPanel.Model != null && _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP);

        Click(_actionPanel, "_foldButton");
        // Looks for the confirmation window among the WindowsManager's children, inactive ones
        // included, and takes the one that has a model.
        Transform windows = Lobby.Field<Transform>(Singleton<WindowsManager>.Instance, "_viewContainer");
        CheckFoldWindowView window = Array.Find(windows.GetComponentsInChildren<CheckFoldWindowView>(true), view => view.Model != null);
        Assert.NotNull(window);
        // Nothing reaches the server until the fold is confirmed.
        Assert.Empty(server.Take(MessageType.IGM_POKER_QUERY));

        Click(window, "_foldButton");
        Assert.Equal(PokerQueryType.FOLD, ReceiveQuery(server).QueryType);
    }

    [Fact]
    public void AnAutoActionAnswersTheNextQuestion()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        StartHand(server);
        // The bot in slot 3 acts, so the hero's panel switches to the AUTO state with its
        // auto-action toggles.
        server.Send(Status(3, 10, 20));
        RunUntil(() => _actionPanel.Model != null && _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.AUTO);

        DefaultToggle autoCheckFold = Lobby.Field<DefaultToggle>(_actionPanel, "_autoCallAnyToggle");
        // Calls the toggle's change handler directly, as a tap would.
        autoCheckFold.onChange(true);
        Assert.True(_actionPanel.Model.AutoCallAnyEnabled.Value);

        // The auto action answers this question without a click: CALL with 10. The toggle then
        // turns itself off.
        server.Send(Query((1u << (int)PokerQueryType.CALL) | (1u << (int)PokerQueryType.FOLD), 10, 0, 0));
        PokerQuery call = ReceiveQuery(server);
        Assert.Equal(PokerQueryType.CALL, call.QueryType);
        Assert.False(_actionPanel.Model.AutoCallAnyEnabled.Value);
    }

    [Fact]
    public void TheTableButtonsReachTheTable()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        // With no hand running, the panel waits in the FOLD state with the stand-up and rest
        // buttons shown.
        RunUntil(() => _actionPanel.Model != null && _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.FOLD);
        Assert.True(_actionPanel.Model.ActiveStandUpButton.Value);
        Assert.True(_actionPanel.Model.ActiveRestButton.Value);

        Click(_actionPanel, "_restButton");
        Assert.Equal(TablePlayerActionType.SIT_OUT, ReceiveButton(server).Action);

        // The seat list is sent again with the hero sitting out, which brings up the back button.
        server.Send(TableServer(HERO, SeatStatusType.PlayerSitOut));
        RunUntil(() => _actionPanel.Model.ActiveBackButton.Value);
        Click(_actionPanel, "_backButton");
        Assert.Equal(TablePlayerActionType.IM_BACK, ReceiveButton(server).Action);

        Click(_actionPanel, "_rebuyButton");
        Assert.Equal(TablePlayerActionType.ADD_MONEY, ReceiveButton(server).Action);

        Click(_actionPanel, "_standUpButton");
        Assert.Equal(TablePlayerActionType.STAND_UP, ReceiveButton(server).Action);

        // Standing, the hero sees the free seats with their sit buttons; one takes the seat again.
        server.Send(TableServer(0, SeatStatusType.Empty));
        RunUntil(() => !Singleton<TableManager>.Instance.GetGameTableLogic("T5").IsHeroOnTable());
        GameTablePlayerSlotView freeSeat = Singleton<TableManager>.Instance.GetGameTableView("T5").GetSlotView(0);
        Assert.IsNotType<GameTableHeroSlotView>(freeSeat);
        Assert.Equal(SlotState.SIT_DOWN, freeSeat.CurrentState);
        Assert.True(_actionPanel.Model.ActiveLeaveTableButton.Value);
        Click(freeSeat, "_sitButton");
        // The seat's view was bound again when the hero stood up; the click still asks once.
        RunUntil(() => server.HasReceived(MessageType.IGM_BUTTON_CLICKED));
        // Half a second more, so that a duplicate sit-down message would have arrived before the
        // count is checked.
        EngineLoop.Run(null, 0.5f);
        Assert.Single(server.Received, message => message.Type == MessageType.IGM_BUTTON_CLICKED);
        (TablePlayerActionType action, int seat) = ReceiveButton(server);
        Assert.Equal(TablePlayerActionType.SIT_DOWN, action);
        Assert.Equal(0, seat);

        // Leaving a table the hero does not sit at closes it.
        Click(_actionPanel, "_leaveTableButton");
        RunUntil(() => Singleton<TableManager>.Instance.GetGameTableLogic("T5") == null);
        Assert.Null(_actionPanel.Model);
    }

    [Fact]
    public void TheHerosCardsAndTheBoardShowInTheirSlots()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        StartHand(server);
        server.Send(ScriptedTableServer.Message(MessageType.IGM_BOARD_DATA, w =>
        {
            w.Write(3);
            w.Write(new byte[] { 1, 5, 9 });
        }));

        GameTableView table = Singleton<TableManager>.Instance.GetGameTableView("T5");
        CardSetRenderer board = Lobby.Field<CardSetRenderer>(table, "_boardCardsRenderer");
        // The board renderer is filled in a later frame, so the test waits for three cards.
        RunUntil(() => board.CardSet != null && board.CardSet.Count == 3);
        Assert.Equal("2c 3c 4c", board.CardSet.GetShortName());

        // The hero sits at the bottom (view position 0) in the hero slot, holding the dealt cards.
        GameTablePlayerSlotView heroSlot = table.GetSlotView(0);
        Assert.IsType<GameTableHeroSlotView>(heroSlot);
        Assert.Equal(HERO, heroSlot.Model.PlayerID);
        CardSetRenderer heroCards = Lobby.Field<CardSetRenderer>(heroSlot, "_cardsTexasRenderer");
        Assert.Equal("As Ah", heroCards.CardSet.GetShortName());
        Assert.True(heroCards.gameObject.activeSelf);
        CardRenderer firstCard = heroCards.GetComponentsInChildren<CardRenderer>()[0];
        // The sprite is named after the card and the size, and it is the same object DeckManager
        // returns for As at FULL size.
        Assert.Equal("As_FULL", firstCard.CardImage.sprite.name);
        Assert.Same(firstCard.CardImage.sprite, Singleton<DeckManager>.Instance.GetCardSprite(new Card("As"), CardSizeType.FULL));

        // The bot (seat 3) is shown three seats round, with its cards face down.
        GameTablePlayerSlotView botSlot = table.GetSlotView(3);
        Assert.Equal(BOT, botSlot.Model.PlayerID);
        Assert.Equal(SlotState.POST_BB, botSlot.CurrentState);
        Assert.Equal(2, botSlot.Model.ShowCards.Value.Count);
        // The bot's cards were dealt as 0 bytes and show as two cards of rank X.
        Assert.Equal(Card.RankType.X, botSlot.Model.ShowCards.Value[0].Rank);
    }

    [Fact]
    public void ASeatShownAgainMidMoveTimesWhatIsLeftOfTheMove()
    {
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerActive);
        StartHand(server);
        server.Send(Status(3, 10, 20));
        GameTableView table = Singleton<TableManager>.Instance.GetGameTableView("T5");
        RunUntil(() => table.GetSlotView(3).CurrentState == SlotState.TIMER);
        // Two seconds of the bot's move pass before the seats change.
        EngineLoop.Run(null, 2f);

        // Two seconds into the bot's move the hero moves to seat 1: the bot's seat is shown one place round.
        server.Send(ScriptedTableServer.Message(MessageType.IGM_TABLE_SERVER, w =>
        {
            w.Write(2);
            // The hero moves to slot 1 with 990 left. The bot keeps slot 3 with its 20 bet and
            // stays in the hand.
            Seat(w, 1, HERO, SeatStatusType.PlayerActive, 990, 0, GameActionType.NONE, false);
            Seat(w, 3, BOT, SeatStatusType.PlayerActive, 1480, 20, GameActionType.POST_BB, true);
            w.Write(0);
            w.Write(0u);
        }));
        // Seat 3 is shown at view position 3 − 1 = 2 once the hero at position 0 sits in seat 1.
        GameTablePlayerSlotView botSlot = table.GetSlotView(2);
        RunUntil(() => botSlot.Model != null && botSlot.Model.PlayerID == BOT && botSlot.CurrentState == SlotState.TIMER);
        // The timer carries on from where the move had got to. A fill at or below 0.95 means it
        // did not restart full.
        Assert.InRange(Lobby.Field<Image>(botSlot, "_timer").fillAmount, 0f, 0.95f);
    }

    [Fact]
    public void SwitchingTheCurrentTableBetweenTwoOpenTables()
    {
        OpenTable(5, HERO, SeatStatusType.PlayerActive);
        OpenTable(6, HERO, SeatStatusType.PlayerActive);
        TableManager manager = Singleton<TableManager>.Instance;
        // The first table opened stays current; opening the second one does not take over.
        Assert.Equal("T5", manager.CurrentTableGID);
        Assert.Equal("T5", _actionPanel.Model.TableGID);

        // The mini tables of the multitabling preview: a click on the second makes it current.
        MultitablingPreviewView preview = new GameObject("Preview").AddComponent<MultitablingPreviewView>();
        MiniTableList miniTables = Lobby.Field<MiniTableList>(preview, "_miniTableList");
        Assert.Equal(2, miniTables.GetItemsCount());
        // The mini table is found by its model's GID rather than by its position in the list.
        MiniGameTableView second = Array.Find(miniTables.GetComponentsInChildren<MiniGameTableView>(), view => view.Model != null && view.Model.TableGID == "T6");
        Click(second, "_tableButton");

        Assert.Equal("T6", manager.CurrentTableGID);
        Assert.Equal("T6", _actionPanel.Model.TableGID);
        Assert.Equal("T6", Lobby.Field<TablesViewList>(_tablesView, "_tablesViewList").CurrentTableGID);
        Assert.True(second.Selected);
        // The meter view follows the model of the current table.
        Assert.Same(manager.GetGameTableLogic("T6").HandStrengthMeterModel, _handStrengthMeter.Model);
    }

    [Fact]
    public void TheHandStrengthMeterTurnedOn()
    {
        // Set before the table opens, so the hero's sit-down already finds the meter switched on.
        Singleton<ClientSettingsService>.Instance.HSMActive.Value = true;
        ScriptedTableServer server = OpenTable(5, HERO, SeatStatusType.PlayerSittingDown);

        // The hero sitting down with the meter on in the settings asks the table for it.
        (TablePlayerActionType action, int flags) = ReceiveButton(server);
        Assert.Equal(TablePlayerActionType.HAND_STRENGTH_METER, action);
        Assert.Equal(1, flags);

        server.Send(
            ScriptedTableServer.Message(MessageType.IGM_HAND_STRENGTH_METER_STATUS, w => w.Write((int)HandStrengthMeterStateType.ACTIVE)),
            ScriptedTableServer.Message(MessageType.IGM_HAND_STRENGTH_METER_UPDATE, w =>
            {
                w.Write(63);
                w.WriteUTFString("Pair");
            }));
        GameObject panel = Lobby.Field<GameObject>(_handStrengthMeter, "_hsmPanel");
        RunUntil(() => panel.activeSelf && _handStrengthMeter.Model.Percentage.Value == 63);
        // A percentage of 63 gives a fill of 0.63, compared to three decimal places.
        Assert.Equal(0.63f, Lobby.Field<Image>(_handStrengthMeter, "_meter").fillAmount, 3);
    }

    #region Table script

    private ScriptedTableServer OpenTable(int tableId, int heroId, SeatStatusType heroStatus)
    {
        string gid = TableManager.CreateTableGID(tableId, 0);
        var server = new ScriptedTableServer();
        _servers.Add(server);
        // Returns the table message followed by the seat list, the same order TableLogicTests
        // feeds them.
        server.OnAccess = () => new[]
        {
            ScriptedTableServer.Table(gid, tableId, 0),
            TableServer(heroId, heroStatus)
        };

        var ticket = new TicketReconnection { GID = gid, Host = "127.0.0.1", Ports = new List<ushort> { server.Port } };
        ticket.PlayerInfo.TableID = tableId;
        Singleton<ConnectionManager>.Instance.ConnectToTable(ticket, false);
        // Waits for both the view and the hero's seat, so every test starts at a table where the
        // hero sits.
        RunUntil(() => Singleton<TableManager>.Instance.GetGameTableView(gid) != null &&
                       Singleton<TableManager>.Instance.GetGameTableLogic(gid).IsHeroOnTable());
        return server;
    }

    /// <summary>
    /// The hero is in slot 0 with 1000 and the bot in slot 3 with 1500, neither in a hand. Passing
    /// heroId 0 with Empty clears slot 0.
    /// </summary>
    private static byte[] TableServer(int heroId, SeatStatusType heroStatus)
    {
        return ScriptedTableServer.Message(MessageType.IGM_TABLE_SERVER, w =>
        {
            w.Write(2);
            Seat(w, 0, heroId, heroStatus, 1000, 0, GameActionType.NONE, false);
            Seat(w, 3, BOT, SeatStatusType.PlayerActive, 1500, 0, GameActionType.NONE, false);
            w.Write(0);
            w.Write(0u);
        });
    }

    /// <summary>
    /// The same record layout as the seat writer in TableLogicTests, with the bet, the action and
    /// the in-hand flag passed in.
    /// </summary>
    private static void Seat(BinaryWriter w, int slot, int playerId, SeatStatusType status, long money, long bet, GameActionType action, bool inHand)
    {
        w.Write(slot);
        w.Write(playerId);
        w.WriteUTFString("p" + playerId);
        w.WriteUTFString(string.Empty);
        w.Write((int)status);
        w.Write(money);
        w.Write(bet);
        w.Write((int)action);
        w.Write(inHand);
    }

    /// <summary>
    /// A hand between the hero (seat 0, dealer and small blind) and the bot (seat 3, big blind); the
    /// hero holds the aces of spades and hearts.
    /// </summary>
    private void StartHand(ScriptedTableServer server)
    {
        server.Send(
            ScriptedTableServer.Message(MessageType.IGM_GAME, w =>
            {
                w.Write((int)GameType.POKER_TEXAS);
                w.Write(0);
                w.Write((1u << 0) | (1u << 3));
                w.Write(10L);
                w.Write(20L);
            }),
            ScriptedTableServer.Message(MessageType.IGM_POKER_HAND_HISTORY, w =>
            {
                w.WriteUTFString("H1");
                w.Write(10L);
                w.Write(20L);
                w.Write(false);
            }),
            ScriptedTableServer.Message(MessageType.IGM_POKER_CARDS_MOVE, w =>
            {
                w.Write(0);
                w.Write((int)CardsActionType.DEAL);
                w.Write(2);
                w.Write((byte)52);
                w.Write((byte)51);
            }),
            ScriptedTableServer.Message(MessageType.IGM_POKER_CARDS_MOVE, w =>
            {
                // The bot's two cards are sent as 0 bytes, which is what the views show face down.
                w.Write(3);
                w.Write((int)CardsActionType.DEAL);
                w.Write(2);
                w.Write((byte)0);
                w.Write((byte)0);
            }),
            Status(0, 10, 20));
        // Also stops if table T5 is gone, so a closed table fails at a later assertion instead of
        // timing out here.
        RunUntil(() => Singleton<TableManager>.Instance.GetGameTableLogic("T5") == null ||
                       Singleton<TableManager>.Instance.GetGameTableLogic("T5").ActiveSlotID.Value == 0);
    }

    /// <summary>
    /// Seat toAct acts next; the hero and the bot have bet heroBet and botBet this hand.
    /// </summary>
    private static byte[] Status(int toAct, long heroBet, long botBet)
    {
        return ScriptedTableServer.Message(MessageType.IGM_GAME_STATUS, w =>
        {
            w.Write(toAct);
            w.Write(15);
            w.Write(0);
            w.Write(0);
            w.Write(2);
            w.Write(0);
            // The money left is the stack minus the bet: 1000 − heroBet and 1500 − botBet. A bet
            // above the blind is marked RAISE, otherwise as the blind post. For example, Status(0,
            // 60, 200) shows both players raising.
            w.Write(1000L - heroBet);
            w.Write(heroBet);
            w.Write((int)(heroBet > 10 ? GameActionType.RAISE : GameActionType.POST_SB));
            w.Write(3);
            w.Write(1500L - botBet);
            w.Write(botBet);
            w.Write((int)(botBet > 20 ? GameActionType.RAISE : GameActionType.POST_BB));
        });
    }

    private static byte[] Query(uint allowed, long toCall, long raiseMin, long raiseMax)
    {
        return ScriptedTableServer.Message(MessageType.IGM_GAME_QUERY, w =>
        {
            // One question in the bidding category, then the allowed bits, the call cost, the
            // minimum and maximum raise, and a fixed 15.
            w.Write(1);
            w.Write((int)PokerAnswerCategory.BIDDING);
            w.Write(allowed);
            w.Write(toCall);
            w.Write(raiseMin);
            w.Write(raiseMax);
            w.Write(15);
        });
    }

    private static PokerQuery ReceiveQuery(ScriptedTableServer server)
    {
        RunUntil(() => server.HasReceived(MessageType.IGM_POKER_QUERY));
        // Decodes the first IGM_POKER_QUERY payload that the server holds.
        byte[] payload = server.Take(MessageType.IGM_POKER_QUERY)[0];
        using (var reader = new BinaryReader(new MemoryStream(payload)))
        {
            // The payload's first byte must be 1; PokerQuery reads the rest.
            Assert.Equal(1, reader.ReadByte());
            var query = new PokerQuery();
            query.Deserialize(reader);
            return query;
        }
    }

    private static (TablePlayerActionType Action, int Flags) ReceiveButton(ScriptedTableServer server)
    {
        RunUntil(() => server.HasReceived(MessageType.IGM_BUTTON_CLICKED));
        byte[] payload = server.Take(MessageType.IGM_BUTTON_CLICKED)[0];
        using (var reader = new BinaryReader(new MemoryStream(payload)))
        {
            // The source must be GAME; then come the action and one int, which is a seat for a
            // sit-down and 1 for the meter request.
            Assert.Equal((int)TablePlayerActionSourceType.GAME, reader.ReadInt32());
            return ((TablePlayerActionType)reader.ReadInt32(), reader.ReadInt32());
        }
    }

    #endregion

    #region Helpers

    private static void RunUntil(Func<bool> condition)
    {
        // Fails with "timed out" if the condition is still false after TIMEOUT seconds of loop
        // time.
        Assert.True(EngineLoop.Run(condition, TIMEOUT), "timed out");
    }

    /// <summary>
    /// A view made as its prefab under a parent: its fields set before it wakes.
    /// </summary>
    private static T AddUnder<T>(Transform parent, Action<T> setUp) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // The object stays inactive until setUp has run, so the component's Awake only runs on
        // activation and sees the fields already set.
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        T component = go.AddComponent<T>();
        if (setUp != null)
        {
            setUp(component);
        }

        go.SetActive(true);
        return component;
    }

    private static void Click(object view, string buttonField)
    {
        // Invokes the button's handlers directly, without going through input events.
        Lobby.Field<Button>(view, buttonField).onClick.Invoke();
    }

    #endregion
}
