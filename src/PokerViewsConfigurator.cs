/*
 * Clones the assigned view prefabs, names each clone and registers the clones with ScrollSnap
 * containers, then reports the dashboard's root views for a bottom menu. Each Instantiate result
 * replaces the field that held the original, so from then on every field refers to the live clone.
 * InitializeDashboardScrollSnap and InitializeDownwardScrollSnap register views with AddView
 * before calling Initialize. Only after the dashboard call does GetRootViews hand out clones
 * rather than the objects first assigned.
 */
using UnityEngine;

public class PokerViewsConfigurator : MonoBehaviour
{
    public SwipeableView NewsView;
    public SwipeableView PlayView;
    public SwipeableView ChooseStakesSubView;
    public SwipeableView ChooseArenaSubView;
    public SwipeableView TournamentsView;
    public SwipeableView TournamentsListView;
    public SwipeableView CareerView;
    public SwipeableView ShopView;
    public SwipeableView ArenaGrindCollectionView;
    public SwipeableView CashGrindCollectionView;
    public SwipeableView MissionView;
    public SwipeableView SettingsView;

    [SerializeField]
    private Sprite _newsIcon;
    [SerializeField]
    private Sprite _playIcon;
    [SerializeField]
    private Sprite _tournamentIcon;
    [SerializeField]
    private Sprite _careerIcon;

    public void InitializeTablesScrollSnap(ScrollSnap snap)
    {
        snap.Initialize();
    }

    /// <summary>
    /// Registers seven views. Each one is passed with three further slots that hold other views or
    /// null. Calling this a second time would clone the current clones rather than the original
    /// prefabs.
    /// </summary>
    public void InitializeDashboardScrollSnap(ScrollSnap snap)
    {
        NewsView = Instantiate(NewsView);
        NewsView.ViewName = "news";
        PlayView = Instantiate(PlayView);
        PlayView.ViewName = "play";
        TournamentsView = Instantiate(TournamentsView);
        TournamentsView.ViewName = "tournaments";
        CareerView = Instantiate(CareerView);
        CareerView.ViewName = "career";
        // The model is attached only when the clone carries a CareerView component. Otherwise the
        // view is still registered, just without a model.
        CareerView careerView = CareerView.GetComponent<CareerView>();
        if (careerView != null)
        {
            careerView.Model = Singleton<DashboardModelsContainer>.Instance.CareerModel;
        }
        ChooseStakesSubView = Instantiate(ChooseStakesSubView);
        ChooseStakesSubView.ViewName = "chooseStakes";
        ChooseArenaSubView = Instantiate(ChooseArenaSubView);
        ChooseArenaSubView.ViewName = "chooseArena";
        TournamentsListView = Instantiate(TournamentsListView);
        TournamentsListView.ViewName = "tournamentsList";
        // Every view passed here as an argument has already been replaced by its clone, so the
        // links point at live instances.
        snap.AddView(NewsView, CareerView, null, null);
        snap.AddView(PlayView, null, TournamentsView, null);
        snap.AddView(TournamentsView, PlayView, CareerView, null);
        snap.AddView(CareerView, TournamentsView, NewsView, null);
        snap.AddView(ChooseStakesSubView, null, TournamentsView, PlayView);
        snap.AddView(ChooseArenaSubView, null, TournamentsView, PlayView);
        snap.AddView(TournamentsListView, PlayView, CareerView, TournamentsView);
        // Initialize runs after all AddView calls, so the snap starts with the full set of views.
        snap.Initialize();

        // Play is the view shown first, with no transition.
        snap.GoToViewImmediately(PlayView);
    }

    /// <summary>
    /// Registers five views with every extra slot null, so none of these views is linked to
    /// another.
    /// </summary>
    public void InitializeDownwardScrollSnap(ScrollSnap snap)
    {
        ShopView = Instantiate(ShopView);
        ShopView.ViewName = "shop";
        ArenaGrindCollectionView = Instantiate(ArenaGrindCollectionView);
        ArenaGrindCollectionView.ViewName = "arenaGrindCollection";
        CashGrindCollectionView = Instantiate(CashGrindCollectionView);
        CashGrindCollectionView.ViewName = "cashGrindCollection";
        MissionView = Instantiate(MissionView);
        MissionView.ViewName = "mission";
        SettingsView = Instantiate(SettingsView);
        SettingsView.ViewName = "settings";

        SettingsView settingsView = SettingsView.GetComponent<SettingsView>();
        if (settingsView != null)
        {
            settingsView.Model = Singleton<DashboardModelsContainer>.Instance.SettingsModel;

            // The handler is added only when a SettingsView component is found. From then on, each
            // table GID change is copied into the shared settings model.
            Singleton<TableManager>.Instance.OnCurrentTableGIDChanged += (value) =>
            {
                Singleton<DashboardModelsContainer>.Instance.SettingsModel.CurrentTableGID = value;
            };
        }
        snap.AddView(ShopView, null, null, null);
        snap.AddView(ArenaGrindCollectionView, null, null, null);
        snap.AddView(CashGrindCollectionView, null, null, null);
        snap.AddView(MissionView, null, null, null);
        snap.AddView(SettingsView, null, null, null);

        snap.Initialize();
    }

    /// <summary>
    /// Bundles what the bottom menu needs for one root view: the view, a string key for its label,
    /// an icon and a button colour.
    /// </summary>
    public struct RootViewData
    {
        public SwipeableView RootView;
        public string RootViewIDS;
        public Sprite Icon;
        public BottomMenuButton.ButtonColor MenuButtonColor;
    }

    /// <summary>
    /// Returns the current field values. Before InitializeDashboardScrollSnap, those are the
    /// objects first assigned rather than clones.
    /// </summary>
    public RootViewData[] GetRootViews()
    {
        RootViewData news = new RootViewData
        {
            RootView = NewsView,
            RootViewIDS = "IDS_MOBILE_NEWS",
            Icon = _newsIcon,
            MenuButtonColor = BottomMenuButton.ButtonColor.RED
        };
        RootViewData play = new RootViewData
        {
            RootView = PlayView,
            RootViewIDS = Singleton<ABTestManager>.Instance.IsInGroup("unity_lobby_button", "play") ? "IDS_MOBILE_PLAY" : "IDS_MOBILE_LOBBY",
            Icon = _playIcon,
            MenuButtonColor = BottomMenuButton.ButtonColor.BLUE
        };
        RootViewData tournament = new RootViewData
        {
            RootView = TournamentsView,
            RootViewIDS = "IDS_MOBILE_TOURNAMENT",  
            Icon = _tournamentIcon,
            MenuButtonColor = BottomMenuButton.ButtonColor.BLUE
        };
        RootViewData career = new RootViewData
        {
            RootView = CareerView,
            RootViewIDS = "IDS_MOBILE_CAREER",
            Icon = _careerIcon,
            MenuButtonColor = BottomMenuButton.ButtonColor.BLUE
        };
        // Callers receive the views in this order, not in the order they were built. News comes
        // last and is the only RED button.
        return new RootViewData[] { play, tournament, career, news };
    }
}
