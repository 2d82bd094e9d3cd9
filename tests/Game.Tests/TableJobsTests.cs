using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The cash table jobs from the program's start against the server stand-in: a guest logs in, opens
/// tables from the play view and plays them through the tables screen (added as its prefab holds
/// it: the strip of tables, the action panel, the hand strength meter), the windows and the
/// settings' game page.
/// </summary>
[Collection("Server")]
public class TableJobsTests
{
    private GameActionPanelView _actionPanel;
    private HandStrengthMeterMobileView _handStrengthMeter;

    public TableJobsTests()
    {
        Lobby.NewDevice();
    }

    /// <summary>The guest in the lobby with the tables screen; the window prefabs' sprites and slots as their prefabs hold them.</summary>
    private void LogIn()
    {
        Lobby.LogInGuest();
        TablesView tables = Lobby.AddTablesScreen();
        _actionPanel = tables.GetComponentInChildren<GameActionPanelView>();
        _handStrengthMeter = tables.GetComponentInChildren<HandStrengthMeterMobileView>();
        // The player's stakes setting: Hold'em 5/10 (buy-in 400 to 1000), not chosen automatically.
        ClientSettingsService.Instance.AutoStakes.Value = false;
        ClientSettingsService.Instance.StakesHoldem.Value = 1;
    }

    private static GameTableLogic QuickPlay(int tables = 1)
    {
        Lobby.Click(ViewsManager.Instance.Configurator.PlayView.GetComponent<PlayView>(), "_quickPlay");
        return Lobby.WaitForTable(tables);
    }

    /// <summary>Quick play, then the buy-in window's play button: seated with the window's amount.</summary>
    private static GameTableLogic SitDown(int tables = 1, long amount = 0)
    {
        GameTableLogic table = QuickPlay(tables);
        BuyInWindowView window = Lobby.WaitForWindow<BuyInWindowView>(table.TableGID);
        if (amount > 0)
        {
            Lobby.Find<Slider>(window, "_buyinSlider").value = amount;
        }
        Lobby.Click(window, "_playButton");
        Assert.True(Lobby.Run(() => table.IsHeroOnTable() && Lobby.Window<BuyInWindowView>() == null), "not seated");
        return table;
    }

    private static PlayerSlotLogic Hero(GameTableLogic table)
    {
        return table.GetHeroSlotLogic();
    }

    /// <summary>The action panel is the hero's to use at this table.</summary>
    private bool PanelAsks(GameTableLogic table)
    {
        return table.HeroToAct.Value && _actionPanel.Model != null && _actionPanel.Model.TableGID == table.TableGID
            && (_actionPanel.Model.ActionPanelState.Value == GameActionPanelState.PREFLOP || _actionPanel.Model.ActionPanelState.Value == GameActionPanelState.POSTFLOP);
    }

    /// <summary>Checks or calls from the panel at each question until the condition holds.</summary>
    private bool PlayUntil(GameTableLogic table, Func<bool> until, float timeout = 30f)
    {
        return Lobby.Run(() =>
        {
            if (PanelAsks(table))
            {
                Lobby.Click(_actionPanel, "_checkButton");
            }
            return until();
        }, timeout);
    }

    [Fact]
    public void TheBuyInWindowSeatsWithTheSlidersAmountAndAutoTopUpRefillsTheStack()
    {
        LogIn();
        GameTableLogic table = QuickPlay();
        BuyInWindowView window = Lobby.WaitForWindow<BuyInWindowView>(table.TableGID);
        Slider slider = Lobby.Find<Slider>(window, "_buyinSlider");
        Assert.Equal((400f, 1000f, 1000f), (slider.minValue, slider.maxValue, slider.value));

        // Auto top-up on (it sets the slider to the maximum), then the slider down to 600.
        Lobby.Find<SliderToggle>(window, "_autoTopUp").OnClick();
        Assert.True(ClientSettingsService.Instance.AutoTopUp.Value);
        Assert.True(table.BuyInWindowModel.AutoTopUp.Value);
        slider.value = 600;
        Assert.Equal("600", Lobby.Find<Text>(window, "_currentStakeText").text);
        Lobby.Click(window, "_playButton");

        Assert.True(Lobby.Run(() => table.IsHeroOnTable() && PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value == 10000 - 600), "not seated with 600");
        // After a hand the table tops the stack up to the maximum, as the config sent with the setting asks.
        Assert.True(PlayUntil(table, () => Hero(table).Money + Hero(table).BetsHand == 1000), "no top-up: " + Hero(table).Money);
    }

    [Fact]
    public void TheOutOfGamechipsWindowOpensTheShopOrALowerStakeTable()
    {
        LogIn();
        // The high stake (40000 at least) is more than the guest's 10000.
        ConnectionManager.Instance.RequestTableConnection(1, 4, GameType.POKER_TEXAS, 0);
        GameTableLogic high = Lobby.WaitForTable();
        Component window = Lobby.WaitForWindow("OutOfGamechipsWindowView");
        Assert.True(Lobby.Find<Button>(window, "_lowerStakesButton").gameObject.activeSelf);

        Lobby.Click(window, "_buyGamechipsButton");
        Assert.True(Lobby.Run(() => ViewsManager.Instance.GetCurrentViewName() == "shop"), "no shop");
        Assert.False(high.IsHeroOnTable());

        // Back at the table, a seat asks for the buy-in again: the window again, now the lower stake.
        ViewsManager.Instance.GoBack();
        GameController.Instance.ReserveSeat(high.TableGID, Lobby.Slots(high).First(slot => slot.IsEmpty).SlotID);
        window = Lobby.WaitForWindow("OutOfGamechipsWindowView", window);
        Lobby.Click(window, "_lowerStakesButton");

        Assert.True(Lobby.Run(() => TableManager.Instance.GetGameTableLogic(high.TableGID) == null && TableManager.Instance.GameTablesModel.Tables.Count == 1),
            "the high table was not left for another");
        GameTableLogic lower = Lobby.WaitForTable();
        Assert.Equal(200L, lower.BigBlind);
    }

    [Fact]
    public void CallRaiseAllInAndFoldFromTheActionPanelAndTheCheckFoldWindow()
    {
        LogIn();
        GameTableLogic table = SitDown();
        var done = new List<string>();
        Assert.True(Lobby.Run(() =>
        {
            if (!PanelAsks(table))
            {
                return done.Count == 4;
            }
            PlayerSlotLogic hero = Hero(table);
            long money = hero.Money;
            if (!done.Contains("call") && table.CallAmount > 0)
            {
                Lobby.Click(_actionPanel, "_checkButton");
                Assert.True(Lobby.Run(() => hero.LastAction == GameActionType.CALL && hero.Money == money - table.CallAmount || hero.LastAction == GameActionType.CALL), "no call");
                done.Add("call");
            }
            else if (!done.Contains("raise") && table.CanAnswer(PokerQueryType.RAISE))
            {
                long raiseTo = _actionPanel.Model.RaiseMin;
                Lobby.Click(_actionPanel, "_raiseButton");
                Lobby.Click(_actionPanel, "_raiseButton");
                Assert.True(Lobby.Run(() => hero.BetsHand == raiseTo), "no raise to " + raiseTo);
                done.Add("raise");
            }
            else if (done.Count == 2 && table.CanAnswer(PokerQueryType.CHECK))
            {
                // Folding when checking is free asks first; the window's fold folds.
                Lobby.Click(_actionPanel, "_foldButton");
                Lobby.Click(Lobby.WaitForWindow<CheckFoldWindowView>(table.TableGID), "_foldButton");
                Assert.True(Lobby.Run(() => hero.LastAction == GameActionType.FOLD), "no fold");
                done.Add("fold");
            }
            else if (done.Count == 3 && table.CanAnswer(PokerQueryType.RAISE))
            {
                Lobby.Click(_actionPanel, "_raiseButton");
                Lobby.Click(_actionPanel, "_allinButton");
                Lobby.Click(_actionPanel, "_raiseButton");
                Assert.True(Lobby.Run(() => hero.Money == 0), "not all in");
                done.Add("all-in");
            }
            else
            {
                Lobby.Click(_actionPanel, "_checkButton");
            }
            return false;
        }, 60f), "done: " + string.Join(",", done));
    }

    [Fact]
    public void SitOutImBackStandUpAndRebuyFromTheSettingsGamePage()
    {
        LogIn();
        GameTableLogic table = SitDown(1, 600);
        PlayerSlotLogic hero = Hero(table);

        Assert.True(Lobby.Run(() => _actionPanel.Model != null && _actionPanel.Model.ActiveRestButton.Value), "no rest button");
        Lobby.Click(_actionPanel, "_restButton");
        Assert.True(PlayUntil(table, () => hero.SeatStatus == SeatStatusType.PlayerSitOut), "not sitting out");
        Assert.True(Lobby.Run(() => _actionPanel.Model.ActiveBackButton.Value), "no back button");
        Lobby.Click(_actionPanel, "_backButton");
        Assert.True(Lobby.Run(() => hero.SeatStatus != SeatStatusType.PlayerSitOut), "not back");

        // The settings' game page (as its prefab holds it) at the table, between hands: rebuy and the meter are offered;
        // rebuy asks for chips, the buy-in window adds them.
        Assert.True(PlayUntil(table, () => _actionPanel.Model.ActiveRebuyButton.Value), "no rebuy between hands");
        SettingsViewGamePage page = Lobby.OpenGamePage();
        Assert.True(Lobby.Setting(page, "_anchor3").interactable, "rebuy suspended");
        Assert.True(Lobby.Setting(page, "_anchor6").interactable, "the meter suspended");
        long before = hero.Money + hero.BetsHand;
        Lobby.Setting(page, "_anchor3").onClick.Invoke();
        BuyInWindowView rebuy = Lobby.WaitForWindow<BuyInWindowView>(table.TableGID);
        Lobby.Click(rebuy, "_playButton");
        Assert.True(PlayUntil(table, () => hero.Money + hero.BetsHand > before + 100), "no chips added");

        // Sit out next hand turned on and off again while the hero is asked: taken back, the hero plays the next hand.
        Assert.True(Lobby.Run(() => PanelAsks(table)), "not asked");
        string hand = table.HandHistory.ID;
        Lobby.Setting(page, "_anchor5").onClick.Invoke();
        Lobby.Setting(page, "_anchor5").onClick.Invoke();
        Assert.True(PlayUntil(table, () => table.HandHistory.ID != hand && hero.TakesPartInHand), "sat out though taken back");

        // Sit out next hand from the page, then stand up from the panel.
        Lobby.Setting(page, "_anchor5").onClick.Invoke();
        Assert.True(PlayUntil(table, () => hero.SeatStatus == SeatStatusType.PlayerSitOut || !table.IsHeroOnTable()), "still playing");
        Assert.True(Lobby.Run(() => _actionPanel.Model.ActiveStandUpButton.Value), "no stand-up button");
        Lobby.Click(_actionPanel, "_standUpButton");
        Assert.True(Lobby.Run(() => !table.IsHeroOnTable()), "not standing");
        Assert.NotNull(TableManager.Instance.GetGameTableLogic(table.TableGID));
    }

    [Fact]
    public void FiveCardDrawChangesTheCardsTappedAtTheHeroSeat()
    {
        LogIn();
        ConnectionManager.Instance.RequestTableConnection(1, 1, GameType.POKER_5CARD_DRAW, 0);
        GameTableLogic table = Lobby.WaitForTable();
        Lobby.Click(Lobby.WaitForWindow<BuyInWindowView>(table.TableGID), "_playButton");
        Button draw = Lobby.Find<Button>(_actionPanel, "_drawButton");
        Assert.True(PlayUntil(table, () => table.HeroToAct.Value && draw.gameObject.activeSelf), "no draw question");

        // The hero's seat takes taps on its cards (as the prefab holds them); the second and fourth are picked.
        var heroSlot = (GameTableHeroSlotView)Lobby.SlotView(table, table.HeroSlotIndex);
        Assert.Equal(SlotState.DRAW_CARDS, heroSlot.Model.SlotState.Value);
        List<CardRenderer> cards = Lobby.Field<List<CardRenderer>>(Lobby.Field<CardSetRenderer>(heroSlot, "_cards5CardsDrawRenderer"), "_cardRenderers");
        List<Card> before = Hero(table).Cards.ToList();
        foreach (int i in new[] { 1, 3, 4, 4 })
        {
            (cards[i].GetComponent<HeroSlot5CardsDrawSelectableCard>() ?? cards[i].gameObject.AddComponent<HeroSlot5CardsDrawSelectableCard>()).OnPointerClick(null);
        }
        Assert.Equal(new[] { false, true, false, true, false }, heroSlot.Model.ShowCards.Value.Select(card => card.Selected));

        draw.onClick.Invoke();
        Assert.True(Lobby.Run(() => Hero(table).Cards.Count == 5 && !Hero(table).Cards.SequenceEqual(before)), "no cards changed");
        List<Card> after = Hero(table).Cards.ToList();
        Assert.Equal(new[] { before[0], before[2], before[4] }, new[] { after[0], after[2], after[4] });
        Assert.DoesNotContain(after[1], before);
        Assert.DoesNotContain(after[3], before);
    }

    [Fact]
    public void LeavingByTheBackKeyTheSettingsPageAndTheActionPanel()
    {
        LogIn();
        GameTableLogic first = SitDown();

        // The back key at the table asks to close it; yes closes it.
        Assert.True(Lobby.Run(() => !WindowsManager.Instance.IsWindowActive));
        Input.SimulateKeyDown(KeyCode.Escape);
        MessageWindowView confirm = Lobby.WaitForWindow<MessageWindowView>(first.TableGID);
        Lobby.Field<Transform>(confirm, "_buttonsGroup").GetComponentsInChildren<Button>()[0].onClick.Invoke();
        Assert.True(Lobby.Run(() => TableManager.Instance.GetGameTableLogic(first.TableGID) == null), "the back key did not close the table");
        Assert.True(Lobby.Run(() => ViewsManager.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD));

        // The settings' game page: not seated, leave closes the table at once.
        GameTableLogic second = QuickPlay();
        Lobby.WaitForWindow<BuyInWindowView>(second.TableGID).OnBackAction();
        Lobby.Setting(Lobby.OpenGamePage(), "_anchor2").onClick.Invoke();
        Assert.True(Lobby.Run(() => TableManager.Instance.GetGameTableLogic(second.TableGID) == null), "the settings page did not close the table");

        // The action panel's leave button, standing at the table.
        GameTableLogic third = QuickPlay();
        Lobby.WaitForWindow<BuyInWindowView>(third.TableGID).OnBackAction();
        Assert.True(Lobby.Run(() => _actionPanel.Model != null && _actionPanel.Model.ActiveLeaveTableButton.Value), "no leave button");
        Lobby.Click(_actionPanel, "_leaveTableButton");
        Assert.True(Lobby.Run(() => TableManager.Instance.GameTablesModel.Tables.Count == 0), "the panel did not close the table");
    }

    [Fact]
    public void FourTablesOpenTheFifthAsksWhichToCloseAndThePreviewSwitchesTables()
    {
        LogIn();
        var tables = new List<GameTableLogic>();
        for (int i = 1; i <= TableManager.MAX_TABLES; i++)
        {
            tables.Add(SitDown(i));
        }
        Assert.Equal(tables[0].TableGID, TableManager.Instance.CurrentTableGID);

        // The multitabling preview: a click on the third mini table makes it current.
        MultitablingPreviewView preview = new GameObject("Preview").AddComponent<MultitablingPreviewView>();
        MiniGameTableView third = preview.GetComponentsInChildren<MiniGameTableView>().First(view => view.Model != null && view.Model.TableGID == tables[2].TableGID);
        Lobby.Click(third, "_tableButton");
        Assert.Equal(tables[2].TableGID, TableManager.Instance.CurrentTableGID);
        Assert.Equal(tables[2].TableGID, _actionPanel.Model.TableGID);

        // A fifth table waits; the window offers the open ones; closing the first lets it in.
        Lobby.Click(ViewsManager.Instance.Configurator.PlayView.GetComponent<PlayView>(), "_quickPlay");
        TableCountLimitExceededWindowView limit = Lobby.WaitForWindow<TableCountLimitExceededWindowView>(null);
        Assert.Single(TableManager.Instance.GameTablesModel.TablesWaitingToOpen);
        Assert.Equal(tables[0].TableGID, limit.Model.TablesInfo[0].TableGID);
        Lobby.Field<TableToCloseComponent[]>(limit, "_tablesComponents")[0].CloseTableButton.onClick.Invoke();

        Assert.True(Lobby.Run(() => TableManager.Instance.GetGameTableLogic(tables[0].TableGID) == null
            && TableManager.Instance.GameTablesModel.Tables.Count == TableManager.MAX_TABLES
            && TableManager.Instance.GameTablesModel.TablesWaitingToOpen.Count == 0), "the waiting table did not open");
    }

    [Fact]
    public void ACloudChatPhraseIsSentAndShownAtTheTable()
    {
        LogIn();
        GameTableLogic table = SitDown();
        PlayerSlotLogic other = Lobby.Slots(table).First(slot => !slot.IsEmpty && slot.PlayerID != Hero(table).PlayerID);

        // A tap on another player's avatar opens the phrases for that player; one is sent.
        GameTableView view = TableManager.Instance.GetGameTableView(table.TableGID);
        Lobby.Click(view.GetSlotView(view.AbsoluteToRelativePosition(other.SlotID)), "_slotAvatarButton");
        Assert.Equal(other.SlotID, table.CloudChatSlotID.Value);
        GameTableCloudChatContainerView chat = Lobby.Field<GameTableCloudChatContainerView>(view, "_cloudChatContainer");
        chat.Controller.SendCloudChatMessage(CloudChatMessage.CLOUD_CHAT_HERO_NICE_HAND);
        Assert.Equal(-1, table.CloudChatSlotID.Value);

        // The table sends it back to everyone: shown as the hero's bubble to that player.
        Assert.True(Lobby.Run(() => chat.Model.SendedMessage == "NiceHand"), "the phrase did not come back");
        Assert.Equal(Hero(table).SlotID, chat.Model.MessageFromSlotID.Value);
        Assert.Equal(other.PlayerID, chat.Model.MessageToPlayerID);
    }

    [Fact]
    public void StandUpNextHandOnTheSettingsGamePageOnceTheTablesConnectionIsClosed()
    {
        LogIn();
        GameTableLogic table = SitDown();
        SettingsViewGamePage page = Lobby.OpenGamePage();
        ConnectionManager.Instance.GetTableConnection(table.TableGID).Close();
        Assert.True(Lobby.Run(() => ConnectionManager.Instance.GetTableConnection(table.TableGID) == null), "still connected");

        Lobby.Setting(page, "_anchor5").onClick.Invoke();
        Assert.True(page.Model.Data.LeaveTableNextHandToggledOn);
    }

    [Fact]
    public void TheHandStrengthMeterTurnedOnAndOffFromTheSettingsGamePage()
    {
        LogIn();
        GameTableLogic table = SitDown();
        SettingsViewGamePage page = Lobby.OpenGamePage();
        GameObject meter = Lobby.Field<GameObject>(_handStrengthMeter, "_hsmPanel");

        // Each click turns the stored setting over and the table's meter follows it.
        for (int i = 0; i < 2; i++)
        {
            bool on = !ClientSettingsService.Instance.HSMActive.Value;
            Lobby.Setting(page, "_anchor6").onClick.Invoke();
            Assert.Equal(on, ClientSettingsService.Instance.HSMActive.Value);
            Assert.True(PlayUntil(table, () => meter.activeSelf == on && (!on || table.HandStrengthMeterModel.Percentage.Value > 0)), "the meter is not " + (on ? "on" : "off"));
        }
    }
}
