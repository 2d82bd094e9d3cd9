/*
 * Builds table server messages with ScriptedTableServer.Message and passes them straight to a
 * TableConnection's HandleMessage, then checks TableManager and GameTableLogic. OpenTable is the
 * common start: the table message opens the table, then a seat list puts the hero in slot 0 and
 * the bot in slot 3. The constructor resets the engine loop and sets the hero's player id, so the
 * logic recognises slot 0 as the hero. Each test then feeds hand, chat or meter messages in the
 * order the server would send them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The table handlers and the table logic: server messages (as stubs/GameServer/TableGame.cs
/// sends them) fed to a table connection, without a server.
/// </summary>
public class TableLogicTests
{
    /// <summary>
    /// These ids appear in the seat records and in the chat message. HERO must equal OurPlayerID
    /// for slot 0 to count as the hero's seat.
    /// </summary>
    private const int HERO = 7;
    private const int BOT = 9;

    public TableLogicTests()
    {
        // The Single, Empty and Count assertions below rely on this reset leaving the singleton
        // TableManager with no tables from an earlier test.
        EngineLoop.Reset();
        Singleton<PlayerManager>.Instance.OurPlayerID.Value = HERO;
    }

    /// <summary>
    /// Writes one seat record in the order the seat list is read: slot, id, the name "p" plus the
    /// id, an empty string, status, money, a bet of zero, action NONE and a true flag. Changing
    /// this order breaks the seat parsing in every test.
    /// </summary>
    private static void Seat(BinaryWriter writer, int slot, int playerId, long money)
    {
        writer.Write(slot);
        writer.Write(playerId);
        writer.WriteUTFString("p" + playerId);
        writer.WriteUTFString(string.Empty);
        writer.Write((int)SeatStatusType.PlayerActive);
        writer.Write(money);
        writer.Write(0L);
        writer.Write((int)GameActionType.NONE);
        writer.Write(true);
    }

    private static TableConnection OpenTable(int tableId, int tournamentId = 0)
    {
        // For example, CreateTableGID(5, 0) gives "T5", the key the tests later pass to
        // GetGameTableLogic.
        string gid = TableManager.CreateTableGID(tableId, tournamentId);
        // No connect call is made; messages reach this connection only through HandleMessage.
        var connection = new TableConnection(new ConnectionConfig(), new TicketReconnection { GID = gid }, "127.0.0.1", new List<ushort>());
        // Sent before the seat list, because the seat list fills the table that this message
        // opened.
        connection.HandleMessage(ScriptedTableServer.Table(gid, tableId, tournamentId));
        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_TABLE_SERVER, w =>
        {
            // A seat count of 2, then the two records, then an int zero and a uint zero after the
            // records.
            w.Write(2);
            Seat(w, 0, HERO, 1000);
            Seat(w, 3, BOT, 1500);
            w.Write(0);
            w.Write(0u);
        }));
        return connection;
    }

    [Fact]
    public void TableConfigOpensTheTableAndClosingTheConnectionRemovesIt()
    {
        TableManager manager = Singleton<TableManager>.Instance;
        string current = null;
        // Keeps the last current-table GID, so the test can check that the close sets it back to
        // null.
        manager.OnCurrentTableGIDChanged += gid => current = gid;

        TableConnection connection = OpenTable(5);
        GameTableLogic logic = manager.GetGameTableLogic("T5");

        Assert.Same(connection.GameTableLogic, logic);
        Assert.Equal("T5", current);
        Assert.Single(manager.GameTablesModel.Tables);
        // The big blind of 20 comes from ScriptedTableServer.Table; nothing in this test writes
        // it.
        Assert.Equal(20L, manager.GameTablesModel.Tables[0].BigBlind.Value);
        Assert.True(logic.IsCashTable);
        Assert.Equal(6, logic.SlotCount);
        Assert.True(logic.IsHeroOnTable());
        Assert.Equal(2, logic.GetActivePlayersCount());
        Assert.Equal(BOT, logic.GetPlayerSlotLogic(3).PlayerID);
        Assert.Equal(1000L, logic.BuyInWindowModel.MoneyOnTable.Value);

        connection.Close();

        Assert.Null(manager.GetGameTableLogic("T5"));
        Assert.Empty(manager.GameTablesModel.Tables);
        Assert.Null(current);
        // TableIDFromTableGID still gives 5 for the GID of a table that is already closed.
        Assert.Equal(5, manager.TableIDFromTableGID("T5"));
    }

    [Fact]
    public void GidsCarryTableAndTournament()
    {
        TableManager manager = Singleton<TableManager>.Instance;

        // Table and tournament ids are joined by a dot after "T". Without a dot the tournament id
        // reads as 0, and a null GID gives table id 0.
        Assert.Equal("T12.34", TableManager.CreateTableGID(12, 34));
        Assert.Equal(12, manager.TableIDFromTableGID("T12.34"));
        Assert.Equal(34, manager.TournamentIDFromTableGID("T12.34"));
        Assert.Equal(0, manager.TournamentIDFromTableGID("T12"));
        Assert.Equal(0, manager.TableIDFromTableGID(null));
    }

    [Fact]
    public void AHandDealsBetsQueriesTheHeroAndPaysThePot()
    {
        TableConnection connection = OpenTable(6);
        GameTableLogic logic = connection.GameTableLogic;
        TableManager manager = Singleton<TableManager>.Instance;

        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_GAME, w =>
        {
            w.Write((int)GameType.POKER_TEXAS);
            w.Write(0);
            // A bit mask of the seats in the hand: bits 0 and 3, so 1 | 8 = 9, for the hero and
            // the bot. The small and big blinds of 10 and 20 follow.
            w.Write((1u << 0) | (1u << 3));
            w.Write(10L);
            w.Write(20L);
        }));
        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_POKER_CARDS_MOVE, w =>
        {
            // Deals two cards to slot 0. The assertion shows that the bytes 52 and 51 are read as
            // As and Ah.
            w.Write(0);
            w.Write((int)CardsActionType.DEAL);
            w.Write(2);
            w.Write((byte)52);
            w.Write((byte)51);
        }));
        Assert.Equal("As Ah", logic.GetHeroSlotLogic().Cards.GetShortName());

        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_GAME_STATUS, w =>
        {
            // Slot 0 acts. Three fixed ints follow, then a seat count of 2, then for each seat its
            // slot, the money left, the bet and the action.
            w.Write(0);
            w.Write(15);
            w.Write(0);
            w.Write(0);
            w.Write(2);
            w.Write(0);
            w.Write(990L);
            w.Write(10L);
            w.Write((int)GameActionType.POST_SB);
            w.Write(3);
            w.Write(1480L);
            w.Write(20L);
            w.Write((int)GameActionType.POST_BB);
        }));
        // The pot is the sum of the two bets: 10 + 20 = 30.
        Assert.Equal(30L, logic.TotalPot.Value);
        Assert.Equal(0, logic.ActiveSlotID.Value);
        Assert.Equal(SlotState.POST_BB, logic.GetPlayerSlotLogic(3).SlotState);

        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_GAME_QUERY, w =>
        {
            w.Write(1);
            w.Write((int)PokerAnswerCategory.BIDDING);
            // The allowed answers are one bit per PokerQueryType, and CHECK's bit is clear. Then
            // come a call cost of 10, a minimum raise of 40 and a maximum of 1000.
            w.Write((1u << (int)PokerQueryType.CALL) | (1u << (int)PokerQueryType.RAISE) | (1u << (int)PokerQueryType.FOLD));
            w.Write(10L);
            w.Write(40L);
            w.Write(1000L);
            w.Write(15);
        }));
        Assert.True(logic.HeroToAct.Value);
        Assert.True(logic.CanAnswer(PokerQueryType.CALL));
        Assert.False(logic.CanAnswer(PokerQueryType.CHECK));
        Assert.Equal(40L, logic.RaiseMin);
        Assert.True(manager.HasTableEvent("T6"));

        // The turn moving to another seat ends the hero's question and its table event.
        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_GAME_STATUS, w =>
        {
            // Slot 3 acts, and the seat count is 0, so no seat data follows.
            w.Write(3);
            w.Write(15);
            w.Write(0);
            w.Write(0);
            w.Write(0);
        }));
        Assert.False(logic.HeroToAct.Value);
        Assert.False(manager.HasTableEvent("T6"));

        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_BOARD_DATA, w =>
        {
            w.Write(3);
            w.Write(new byte[] { 1, 5, 9 });
        }));
        // The board bytes 1, 5 and 9 are read as 2c 3c 4c.
        Assert.Equal("2c 3c 4c", logic.Board.Value.GetShortName());

        MoneyMove moneyMove = null;
        logic.MoneyMoved += move => moneyMove = move;
        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_POKER_MONEY_MOVE, w =>
        {
            // The pot animation type, then two lists of two entries each. The assertion reads the
            // first value of the first list, 40, back as PlayersMoney[0].
            w.Write((int)MoneyMoveAnimationType.ANIMATION_FROM_POT);
            w.Write(0);
            w.Write(0L);
            w.Write(2);
            w.Write(40L);
            w.Write(0L);
            w.Write(2);
            w.Write(1L);
            w.Write(0L);
        }));
        Assert.Equal(40L, moneyMove.PlayersMoney[0]);

        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_POKER_FULL_HAND_HISTORY, w =>
        {
            // The full hand history ends the hand: HandRunning becomes false and the text is kept.
            w.WriteUTFString("H1");
            w.WriteBigUTFString("hand history");
        }));
        Assert.False(logic.HandRunning);
        Assert.Equal("hand history", logic.FullHandHistory);
    }

    [Fact]
    public void ChatAndHandStrengthMeterReachTheTable()
    {
        TableConnection connection = OpenTable(8);
        GameTableLogic logic = connection.GameTableLogic;
        string chat = null;
        // Joins sender, receiver and text into one string, so a single assertion checks all three
        // arguments.
        logic.ChatMessageReceived += (from, to, text) => chat = from + ">" + to + ":" + text;

        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_TABLE_CHAT, w =>
        {
            w.Write(BOT);
            w.Write(HERO);
            w.WriteUTFString("NiceHand");
        }));
        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_HAND_STRENGTH_METER_STATUS, w => w.Write((int)HandStrengthMeterStateType.ACTIVE)));
        connection.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_HAND_STRENGTH_METER_UPDATE, w =>
        {
            w.Write(63);
            w.WriteUTFString("Pair");
        }));

        Assert.Equal(BOT + ">" + HERO + ":NiceHand", chat);
        Assert.True(logic.HSMActive);
        Assert.Equal(63, logic.HandStrengthMeterModel.Percentage.Value);
        Assert.Equal("Pair", logic.HandStrengthMeterModel.BestRank.Value);

        // Slot 3 holds the bot's chat cloud. The call with no arguments clears it, which
        // ActiveCloudChatSlotID reports as -1.
        logic.UpdateTableCloudChatSlot(BOT, 3);
        Assert.Equal(3, logic.ActiveCloudChatSlotID());
        logic.UpdateTableCloudChatSlot();
        Assert.Equal(-1, logic.ActiveCloudChatSlotID());
    }

    [Fact]
    public void AFifthTableWaitsUntilAnotherCloses()
    {
        TableManager manager = Singleton<TableManager>.Instance;
        var connections = new List<TableConnection>();
        // Opens MAX_TABLES + 1 tables with GIDs starting at T21; the last one can only wait in the
        // queue.
        for (int i = 1; i <= TableManager.MAX_TABLES + 1; i++)
        {
            connections.Add(OpenTable(20 + i));
        }

        Assert.Equal(TableManager.MAX_TABLES, manager.GameTablesModel.Tables.Count);
        Assert.Single(manager.GameTablesModel.TablesWaitingToOpen);

        // Auto-switch needs both the manager's AutoSwitchActive and the player's AutoSwitch
        // setting switched on; then an event on T22 makes T22 current.
        manager.AutoSwitchActive = true;
        Singleton<ClientSettingsService>.Instance.AutoSwitch.Value = true;
        manager.TriggerTableEvent("T22", true);
        Assert.Equal("T22", manager.CurrentTableGID);
        // The player's auto-switch setting off, the current table stays.
        Singleton<ClientSettingsService>.Instance.AutoSwitch.Value = false;
        manager.TriggerTableEvent("T23", true);
        // While the setting is off, neither T23's event nor the end of T22's event changes the
        // current table.
        manager.TriggerTableEvent("T22", false);
        Assert.Equal("T22", manager.CurrentTableGID);

        // Closing T21 frees a place. The waiting T25 opens and goes to the end of the list, so the
        // count stays at MAX_TABLES.
        connections[0].Close();

        Assert.Equal(TableManager.MAX_TABLES, manager.GameTablesModel.Tables.Count);
        Assert.Empty(manager.GameTablesModel.TablesWaitingToOpen);
        Assert.Equal("T25", manager.GameTablesModel.Tables[TableManager.MAX_TABLES - 1].TableGID.Value);
    }
}
