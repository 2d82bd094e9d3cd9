/*
 * Drives the client through cash-table flows end to end against the server that ServerFixture
 * provides. ConnectLobby gets a guest account and logs the ConnectionManager into the lobby.
 * QuickPlay then requests a table and waits until TableManager holds its GameTableLogic with a
 * buy-in offer, and SitDown finally buys in. Every step is asynchronous: EngineLoop.Run is pumped
 * until a condition holds or the timeout passes, and the tests read the table through
 * GameTableLogic events and slot state. The ConnectionManager and PlayerManager singletons carry
 * state between steps and tests, which is why Dispose closes all connections and resets the loop.
 * The "Server" collection makes xUnit run these tests one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Cash tables through src's client code (ConnectionManager, TableConnection, GameTableLogic,
/// TableManager) against the server stand-in: a guest logs into the lobby, quick play opens a table,
/// the guest buys in and plays hands against the stand-in's opponents (who check or call).
/// </summary>
[Collection("Server")]
public class CashTableTests : IDisposable
{
    private const string HOST = ServerFixture.PORTAL;
    private const float TIMEOUT = 20f;
    // The stand-in's stakes: 1 is 5/10 (buy-in 400..1000), 4 is 500/1000 (buy-in 40000..100000).
    private const int STAKE_SMALL = 1;
    private const int STAKE_HIGH = 4;
    /// <summary>
    /// A new guest's lobby balance. ConnectLobby waits until the balance equals it, and expected
    /// balances after buy-ins and leaving are computed from it.
    /// </summary>
    private const long START_CHIPS = 10000;

    public CashTableTests()
    {
        ServerFixture.NewDevice();
    }

    public void Dispose()
    {
        // Without this, the next test would find this test's table connections still open.
        // QuickPlay's FirstOrDefault could then pick the wrong table.
        ConnectionManager.Instance.CloseAllConnections();
        EngineLoop.Reset();
    }

    private static long Balance
    {
        // Tests poll this value inside EngineLoop.Run, because the server changes it
        // asynchronously after buy-ins and leaving.
        get { return PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value; }
    }

    private static void ConnectLobby()
    {
        string[] guest = null;
        // When the callback's flag says the password is not already hashed, it is hashed with MD5,
        // so guest[1] always holds the hashed form that Initialize receives. On failure, guest is
        // set to "error" plus the message, which ends the wait early; the next assert then tells
        // the two cases apart.
        new NewGuestAccountFeed(HOST, 3000).RequestAsync((login, password, hash) => guest = new[] { login, hash ? password : Crypto.GetMD5String(password) },
            (stage, code, error) => guest = new[] { "error", error });
        Assert.True(EngineLoop.Run(() => guest != null, TIMEOUT), "no guest");
        Assert.NotEqual("error", guest[0]);

        bool ready = false, failed = false;
        ConnectionManager.Instance.Initialize(() => ready = true, () => failed = true, 3000, 0, HOST, guest[0], guest[1], 400385, "en", 0);
        // Either callback ends the wait. The trailing "&& ready" turns an early failure into a
        // failed assert instead of a timeout.
        Assert.True(EngineLoop.Run(() => ready || failed, TIMEOUT) && ready, "no room list");

        bool connected = false;
        ConnectionManager.Instance.ConnectToVirtualLobby(() => connected = true, () => { }, r => { });
        // Waiting for the start balance, not just the connect callback, makes later Balance reads
        // meaningful.
        Assert.True(EngineLoop.Run(() => connected && Balance == START_CHIPS, TIMEOUT), "no lobby");
        // As the start does once the session data is in: the hero is the session's player.
        PlayerManager.Instance.Initialize(HOST, 3000);
        Assert.True(PlayerManager.Instance.OurPlayerID.Value > 0);
    }

    /// <summary>Quick play at the stake: the table opens in the TableManager and its buy-in offer arrives.</summary>
    private static GameTableLogic QuickPlay(int stakeId, long buyIn, GameType gameType = GameType.POKER_TEXAS)
    {
        ConnectionManager.Instance.RequestTableConnection(1, stakeId, gameType, buyIn);
        GameTableLogic logic = null;
        Assert.True(EngineLoop.Run(() =>
        {
            // Taking the first connection works only while at most one table is open. Tests that
            // open a second table disconnect the first before doing so.
            TableConnection connection = ConnectionManager.Instance.TableConnections.FirstOrDefault();
            logic = connection != null ? TableManager.Instance.GetGameTableLogic(connection.TableGID) : null;
            // Initialized marks that the buy-in offer has arrived. Tests that expect a second
            // offer reset it first.
            return logic != null && logic.BuyInWindowModel.Initialized;
        }, TIMEOUT), "no table");
        return logic;
    }

    private static TableConnection Connection(GameTableLogic logic)
    {
        return ConnectionManager.Instance.GetTableConnection(logic.TableGID);
    }

    private static GameTableLogic SitDown(long buyIn, GameType gameType = GameType.POKER_TEXAS, bool newGuest = true)
    {
        if (newGuest)
        {
            ConnectLobby();
        }

        GameTableLogic logic = QuickPlay(STAKE_SMALL, buyIn, gameType);
        // The buy-in sent is the same amount quick play asked for.
        Connection(logic).SendBuyInMessage(new TicketBuyin { MoneyRequested = buyIn });
        Assert.True(EngineLoop.Run(() => logic.IsHeroOnTable(), TIMEOUT), "not seated: " + Seats(logic));
        return logic;
    }

    private static string Seats(GameTableLogic logic)
    {
        // Builds a failure message listing the hero id, the balance and every occupied seat as
        // slot:player/money.
        return "hero " + PlayerManager.Instance.OurPlayerID.Value + ", balance " + Balance + ", seats "
            + string.Join(" ", Lobby.Slots(logic).Where(s => !s.IsEmpty).Select(s => s.SlotID + ":" + s.PlayerID + "/" + s.Money));
    }

    private static void WaitForQuery(GameTableLogic logic)
    {
        Assert.True(EngineLoop.Run(() => logic.HeroToAct.Value, TIMEOUT), "no query");
    }

    /// <summary>Checks when that is free, else calls.</summary>
    private static void AnswerPassively(GameTableLogic logic)
    {
        // Answer returns false when the table refuses the answer, which fails the assert.
        Assert.True(logic.CanAnswer(PokerQueryType.CHECK)
            ? logic.Answer(PokerQueryType.CHECK, 0)
            : logic.Answer(PokerQueryType.CALL, logic.CallAmount));
    }

    /// <summary>Each seat's stack, bet and last action after each game status.</summary>
    private static List<(int Slot, long Money, long Bet, GameActionType Action)> Record(GameTableLogic logic)
    {
        // The handler stays subscribed for the life of the table, so the list keeps growing.
        // Callers clear it just before the action they want to observe.
        var states = new List<(int, long, long, GameActionType)>();
        logic.GameStatusChanged += () =>
        {
            foreach (PlayerSlotLogic slot in Lobby.Slots(logic).Where(s => !s.IsEmpty))
            {
                states.Add((slot.SlotID, slot.Money, slot.BetsHand, slot.LastAction));
            }
        };
        return states;
    }

    [Fact]
    public void QuickPlayOpensATableAndABuyInWithinTheLimitsSeatsThePlayer()
    {
        ConnectLobby();
        GameTableLogic logic = QuickPlay(STAKE_SMALL, 800);

        Assert.Single(TableManager.Instance.GameTablesModel.Tables);
        Assert.Equal(logic.TableGID, TableManager.Instance.CurrentTableGID);
        Assert.True(logic.IsCashTable);
        Assert.Equal(10L, logic.BigBlind);
        Assert.Equal(400L, logic.BuyInWindowModel.MinValue.Value);
        Assert.Equal(1000L, logic.BuyInWindowModel.MaxValue.Value);
        Assert.False(logic.IsHeroOnTable());
        Assert.True(logic.GetActivePlayersCount() >= 1, "the stand-in's opponents sit there");

        Connection(logic).SendBuyInMessage(new TicketBuyin { MoneyRequested = 800 });

        Assert.True(EngineLoop.Run(() => logic.IsHeroOnTable() && Balance == START_CHIPS - 800, TIMEOUT), "not seated: " + Seats(logic));
        PlayerSlotLogic hero = logic.GetHeroSlotLogic();
        Assert.Equal(PlayerManager.Instance.OurPlayerID.Value, hero.PlayerID);
        // The hero may already have posted a blind of up to the big blind of 10. So the stack can
        // be as low as 790, but the stack plus the bet never exceeds the 800 bought in.
        Assert.True(hero.Money + hero.BetsHand <= 800 && hero.Money >= 800 - 10, "stack " + hero.Money);
    }

    [Fact]
    public void ABuyInOutsideTheLimitsOrUnaffordableSeatsNobody()
    {
        ConnectLobby();
        GameTableLogic logic = QuickPlay(STAKE_SMALL, 500);

        // Above the table's maximum: the table offers the buy-in again.
        logic.BuyInWindowModel.Initialized = false;
        Connection(logic).SendBuyInMessage(new TicketBuyin { MoneyRequested = 5000 });
        Assert.True(EngineLoop.Run(() => logic.BuyInWindowModel.Initialized, TIMEOUT), "no new offer");
        Assert.False(logic.IsHeroOnTable());
        Assert.Equal(START_CHIPS, Balance);
        // Closing this table lets the next QuickPlay find only the new table's connection.
        ConnectionManager.Instance.DisconnectFromTable(logic.TableGID);

        // The high stake's minimum is more than the guest has: the client answers -1 by itself.
        GameTableLogic high = QuickPlay(STAKE_HIGH, 0);
        Assert.Equal(40000L, high.BuyInWindowModel.MinValue.Value);
        // Nothing is awaited here; the loop just runs for a while so the client's automatic
        // refusal and the server's reply can happen before the checks.
        EngineLoop.Run(null, 1.5f);
        Assert.False(high.IsHeroOnTable());
        Assert.Equal(START_CHIPS, Balance);
    }

    [Fact]
    public void CallRaiseAndFoldMoveTheRightChips()
    {
        GameTableLogic logic = SitDown(1000);
        var states = Record(logic);

        foreach (PokerQueryType action in new[] { PokerQueryType.CALL, PokerQueryType.RAISE, PokerQueryType.FOLD })
        {
            // Each action gets up to 30 queries to become possible. Until then the hero checks or
            // calls so that the hands keep going.
            for (int query = 0; ; query++)
            {
                Assert.True(query < 30, "no chance to " + action);
                WaitForQuery(logic);
                // A call only counts when CallAmount is above zero, so a free check is not taken
                // for a call.
                bool possible = action == PokerQueryType.CALL ? logic.CanAnswer(PokerQueryType.CALL) && logic.CallAmount > 0 : logic.CanAnswer(action);
                if (!possible)
                {
                    AnswerPassively(logic);
                    continue;
                }

                PlayerSlotLogic hero = logic.GetHeroSlotLogic();
                int seat = hero.SlotID;
                // The stack, bet, call amount and minimum raise are captured before answering,
                // because the answer changes them.
                long money = hero.Money, bet = hero.BetsHand, call = logic.CallAmount, raiseTo = logic.RaiseMin;
                states.Clear();
                long amount = action == PokerQueryType.RAISE ? raiseTo : action == PokerQueryType.CALL ? call : 0;
                Assert.True(logic.Answer(action, amount));

                // A raise is reported as BET when there was nothing to call and the hero had no
                // bet yet. For example, on a new street with call 0 and bet 0, raising to RaiseMin
                // shows as BET.
                GameActionType expected = action == PokerQueryType.CALL ? GameActionType.CALL
                    : action == PokerQueryType.FOLD ? GameActionType.FOLD : call == 0 && bet == 0 ? GameActionType.BET : GameActionType.RAISE;
                Assert.True(EngineLoop.Run(() => states.Any(s => s.Slot == seat && s.Action == expected), TIMEOUT), "no " + expected);
                var after = states.First(s => s.Slot == seat && s.Action == expected);
                if (action == PokerQueryType.CALL)
                {
                    // For example, money 995, bet 5 and call 5 give 990 and 10.
                    Assert.Equal((money - call, bet + call), (after.Money, after.Bet));
                }
                else if (action == PokerQueryType.RAISE)
                {
                    // raiseTo is the hero's total bet, so only the difference leaves the stack.
                    // With bet 5, money 995 and raiseTo 20, the hero pays 15, leaving 980 with a
                    // bet of 20.
                    Assert.Equal((money - (raiseTo - bet), raiseTo), (after.Money, after.Bet));
                    // The stand-in's opponents call the raise.
                    Assert.True(EngineLoop.Run(() => states.Any(s => s.Slot != seat && s.Action == GameActionType.CALL && s.Bet == raiseTo), TIMEOUT),
                        "nobody called");
                }
                else
                {
                    // A fold moves no chips: the stack and the bet stay as they were.
                    Assert.Equal((money, bet), (after.Money, after.Bet));
                }
                break;
            }
        }
    }

    [Fact]
    public void TheHandsEndAwardsThePot()
    {
        GameTableLogic logic = SitDown(1000);
        // "before" holds the stacks at the first hand's start, "last" holds each participant's
        // stack at the latest status before the end, "won" sums pot payouts, and "after" holds the
        // stacks once the end has been applied.
        Dictionary<int, long> before = null, last = new Dictionary<int, long>(), after = null;
        var won = new Dictionary<int, long>();
        bool ended = false;
        string history = null;
        logic.HandStarted += hand =>
        {
            if (before == null)
            {
                before = Lobby.Slots(logic).Where(s => !s.IsEmpty).ToDictionary(s => s.SlotID, s => s.Money);
            }
        };
        logic.GameStatusChanged += () =>
        {
            if (before != null && !ended)
            {
                foreach (PlayerSlotLogic slot in Lobby.Slots(logic).Where(s => s.TakesPartInHand))
                {
                    last[slot.SlotID] = slot.Money;
                }
            }
        };
        logic.MoneyMoved += move =>
        {
            if (before != null && !ended && move.Animation == MoneyMoveAnimationType.ANIMATION_FROM_POT)
            {
                for (int i = 0; i < move.PlayersMoney.Count; i++)
                {
                    // Each index of PlayersMoney is used as the seat key and compared with SlotID
                    // below.
                    won[i] = (won.TryGetValue(i, out long w) ? w : 0) + move.PlayersMoney[i];
                }
            }
        };
        logic.HandEnded += () =>
        {
            if (before != null && !ended)
            {
                ended = true;
                history = logic.FullHandHistory;
            }
        };
        logic.Changed += () =>
        {
            if (ended && after == null)
            {
                // This is taken on the first Changed after HandEnded, so the pot payouts are
                // already in the stacks.
                after = Lobby.Slots(logic).Where(s => !s.IsEmpty).ToDictionary(s => s.SlotID, s => s.Money);
            }
        };

        // The hero checks or calls to the end; so do the opponents: a showdown.
        Assert.True(EngineLoop.Run(() =>
        {
            if (logic.HeroToAct.Value)
            {
                AnswerPassively(logic);
            }
            return after != null;
        }, 30f), "the hand did not end");

        // The pot is what all stacks lost during the hand. For example, stacks of 1000 and 1000
        // ending at 980 and 980 give 40. At least two seats each pay the big blind of 10, hence 20
        // or more.
        long pot = before.Sum(s => s.Value - last[s.Key]);
        Assert.True(pot >= 20, "pot " + pot);
        Assert.Equal(pot, won.Values.Sum());
        foreach (KeyValuePair<int, long> seat in before)
        {
            long wins = won.TryGetValue(seat.Key, out long w) ? w : 0;
            // A seat that never took part keeps its starting stack as its paid-in value.
            long paidIn = last.TryGetValue(seat.Key, out long l) ? l : seat.Value;
            Assert.Equal(paidIn + wins, after[seat.Key]);
        }
        // The total chips at the table must not change over the hand.
        Assert.Equal(before.Values.Sum(), after.Values.Sum());
        Assert.Contains("wins", history);
        Assert.Contains("Showdown", history);
    }

    [Fact]
    public void LeavingClosesTheTableAndReturnsTheStack()
    {
        GameTableLogic logic = SitDown(600);
        // This waits until the buy-in is deducted, so the refund seen later cannot be confused
        // with it.
        Assert.True(EngineLoop.Run(() => Balance == START_CHIPS - 600, TIMEOUT));
        string gid = logic.TableGID;
        long stack = logic.GetHeroSlotLogic().Money;

        ConnectionManager.Instance.DisconnectFromTable(gid);

        // These checks run without waiting, so the table's logic, model entry and connection must
        // be gone as soon as DisconnectFromTable returns.
        Assert.Null(TableManager.Instance.GetGameTableLogic(gid));
        Assert.Empty(TableManager.Instance.GameTablesModel.Tables);
        Assert.Null(ConnectionManager.Instance.GetTableConnection(gid));
        Assert.True(EngineLoop.Run(() => Balance > START_CHIPS - 600, TIMEOUT), "the stack did not come back");
        // The refund may be up to 10 below the stack read earlier, allowing for a blind posted
        // after that read.
        Assert.InRange(Balance, START_CHIPS - 600 + stack - 10, START_CHIPS - 600 + stack);
    }

    [Fact]
    public void OmahaDealsFourCardsAndFiveCardDrawExchangesThePickedOnes()
    {
        GameTableLogic omaha = SitDown(1000, GameType.POKER_OMAHA);
        Assert.Equal(GameType.POKER_OMAHA, omaha.GameType);
        Assert.True(EngineLoop.Run(() => omaha.GetHeroSlotLogic().Cards.Count == 4, TIMEOUT), "no Omaha hand");
        // None of the hero's cards may have rank X, the rank of id 0.
        Assert.All(omaha.GetHeroSlotLogic().Cards, card => Assert.NotEqual(Card.RankType.X, card.Rank));
        ConnectionManager.Instance.DisconnectFromTable(omaha.TableGID);

        // Passing false keeps the guest already logged in, whose balance is now below the start.
        GameTableLogic draw = SitDown(1000, GameType.POKER_5CARD_DRAW, false);
        Assert.True(EngineLoop.Run(() =>
        {
            // Non-draw queries are answered passively until the draw query arrives.
            if (draw.HeroToAct.Value && draw.QueryCategory != PokerAnswerCategory.DRAW)
            {
                AnswerPassively(draw);
            }
            return draw.HeroToAct.Value && draw.QueryCategory == PokerAnswerCategory.DRAW;
        }, 30f), "no draw");
        List<Card> before = draw.GetHeroSlotLogic().Cards.ToList();
        Assert.Equal(5, before.Count);
        CardSet dealt = null;
        // The handler records only deals to the hero's seat and keeps the last one seen.
        draw.CardsMoved += (slot, action, cards) => dealt = slot == draw.HeroSlotIndex && action == CardsActionType.DEAL ? cards : dealt;

        // The first three cards are exchanged (bit i = card i), the last two kept.
        Assert.True(draw.Answer(PokerQueryType.DRAW, 0b00111));

        Assert.True(EngineLoop.Run(() => dealt != null, TIMEOUT), "no new cards");
        Assert.Equal(5, dealt.Count);
        for (int i = 0; i < 3; i++)
        {
            // The three exchanged positions must hold cards the hero did not have before.
            Assert.DoesNotContain(dealt[i], before);
        }
        // The two kept cards must come back in positions 3 and 4, so the new deal keeps each
        // card's place.
        Assert.Equal(before.Skip(3), dealt.Skip(3));
    }
}
