using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The lobby's jobs after login, from the program's start against the server stand-in: the
/// dashboard, quick play and the stakes chooser, driven through the views' components.
/// </summary>
[Collection("Server")]
public class DashboardTests
{
    public DashboardTests()
    {
        Lobby.NewDevice();
    }

    [Fact]
    public void TheDashboardShowsThePlayViewTheBottomMenuAndThePlayersMoney()
    {
        Lobby.LogInGuest();
        ViewsManager views = ViewsManager.Instance;

        Assert.Equal(ViewsManager.ViewType.DASHBOARD, views.CurrentViewType);
        Assert.True(Lobby.Run(() => views.IsDashboardScrollSnapActive), "the dashboard snap is not active");
        Assert.Equal("play", views.GetCurrentViewName());
        // The play view's stake buttons are open once the lobby's stakes have arrived.
        PlayView play = views.Configurator.PlayView.GetComponent<PlayView>();
        Assert.True(Lobby.Find<Button>(play, "_playHoldem").interactable);
        // The bottom menu: play first, news last.
        PokerViewsConfigurator.RootViewData[] menu = views.Configurator.GetRootViews();
        Assert.Equal(new[] { "play", "tournaments", "career", "news" }, menu.Select(item => item.RootView.ViewName));
        Assert.Equal(BottomMenuButton.ButtonColor.RED, menu[3].MenuButtonColor);

        // The top panel, as the game scene holds it: the player's chips, gold and level, and the missions button.
        Assert.True(Lobby.Run(() => DashboardModelsContainer.Instance.MissionsModel.MissionList.Count > 0), "no missions");
        TopPanel top = new GameObject("TopPanel").AddComponent<TopPanel>();
        Assert.True(Lobby.Find<Button>(top, "_missionsButton").interactable);
        PlayerInfoMoney money = PlayerManager.Instance.OurPlayerInfoMoney;
        Text chips = Lobby.Find<Text>(top, "_gamechipsAnimatedCounter");
        Assert.True(Lobby.Run(() => chips.text == Utilities.FormatMoneyDelimiter(money.Gamechips.Value)), "chips shown: " + chips.text);
        Assert.Equal(Utilities.FormatMoneyDelimiter(money.Gold.Value), Lobby.Find<Text>(top, "_goldAnimatedCounter").text);
        Assert.Equal((VIPManager.Instance.VipStatus == null ? 1 : VIPManager.Instance.VipStatus.CurrentLevel + 1).ToString(), Lobby.Find<Text>(top, "_grindLevel").text);
    }

    [Fact]
    public void QuickPlayOpensATableAtTheDefaultStake()
    {
        Lobby.LogInGuest();
        PlayView play = ViewsManager.Instance.Configurator.PlayView.GetComponent<PlayView>();

        Lobby.Click(play, "_quickPlay");

        GameTableLogic table = Lobby.WaitForTable();
        int stakeId = StakesUtilities.GetDefaultStakesId(GameType.UNDEFINED);
        Assert.Equal(DashboardModelsContainer.Instance.TablesSummaryModel.StakesConfigs[stakeId].BigBlind, table.BigBlind);
        Assert.Equal(GameType.POKER_TEXAS, table.GameType);
        Assert.True(Lobby.Run(() => ViewsManager.Instance.CurrentViewType == ViewsManager.ViewType.TABLES));
    }

    [Fact]
    public void TheStakesChooserOpensWithTheGamesStakesAndItsDefaultTableSeatsThePlayerInAChosenSeat()
    {
        Lobby.LogInGuest();
        // The player's stakes: Omaha 25/50, Hold'em 5/10, not chosen automatically.
        ClientSettingsService.Instance.StakesOmaha.Value = 2;
        ClientSettingsService.Instance.StakesHoldem.Value = 1;
        ClientSettingsService.Instance.AutoStakes.Value = false;
        PlayView play = ViewsManager.Instance.Configurator.PlayView.GetComponent<PlayView>();

        Lobby.Click(play, "_playOmaha");

        ChooseStakesModel chooser = DashboardModelsContainer.Instance.ChooseStakeModel;
        Assert.True(Lobby.Run(() => ViewsManager.Instance.GetCurrentViewName() == "chooseStakes"), "the chooser is not shown");
        Assert.Equal(GameType.POKER_OMAHA, chooser.GameType);
        Assert.Equal(2, chooser.Stakes);
        Assert.Equal(new[] { 10L, 50L }, chooser.StakesConfigs.Values.Select(c => c.BigBlind).OrderBy(b => b));
        Assert.Equal(PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value, chooser.Bankroll);

        Lobby.Click(play, "_playHoldem");
        Assert.Equal(GameType.POKER_TEXAS, chooser.GameType);
        Assert.Equal(4, chooser.StakesConfigs.Count);
        Assert.Equal(1, chooser.Stakes);
        Assert.False(chooser.AutoStakes);
        // The wide Omaha button opens Omaha's stakes too.
        Lobby.Click(play, "_playOmahaWide");
        Assert.Equal(GameType.POKER_OMAHA, chooser.GameType);
        Lobby.Click(play, "_playHoldem");

        // The chooser's table: the default stake of its game, on the tables screen.
        Lobby.AddTablesScreen();
        StakesUtilities.OpenDefaultStakesTable(chooser.GameType);
        GameTableLogic table = Lobby.WaitForTable();
        Assert.Equal((GameType.POKER_TEXAS, 10L), (table.GameType, table.BigBlind));
        BuyInWindowView first = Lobby.WaitForWindow<BuyInWindowView>();
        // The tables screen shows the windows of the current table's context.
        Assert.True(Lobby.Run(() => Lobby.Field<IWindow>(WindowsManager.Instance, "_currentWindow") == (IWindow)first), "the table's window is not shown: ");
        first.OnBackAction();
        Assert.True(Lobby.Run(() => !table.IsHeroOnTable() && Lobby.Slots(table).Any(slot => slot.IsEmpty) && Lobby.Window<BuyInWindowView>() == null), "no free seat");

        // The player picks a free seat: its sit button reserves it, the buy-in seats the player there.
        int seat = Lobby.Slots(table).First(slot => slot.IsEmpty).SlotID;
        GameTablePlayerSlotView slotView = Lobby.SlotView(table, seat);
        Assert.True(Lobby.Run(() => slotView.CurrentState == SlotState.SIT_DOWN), "the seat shows " + slotView.CurrentState);
        Lobby.Click(slotView, "_sitButton");
        BuyInWindowView buyIn = Lobby.WaitForWindow<BuyInWindowView>(null, first);
        Lobby.Click(buyIn, "_playButton");
        Assert.True(Lobby.Run(() => table.IsHeroOnTable()), "the player was not seated");
        Assert.Equal(seat, table.HeroSlotIndex);
    }
}

/// <summary>Helpers of the job tests: the program's start with a guest, the views' components.</summary>
public static class Lobby
{
    public const float TIMEOUT = 15f;

    public static void NewDevice()
    {
        ServerFixture.NewDevice();
        LoginManager.GuestTransferTargetLoginType = LoginType.None;
    }

    /// <summary>The program's start: the scene "GameMobile" as the example registers it.</summary>
    public static void Start()
    {
        SceneManager.RegisterScene(Program.SCENE_NAME, Program.BuildScene);
        SceneManager.LoadScene(Program.SCENE_NAME);
    }

    /// <summary>
    /// Starts the program, logs in a new guest and waits for the lobby (money, settings, stakes); the
    /// dashboard is the game scene's ViewsManager (made at its first use where the scene would hold it).
    /// </summary>
    public static void LogInGuest()
    {
        Start();
        Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<ChooseLoginMethodView>() != null), "no login view");
        EngineLoop.RunFrame();
        Click(UnityEngine.Object.FindObjectOfType<ChooseLoginMethodView>(), "_guestButton");
        Assert.True(Run(Ready), "the guest did not reach the lobby");
        ViewsManager views = ViewsManager.Instance;
        Assert.True(Run(() => views.IsDashboardScrollSnapActive), "the dashboard is not shown");

        // The window prefabs' chip sprites and table slots, as the prefabs hold them.
        WindowViewFactory factory = WindowViewFactory.Instance;
        Sprite chip = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        SetField(Field<BuyInWindowView>(factory, "_buyInWindowView"), "_gamechipsSprites", new[] { chip, chip, chip });
        SetField(Field<TableCountLimitExceededWindowView>(factory, "_tableCountLimitExceededWindowView"), "_tablesComponents",
            Enumerable.Range(0, 5).Select(i => new GameObject("Table" + i).AddComponent<TableToCloseComponent>()).ToArray());
    }

    /// <summary>The lobby connection accepted, the money, the settings and the stakes in.</summary>
    public static bool Ready()
    {
        ConnectionManager connections = UnityEngine.Object.FindObjectOfType<ConnectionManager>();
        return connections != null && connections.VirtualLobbyConnection != null && connections.VirtualLobbyConnection.IsAccepted
            && PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value > 0
            && Field<bool>(ClientSettingsService.Instance, "_initializedFromServer")
            && DashboardModelsContainer.Instance.TablesSummaryModel.StakesConfigs.Count > 0
            && UnityEngine.Object.FindObjectOfType<VIPManager>() != null;
    }

    public static bool Run(Func<bool> until, float timeout = TIMEOUT)
    {
        return EngineLoop.Run(until, timeout);
    }

    /// <summary>The first (or only) table, once it is open.</summary>
    public static GameTableLogic WaitForTable(int count = 1)
    {
        TableManager tables = TableManager.Instance;
        Assert.True(Run(() => tables.GameTablesModel.Tables.Count >= count), "no table opened");
        return tables.GetGameTableLogic(tables.GameTablesModel.Tables[count - 1].TableGID.Value);
    }

    /// <summary>An open window of type T (of the table's context, or the lobby's).</summary>
    public static T WaitForWindow<T>(string context = null, T other = null) where T : Component
    {
        T window = null;
        Assert.True(Run(() => (window = Window<T>(other, context)) != null), typeof(T).Name + " was not shown");
        EngineLoop.RunFrame();
        return window;
    }

    /// <summary>An open window by its type's name (for the views src keeps internal).</summary>
    public static Component WaitForWindow(string typeName, Component other = null)
    {
        Transform container = Field<Transform>(WindowsManager.Instance, "_viewContainer");
        Component window = null;
        Assert.True(Run(() => (window = container.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.GetType().Name == typeName && c != other)) != null), typeName + " was not shown");
        EngineLoop.RunFrame();
        return window;
    }

    public static T Window<T>(T other = null, string context = null) where T : Component
    {
        Transform container = Field<Transform>(WindowsManager.Instance, "_viewContainer");
        return container.GetComponentsInChildren<T>(true).FirstOrDefault(window => window != other
            && (context == null || !(window is BuyInWindowView buyIn) || buyIn.Model != null && buyIn.Model.TableGID == context));
    }

    public static GameTablePlayerSlotView SlotView(GameTableLogic table, int seat)
    {
        GameTableView view = null;
        Assert.True(Run(() => (view = TableManager.Instance.GetGameTableView(table.TableGID)) != null), "no table view");
        return view.GetSlotView(view.AbsoluteToRelativePosition(seat));
    }

    /// <summary>The component T on the view's child named after the view's field.</summary>
    public static T Find<T>(Component view, string name) where T : Component
    {
        T found = view.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject.name == name);
        Assert.True(found != null, view.GetType().Name + " has no " + typeof(T).Name + " " + name);
        return found;
    }

    public static void Click(Component view, string button)
    {
        Find<Button>(view, button).onClick.Invoke();
    }

    /// <summary>The table's seats.</summary>
    public static IEnumerable<PlayerSlotLogic> Slots(GameTableLogic table)
    {
        return Enumerable.Range(0, table.SlotCount).Select(table.GetPlayerSlotLogic);
    }

    public static T Field<T>(object target, string name)
    {
        return (T)FieldInfo(target, name).GetValue(target);
    }

    public static void SetField(object target, string name, object value)
    {
        FieldInfo(target, name).SetValue(target, value);
    }

    private static FieldInfo FieldInfo(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                return field;
            }
        }
        throw new ArgumentException(name);
    }

    /// <summary>A view made as its prefab under a parent: its fields set before it wakes.</summary>
    public static T AddUnder<T>(Transform parent, Action<T> setUp) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        T component = go.AddComponent<T>();
        setUp?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>The tables screen as the game scene holds it: the strip of tables, the action panel (with its chip icons), the meter.</summary>
    public static TablesView AddTablesScreen()
    {
        TablesView tables = new GameObject("TablesView").AddComponent<TablesView>();
        AddUnder<GameActionPanelView>(tables.transform, panel => SetField(panel, "_gamechipsMappings", new System.Collections.Generic.List<GameActionPanelView.GamechipsMapping>
            { new GameActionPanelView.GamechipsMapping { Value = 100 }, new GameActionPanelView.GamechipsMapping { Value = 1000000 } }));
        AddUnder<HandStrengthMeterMobileView>(tables.transform, null);
        return tables;
    }

    /// <summary>The button of the settings page's setting at the anchor.</summary>
    public static Button Setting(Component page, string anchor)
    {
        return Field<Transform>(page, anchor).GetComponentInChildren<SettingButton>(true).GetComponent<Button>();
    }

    /// <summary>
    /// The settings' game page (as the settings view's prefab holds it) shown at the current table
    /// through the top panel's settings button, with the model the settings view gives it there.
    /// </summary>
    public static SettingsViewGamePage OpenGamePage()
    {
        // The top panel (as the game scene holds it): its settings button at a table shows the game page.
        TopPanel top = UnityEngine.Object.FindObjectOfType<TopPanel>() ?? new GameObject("TopPanel").AddComponent<TopPanel>();
        EngineLoop.RunFrame();
        Click(top, "_settingsButton");
        SwipeableView page = Field<SwipeableView>(ViewsManager.Instance.Configurator.SettingsView.GetComponent<SettingsView>(), "_gameSettingsPage");
        Assert.True(Run(() => page.gameObject.activeInHierarchy), "the settings' game page is not shown");
        EngineLoop.RunFrame();
        Assert.Equal(TableManager.Instance.CurrentTableGID, page.GetComponent<SettingsViewGamePage>().Model.TableGID);
        return page.GetComponent<SettingsViewGamePage>();
    }

    /// <summary>What the program writes to the console while the action runs (Application.OpenURL's lines).</summary>
    public static string Console(Action action)
    {
        TextWriter original = System.Console.Out;
        var captured = new StringWriter();
        System.Console.SetOut(captured);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(original);
        }
        return captured.ToString();
    }
}
