/*
 * Drives the game's views, windows, loaders and timers inside a simulated engine loop, and checks
 * what each shows after model changes, frames or elapsed time. xUnit builds a new instance for
 * every test, so each test starts on a fresh device from ServerFixture, and Dispose resets
 * EngineLoop afterwards. Views come from Lobby.AddUnder, whose setup callback fills private fields
 * before the view is used. Lobby.Field and SetField read and write those fields by name.
 * Open-ended waits go through RunUntil, which fails after TIMEOUT simulated seconds; fixed waits
 * call EngineLoop.Run(null, seconds).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The view framework through src's own views and windows: a window follows its model, a list
/// view follows its ObservableList, WindowsManager stacks windows by priority and context.
/// </summary>
public class ViewFrameworkTests : IDisposable
{
    /// <summary>
    /// Upper bound, in simulated seconds, that RunUntil passes to EngineLoop.Run; a condition still
    /// false by then fails the test.
    /// </summary>
    private const float TIMEOUT = 5f;

    public ViewFrameworkTests()
    {
        ServerFixture.NewDevice();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    [Fact]
    public void TooManyTablesWindowFollowsItsTablesUntilItGetsAnotherModel()
    {
        var tables = new GameTableModel[5];
        var rows = new TableToCloseComponent[5];
        var model = new TableCountLimitExceededWindowModel();
        for (int i = 0; i < 5; i++)
        {
            tables[i] = Table(10 * (i + 1), 20 * (i + 1));
            rows[i] = new GameObject("Row" + i).AddComponent<TableToCloseComponent>();
            model.TablesInfo[i] = TableToCloseComponentInfo.GetTableInfo(tables[i]);
        }

        // The five rows are injected before the model is set, so the window pairs the TablesInfo
        // entries with rows by index.
        var window = Lobby.AddUnder<TableCountLimitExceededWindowView>(null, view => Lobby.SetField(view, "_tablesComponents", rows));
        window.Model = model;

        Assert.Equal("10/20", rows[0].Stakes.text);
        Assert.Equal("IDS_TEXAS_HOLDEM_LOW", GameTypeIds(rows[0]));

        // Edits made after binding must reach the rows. 1000/2000 shows as "1K/2K", and a
        // TournamentID of 7 turns row 1 into a tournament row with empty stakes.
        tables[4].SmallBlind.Value = 1000;
        tables[4].BigBlind.Value = 2000;
        tables[2].GameType.Value = GameType.POKER_OMAHA;
        tables[1].TournamentID.Value = 7;

        Assert.Equal("1K/2K", rows[4].Stakes.text);
        Assert.Equal("IDS_OMAHA_LOW", GameTypeIds(rows[2]));
        Assert.Equal("IDS_TOURNAMENT", GameTypeIds(rows[1]));
        Assert.Equal(string.Empty, rows[1].Stakes.text);

        // Another model unbinds the first: its tables no longer reach the rows.
        var other = new TableCountLimitExceededWindowModel();
        for (int i = 0; i < 5; i++)
        {
            other.TablesInfo[i] = TableToCloseComponentInfo.GetTableInfo(Table(5, 10));
        }

        window.Model = other;
        // tables[0] belongs to the old model; if it were still bound, row 0 would read "10/40"
        // instead of "5/10".
        tables[0].BigBlind.Value = 40;

        Assert.Equal("5/10", rows[0].Stakes.text);
    }

    [Fact]
    public void MissionCardsFollowTheMissionList()
    {
        // The list lives in the shared Singleton container, and one mission is added before the
        // view exists to check the first fill.
        ObservableList<MissionModel> missions = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList;
        missions.Add(Mission("win_hands", 0, 1, 5));

        var view = Lobby.AddUnder<MissionView>(null, v => v.gameObject.AddComponent<SwipeableView>());
        // One frame lets the view build its cards before the scroll content is read.
        EngineLoop.RunFrame();
        Transform content = Lobby.Field<ScrollRect>(view, "_scrollRect").content;

        Assert.Equal(1, content.childCount);
        Assert.Equal("1/5", Progress(content, 0));

        missions.Add(Mission("play_tables", 1, 0, 3));
        // Add and Update are checked without a frame: the card count and progress change at once,
        // and a 5/5 counter makes the claim button interactable.
        missions.Update(0, Mission("win_hands", 0, 5, 5));

        Assert.Equal(2, content.childCount);
        Assert.Equal("5/5", Progress(content, 0));
        Assert.True(Lobby.Field<Button>(content.GetChild(0).GetComponent<MissionCardView>(), "_claimButton").interactable);

        // Removal is checked after a frame; the former second mission, at 0/3, is then the only
        // card.
        missions.Remove(missions[0]);
        EngineLoop.RunFrame();

        Assert.Equal(1, content.childCount);
        Assert.Equal("0/3", Progress(content, 0));
    }

    [Fact]
    public void HigherPriorityWindowCoversTheOthersAndTheNextHighestFollowsItsClose()
    {
        WindowsManager manager = WindowsManager.Instance;
        MessageWindowView low = Window(WindowPriority.LOW);
        MessageWindowView high = Window(WindowPriority.HIGH);
        MessageWindowView normal = Window(WindowPriority.NORMAL);

        // Each show is awaited before the next one. The high window hides the low one, and the
        // normal window, shown later, stays hidden for a full second under it.
        manager.ShowWindow(low);
        RunUntil(() => Shown(low));
        manager.ShowWindow(high);
        RunUntil(() => Shown(high) && !Shown(low));
        manager.ShowWindow(normal);
        EngineLoop.Run(null, 1f);

        Assert.True(Shown(high));
        Assert.False(Shown(normal));

        // Closing destroys the window, and Unity's overloaded == makes a destroyed object equal
        // null. The next highest, normal, comes up while low stays hidden.
        high.CloseWindow();
        RunUntil(() => Shown(normal));

        Assert.True(high == null);
        Assert.False(Shown(low));
    }

    [Fact]
    public void TableWindowShowsOnlyInItsContextAndUnderGlobalWindows()
    {
        WindowsManager manager = WindowsManager.Instance;
        MessageWindowView tableWindow = Window(WindowPriority.HIGHEST);

        // A window tied to "T5" stays hidden and leaves IsWindowActive false until SwitchContext
        // makes "T5" current.
        manager.ShowWindow(tableWindow, "T5");
        EngineLoop.Run(null, 1f);
        Assert.False(Shown(tableWindow));
        Assert.False(manager.IsWindowActive);

        manager.SwitchContext("T5");
        RunUntil(() => Shown(tableWindow));

        // A global window covers the table window even at LOW against HIGHEST, and the table
        // window returns when the global one closes.
        MessageWindowView global = Window(WindowPriority.LOW);
        manager.ShowWindow(global);
        RunUntil(() => Shown(global) && !Shown(tableWindow));
        global.CloseWindow();
        RunUntil(() => Shown(tableWindow));

        // Leaving the context hides its window without destroying it; RemoveContext then destroys
        // it within one frame.
        manager.SwitchContext("CONTEXT_DASHBOARD");
        RunUntil(() => !Shown(tableWindow) && !manager.IsWindowActive);

        manager.RemoveContext("T5");
        EngineLoop.RunFrame();
        Assert.True(tableWindow == null);
    }

    [Fact]
    public void TheConnectionLoaderShownAgainWithinItsHidesDelayStaysOpen()
    {
        // The loader's count and state are static, and an earlier test may have left them set: they
        // start closed here, as on a new start.
        typeof(ConnectionLoaderService).GetField("_viewCounter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        typeof(ConnectionLoaderService).GetField("_connectionLoaderVisible", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

        // The loader is hidden and shown again 0.5 s later. After another 1.5 s it must still
        // exist, so a show within the hide delay keeps it open. The last hide must then destroy it
        // within TIMEOUT.
        ConnectionLoaderService.ShowConnectionLoader();
        ConnectionLoaderView loader = UnityEngine.Object.FindObjectOfType<ConnectionLoaderView>();
        ConnectionLoaderService.HideConnectionLoader();
        EngineLoop.Run(null, 0.5f);
        ConnectionLoaderService.ShowConnectionLoader();
        EngineLoop.Run(null, 1.5f);

        Assert.True(loader != null);
        ConnectionLoaderService.HideConnectionLoader();
        RunUntil(() => loader == null);
    }

    [Fact]
    public void TheOverlayShownDuringItsFadeOutStaysShown()
    {
        OverlayController overlay = new GameObject("Overlay").AddComponent<OverlayController>();
        // Alpha is read from the controller's own CanvasGroup; Show fades it up to 1.
        CanvasGroup canvasGroup = Lobby.Field<CanvasGroup>(overlay, "_canvasGroup");
        overlay.Show(null);
        RunUntil(() => canvasGroup.alpha >= 1f);

        // Hide gets one frame of fade-out before Show is called again. After 0.5 s the object must
        // be active and alpha exactly 1 again.
        overlay.Hide(null);
        EngineLoop.RunFrame();
        overlay.Show(null);
        EngineLoop.Run(null, 0.5f);

        Assert.True(overlay.gameObject.activeSelf);
        Assert.Equal(1f, canvasGroup.alpha);
    }

    [Fact]
    public void ABackgroundTimerReenabledMidCountdownStepsOnceAFrameAndStops()
    {
        var go = new GameObject("Timer");
        go.AddComponent<Image>();
        RunInBackgroundTimer timer = go.AddComponent<RunInBackgroundTimer>();
        int updates = 0;
        bool completed = false;
        // The countdown is 0.5 s, with an update and a completion callback. Disabling and
        // re-enabling mid-countdown must leave one running countdown: after updates is reset, a
        // single frame gives exactly one update.
        timer.StartTimer(0.5f, () => updates++, () => completed = true);
        go.SetActive(false);
        go.SetActive(true);

        updates = 0;
        EngineLoop.RunFrame();
        Assert.Equal(1, updates);

        // After StopTimer, a further second, past the 0.5 s total, must not reach the completion
        // callback.
        timer.StopTimer();
        EngineLoop.Run(null, 1f);
        Assert.False(completed);
    }

    [Fact]
    public void ACountdownRestartedByItsEndCallbackCountsAgain()
    {
        // The Timer type is found by name in the assembly that holds VisualLoader and driven
        // through reflection.
        Type type = typeof(VisualLoader).Assembly.GetType("Timer");
        Component timer = new GameObject("Timer").AddComponent(type);
        MethodInfo startCounting = type.GetMethod("StartCounting");
        int ends = 0;
        // The end callback restarts the countdown once, on its first call. A second end then comes
        // only if a restart from inside the callback counts again.
        Action onEnd = () =>
        {
            if (++ends == 1)
            {
                startCounting.Invoke(timer, new object[] { 0.2 });
            }
        };
        type.GetField("OnCountingEndAction").SetValue(timer, onEnd);

        startCounting.Invoke(timer, new object[] { 0.2 });

        RunUntil(() => ends == 2);
    }

    [Fact]
    public void ASlowSecondLoadShowsTheIndicatorAgainAndALoadReplacedMidwayNeverFinishes()
    {
        // _loadOnStart is cleared so loading starts only through the Load calls below.
        var loader = Lobby.AddUnder<SlowLoader>(null, l => Lobby.SetField(l, "_loadOnStart", false));
        int completed = 0;
        loader.Load(new AssetId { Bundle = "b", Asset = "first" }, () => completed++);
        RunUntil(() => completed == 1);

        // 0.2 s into the second load's 0.3 s, the indicator must be active again. The third load
        // replaces the second midway. After 1 s only "first" and "third" are loaded with two
        // completions, so the second neither records nor calls back.
        loader.Load(new AssetId { Bundle = "b", Asset = "second" }, () => completed++);
        EngineLoop.Run(null, 0.2f);
        Assert.True(Lobby.Field<CanvasGroup>(loader, "_loaderCanvasGroup").gameObject.activeSelf);
        loader.Load(new AssetId { Bundle = "b", Asset = "third" }, () => completed++);
        EngineLoop.Run(null, 1f);

        Assert.Equal(new[] { "first", "third" }, loader.Loaded);
        Assert.Equal(2, completed);
    }

    /// <summary>
    /// A loader whose asset takes 0.3 s to arrive.
    /// </summary>
    private class SlowLoader : VisualLoader
    {
        public readonly List<string> Loaded = new List<string>();

        protected override IEnumerator LoadAsset()
        {
            // The name is read before the wait, so the entry records what this run was started
            // for.
            string asset = _asset.Asset;
            yield return new WaitForSeconds(0.3f);
            Loaded.Add(asset);
            HideLoader();
            OnLoadComplete();
        }
    }

    [Fact]
    public void ClosingAGlobalWindowWhileTableWindowsComeBackDestroysItAndShowsTheTableWindow()
    {
        WindowsManager manager = WindowsManager.Instance;
        MessageWindowView tableWindow = Window(WindowPriority.NORMAL);
        MessageWindowView global = Window(WindowPriority.LOW);
        manager.SwitchContext("T5");
        manager.ShowWindow(tableWindow, "T5");
        manager.ShowWindow(global);
        RunUntil(() => Shown(global));
        manager.SetLocalWindowsActive(false);

        global.CloseWindow();
        manager.SetLocalWindowsActive(true);
        RunUntil(() => Shown(tableWindow));

        Assert.True(global == null);
    }

    [Fact]
    public void FriendsListAnchorsNewFriendsAtTheBottomAndScrollsAFriendToTheTop()
    {
        // Rows 50 high in the placeholder's 100-high viewport.
        PlayerList list = Lobby.AddUnder<PlayerList>(null, l =>
        {
            Lobby.Field<BuddyView>(l, "_itemPrefab").MinHeight = 50;
            // The BOTTOM_RIGHT anchor keeps the view at the bottom while rows are added.
            Lobby.SetField(l, "_anchorType", ScrollAnchorType.BOTTOM_RIGHT);
        });
        for (int i = 0; i < 5; i++)
        {
            list.AddItem(new BuddyModel { PlayerID = i });
        }

        // Five 50-high rows make 250 in a 100-high viewport, leaving 150 to scroll. The anchored
        // view sits at 0.
        Assert.Equal(0f, list.GetScrollValue());

        // The third row's top (100 of 250) meets the viewport's top: 100 of the 150 that scroll.
        list.MoveViewToItem(2);
        // 1 − 100/150 ≈ 0.333, compared to three decimals; the value counts up from the bottom.
        Assert.Equal(1f - 100f / 150f, list.GetScrollValue(), 3);
    }

    [Fact]
    public void NewsStopsCyclingWhenItsScrollViewIsDestroyed()
    {
        ScrollSnapRect news = Lobby.AddUnder<ScrollSnapRect>(null, null);
        int changes = 0;
        news.OnViewChanged += () => changes++;
        news.AddItem(new GameObject("News0").transform);
        news.AddItem(new GameObject("News1").transform);
        // With two items, 4.5 s plus one frame brings exactly one view change.
        EngineLoop.Skip(4.5f);
        EngineLoop.RunFrame();
        Assert.Equal(1, changes);

        // After the destroy, another 4.5 s must bring no change and no "[Exception]" in the
        // console output captured by Lobby.Console.
        UnityEngine.Object.Destroy(news.gameObject);
        EngineLoop.RunFrame();
        string log = Lobby.Console(() =>
        {
            EngineLoop.Skip(4.5f);
            EngineLoop.RunFrame();
        });

        Assert.Equal(1, changes);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void LocalizableTextKeepsItsKeysAffixAndFollowsItsCase()
    {
        LocalizableText text = new GameObject("Label").AddComponent<Text>().gameObject.AddComponent<LocalizableText>();
        // The "{+}" affix puts "+" before the translation, and the parameter follows after ", ".
        text.IDS = "{+}IDS_POKER_HAND_FOUR_OF_A_KIND";
        text.SetParameters(new List<string> { "Kings" });
        Assert.Equal("+Four of a kind, Kings", text.GetComponent<Text>().text);

        // Setting UpperCase re-renders at once and keeps the affix and the parameter, both
        // upper-cased.
        text.UpperCase = true;
        Assert.Equal("+FOUR OF A KIND, KINGS", text.GetComponent<Text>().text);
    }

    /// <summary>
    /// A Texas Hold'em table with the given blinds; the first test expects such a 10/20 table to
    /// read "IDS_TEXAS_HOLDEM_LOW".
    /// </summary>
    private static GameTableModel Table(long smallBlind, long bigBlind)
    {
        var table = new GameTableModel();
        table.GameType.Value = GameType.POKER_TEXAS;
        table.SmallBlind.Value = smallBlind;
        table.BigBlind.Value = bigBlind;
        return table;
    }

    private static string GameTypeIds(TableToCloseComponent row)
    {
        return row.GameType.GetComponentInChildren<LocalizableText>().IDS;
    }

    private static MissionModel Mission(string id, int slot, int counter, int target)
    {
        // Description reuses the id, and every mission is placed in the "active" group.
        return new MissionModel { ID = id, Slot = slot, Counter = counter, Target = target, Group = "active", Description = id };
    }

    private static string Progress(Transform content, int index)
    {
        return Lobby.Field<Text>(content.GetChild(index).GetComponent<MissionCardView>(), "_progress").text;
    }

    private static MessageWindowView Window(WindowPriority priority)
    {
        // The priority is written into the private field before the window is used, and the window
        // is placed under no parent.
        return Lobby.AddUnder<MessageWindowView>(null, window => Lobby.SetField(window, "_priority", priority));
    }

    /// <summary>
    /// Shown: the window's animation object is active and faded in.
    /// </summary>
    private static bool Shown(MessageWindowView window)
    {
        // A destroyed window equals null through Unity's ==, so it counts as not shown.
        if (window == null)
        {
            return false;
        }

        DefaultWindowAnimation animation = Lobby.Field<DefaultWindowAnimation>(window, "_windowAnimation");
        // Requiring alpha to be 1 keeps a window that is still fading in from counting as shown.
        return animation.gameObject.activeSelf && animation.GetComponent<CanvasGroup>().alpha >= 1f;
    }

    private static void RunUntil(Func<bool> condition)
    {
        // EngineLoop.Run reports whether the condition was met before the timeout; false fails the
        // test with "timed out".
        Assert.True(EngineLoop.Run(condition, TIMEOUT), "timed out");
    }
}
