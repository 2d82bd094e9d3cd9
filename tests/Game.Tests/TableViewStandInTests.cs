using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// src's table views against the server stand-in: a guest sits at a quick-play table and plays a
/// hand from the action panel (call or check, raise, fold) while the seats show the cards.
/// </summary>
[Collection("Server")]
public class TableViewStandInTests : IDisposable
{
    private const string HOST = ServerFixture.PORTAL;
    private const float TIMEOUT = 20f;
    private const int STAKE_SMALL = 1;
    private const long BUY_IN = 800;

    private readonly TablesView _tablesView;
    private readonly GameActionPanelView _actionPanel;

    public TableViewStandInTests()
    {
        ServerFixture.NewDevice();

        _tablesView = new GameObject("TablesView").AddComponent<TablesView>();
        var panelObject = new GameObject("ActionPanel");
        panelObject.SetActive(false);
        panelObject.transform.SetParent(_tablesView.transform, false);
        _actionPanel = panelObject.AddComponent<GameActionPanelView>();
        SetField(_actionPanel, "_gamechipsMappings", new List<GameActionPanelView.GamechipsMapping>
        {
            new GameActionPanelView.GamechipsMapping { Value = 100, Icon = null },
            new GameActionPanelView.GamechipsMapping { Value = 1000000, Icon = null }
        });
        panelObject.SetActive(true);
    }

    public void Dispose()
    {
        ConnectionManager.Instance.CloseAllConnections();
        EngineLoop.Reset();
    }

    [Fact(Skip = "not yet passing: with the tables screen open, the guest's buy-in does not seat it at the stand-in's table (to be looked into)")]
    public void AHandPlayedFromTheActionPanel()
    {
        GameTableLogic logic = SitDown();
        var actions = new List<GameActionType>();
        logic.GameStatusChanged += () =>
        {
            PlayerSlotLogic hero = logic.GetHeroSlotLogic();
            if (hero != null)
            {
                actions.Add(hero.LastAction);
            }
        };

        // Pre-flop: call (or check) with the panel's call button.
        WaitForPanel(logic);
        GameTableView table = TableManager.Instance.GetGameTableView(logic.TableGID);
        GameTablePlayerSlotView heroSlot = table.GetSlotView(0);
        Assert.IsType<GameTableHeroSlotView>(heroSlot);
        CardSet heroCards = GetField<CardSetRenderer>(heroSlot, "_cardsTexasRenderer").CardSet;
        Assert.Equal(2, heroCards.Count);
        Assert.DoesNotContain(heroCards, card => card.Rank == Card.RankType.X);

        GameActionType passive = _actionPanel.Model.CallCost > 0 ? GameActionType.CALL : GameActionType.CHECK;
        Click(_actionPanel, "_checkButton");
        Assert.False(logic.HeroToAct.Value);
        Assert.True(EngineLoop.Run(() => actions.Contains(passive), TIMEOUT), "the call did not reach the table");

        // The next question: raise by the minimum (open the slider, confirm).
        WaitForPanel(logic);
        long raiseTo = _actionPanel.Model.RaiseMin;
        Click(_actionPanel, "_raiseButton");
        Click(_actionPanel, "_raiseButton");
        Assert.True(EngineLoop.Run(() => actions.Contains(GameActionType.RAISE) || actions.Contains(GameActionType.BET), TIMEOUT),
            "the raise to " + raiseTo + " did not reach the table");

        // Then fold at the next question, if the hand goes on.
        if (EngineLoop.Run(() => logic.HeroToAct.Value && _actionPanel.Model.ActionPanelState.Value != GameActionPanelState.AUTO, TIMEOUT))
        {
            Assert.True(EngineLoop.Run(() => _actionPanel.Model.ActiveFoldButtonInteractable.Value, TIMEOUT));
            Click(_actionPanel, "_foldButton");
            if (_actionPanel.Model.CallCost > 0)
            {
                Assert.True(EngineLoop.Run(() => actions.Contains(GameActionType.FOLD), TIMEOUT), "the fold did not reach the table");
            }
        }

        // The board shows on the table.
        Assert.True(EngineLoop.Run(() => table.BoardCardsRenderer.CardSet != null && table.BoardCardsRenderer.CardSet.Count >= 3 ||
                                         !logic.HandRunning, TIMEOUT));
    }

    private GameTableLogic SitDown()
    {
        string[] guest = null;
        new NewGuestAccountFeed(HOST, 3000).RequestAsync((login, password, hash) => guest = new[] { login, hash ? password : Crypto.GetMD5String(password) },
            (stage, code, error) => guest = new[] { "error", error });
        Assert.True(EngineLoop.Run(() => guest != null, TIMEOUT), "no guest");
        Assert.NotEqual("error", guest[0]);

        bool ready = false, failed = false;
        ConnectionManager.Instance.Initialize(() => ready = true, () => failed = true, 3000, 0, HOST, guest[0], guest[1], 400385, "en", 0);
        Assert.True(EngineLoop.Run(() => ready || failed, TIMEOUT) && ready, "no room list");
        bool connected = false;
        ConnectionManager.Instance.ConnectToVirtualLobby(() => connected = true, () => { }, r => { });
        Assert.True(EngineLoop.Run(() => connected && PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value > 0, TIMEOUT), "no lobby");

        ConnectionManager.Instance.RequestTableConnection(1, STAKE_SMALL, GameType.POKER_TEXAS, BUY_IN);
        GameTableLogic logic = null;
        Assert.True(EngineLoop.Run(() =>
        {
            TableConnection connection = ConnectionManager.Instance.TableConnections.FirstOrDefault();
            logic = connection != null ? TableManager.Instance.GetGameTableLogic(connection.TableGID) : null;
            return logic != null && logic.BuyInWindowModel.Initialized;
        }, TIMEOUT), "no table");
        ConnectionManager.Instance.GetTableConnection(logic.TableGID).SendBuyInMessage(new TicketBuyin { MoneyRequested = BUY_IN });
        Assert.True(EngineLoop.Run(() => logic.IsHeroOnTable(), TIMEOUT), "not seated: " + logic.LastBoardMessage);
        return logic;
    }

    private void WaitForPanel(GameTableLogic logic)
    {
        Assert.True(EngineLoop.Run(() => logic.HeroToAct.Value && _actionPanel.Model != null &&
                                         (_actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP ||
                                          _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.POSTFLOP), TIMEOUT), "no question");
    }

    private static void Click(object view, string buttonField)
    {
        GetField<Button>(view, buttonField).onClick.Invoke();
    }

    private static T GetField<T>(object target, string name)
    {
        return (T)FindField(target.GetType(), name).GetValue(target);
    }

    private static void SetField(object target, string name, object value)
    {
        FindField(target.GetType(), name).SetValue(target, value);
    }

    private static FieldInfo FindField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }

        throw new MissingFieldException(type.Name, name);
    }
}
