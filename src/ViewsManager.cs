/*
 * Switches the app between the dashboard and the table screens and drives two scroll snaps. One
 * holds dashboard views; the downward one holds overlays such as shop, settings and missions.
 * SetViewType swaps the background and cross-fades the dashboard and tables canvases, and
 * SetCanvasState performs each fade. The _dashboardScrollSnapActive and _downwardScrollSnapActive
 * flags record which snap is open. GoBack, the Escape handler and GetCurrentViewName read them,
 * and listeners learn of changes through OnViewChanged and the two active-state actions. Start
 * hooks the snaps' back events and enters the dashboard.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class ViewsManager : Singleton<ViewsManager>
{
    private const float CANVAS_FADE_DURATION = 0.25f;

    public enum ViewType
    {
        NONE,
        DASHBOARD,
        TABLES
    }

    public Action<ViewType> OnViewChanged;
    public Action<bool> OnDashboardScrollSnapActive;
    public Action<bool> OnDownwardScrollSnapActive;

    [SerializeField] private ScrollSnap _dashboardScrollSnap;
    [SerializeField] private ScrollSnap _downwardScrollSnap;

    [SerializeField] private Image _background;
    [SerializeField] private Sprite _dashboardBackgroundSprite;
    [SerializeField] private Sprite _tablesBackgroundSprite;
    [SerializeField] private Canvas _dashboardCanvas;
    [SerializeField] private Canvas _dashboardScrollCanvas;
    [SerializeField] private Canvas _tablesCanvas;
    [SerializeField] private Canvas _downwardScrollCanvas;
    [SerializeField] private Canvas _backButtonsCanvas;

    [SerializeField] private CanvasScaler _topPanelCanvasScaler;
    [SerializeField] private CanvasScaler _dashboardCanvasScaler;
    [SerializeField] private CanvasScaler _notificationCanvasScaler;

    [SerializeField] private PokerViewsConfigurator _configurator;

    private ViewType _viewType;
    private bool _dashboardScrollSnapActive;
    private bool _downwardScrollSnapActive;
    private SwipeableView _viewToShow;

    /// <summary>
    /// Set-only. ShowDashboard opens this view once instead of the play view, then clears it.
    /// </summary>
    public SwipeableView ViewToShow { set { _viewToShow = value; } }
    public ViewType CurrentViewType { get { return _viewType; } }

    public PokerViewsConfigurator Configurator { get { return _configurator; } }

    public bool IsDashboardScrollSnapActive { get { return _dashboardScrollSnapActive; } }

    public bool IsDownwardScrollSnapActive { get { return _downwardScrollSnapActive; } }

    private void InitializeScrollSnaps()
    {
        _configurator.InitializeDashboardScrollSnap(_dashboardScrollSnap);
        _configurator.InitializeDownwardScrollSnap(_downwardScrollSnap);
    }

    public void CloseScrollSnapOnTable()
    {
        // Only closes snaps while on the table screen; on the dashboard this call does nothing.
        if (CurrentViewType == ViewType.TABLES)
            CloseActiveScrollSnap();
    }

    public void CloseActiveScrollSnap()
    {
        if (_dashboardScrollSnapActive)
            SetDashboardScrollSnapState(false);
        if (_downwardScrollSnapActive)
            SetDownwardScrollSnapState(false);
    }

    public ScrollSnap GetDashboardScrollSnap()
    {
        return _dashboardScrollSnap;
    }

    public void ShowDashboard()
    {
        SetViewType(ViewType.DASHBOARD);
        // A view queued through ViewToShow wins; otherwise the play view opens at once.
        _dashboardScrollSnap.GoToViewImmediately(_viewToShow != null ? _viewToShow : _configurator.PlayView);
        _viewToShow = null;
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreateMainLobbyScreenEvent());
    }
    public void ShowTables()
    {
        SetViewType(ViewType.TABLES);
    }

    public void ShowNewsView()
    {
        ShowDashboardView(_configurator.NewsView);
    }
    public void ShowPlayView()
    {
        ShowDashboardView(_configurator.PlayView);
    }
    public void ShowProfileView(ObservableList<Buddy> BuddiesList, PlayersPanelType panelType, int playerID)
    {
        // The career view is told which players panel to open before it is shown.
        _configurator.CareerView.GetComponent<CareerView>().OpenPlayersPanel(BuddiesList, panelType,playerID);
        ShowDashboardView(_configurator.CareerView);
    }
    public void ShowChooseStakesSubView()
    {
        ShowDashboardView(_configurator.ChooseStakesSubView);
    }
    public void ShowChooseArenaSubView()
    {
        ShowDashboardView(_configurator.ChooseArenaSubView);
        // The tutorial window appears each time this view opens until its got-it button sets the
        // setting to true.
        if (!Singleton<ClientSettingsService>.Instance.OpenedJackpotArenaTutorial.Value)
        {
            MessageWindowView openTutorialWindow = Singleton<WindowViewFactory>.Instance.CreateMessageWindow(LocalizationManager.GetText("IDS_MOBILE_JACKPOT_ARENA_TUTORIAL_HEADER"), LocalizationManager.GetText("IDS_MOBILE_JACKPOT_ARENA_TUTORIAL_DESCRIPTION"));
            openTutorialWindow.AddButton(LocalizationManager.GetText("IDS_MOBILE_GOT_IT"), MessageWindowView.ButtonColor.BLUE, () => { Singleton<ClientSettingsService>.Instance.OpenedJackpotArenaTutorial.Value = true; });
            Singleton<WindowsManager>.Instance.ShowWindow(openTutorialWindow);
        }
    }
    public void ShowTournamentsView()
    {
        ShowDashboardView(_configurator.TournamentsView);
    }
    public void ShowTournamentListView(TournamentsFilterType filterType = TournamentsFilterType.NONE, int tournamentId = -1)
    {
        // The filter, the tournament to select and a reset MainTournamentId of -1 are set first.
        // Update runs when assigned, so the list is refreshed before it is shown.
        TournamentListModel tournamentListModel = Singleton<DashboardModelsContainer>.Instance.TournamentListModel;
        tournamentListModel.Filter = filterType;
        tournamentListModel.TournamentIdToSelect = tournamentId;
        tournamentListModel.MainTournamentId = -1;
        if (tournamentListModel.Update != null)
            tournamentListModel.Update();
        ShowDashboardView(_configurator.TournamentsListView);
    }
    public void ShowProfileView(int page = 0)
    {
        // Checked before navigating: true only when the career view is already current, and passed
        // on to SelectPage.
        bool areFriendsVisibleOnProfile = _dashboardScrollSnap.GetCurrentView() == _configurator.CareerView;
        Singleton<DashboardModelsContainer>.Instance.CareerModel.SelectPage(page, areFriendsVisibleOnProfile);
        ShowDashboardView(_configurator.CareerView);
    }
    public void ShowArenaGrindCollectionView(int level)
    {
        // The level is set before showing, so the view opens with it.
        Singleton<DashboardModelsContainer>.Instance.ArenaGrindCollectionModel.Level.Value = level;
        ShowDownwardView(_configurator.ArenaGrindCollectionView);
    }
    public void ShowCashGrindCollectionView(int level)
    {
        Singleton<DashboardModelsContainer>.Instance.CashGrindCollectionModel.Level.Value = level;
        ShowDownwardView(_configurator.CashGrindCollectionView);
    }

    public void ShowGamechipsShop(string source)
    {
        ShowShopView(source, ShopModel.ShopCategory.GAMECHIPS);
    }
    public void ShowGoldShop(string source)
    {
        ShowShopView(source, ShopModel.ShopCategory.GOLD);
    }
    public void ShowShopView(string source, ShopModel.ShopCategory shopCategory = ShopModel.ShopCategory.SPECIAL_OFFER)
    {
        // An active first-time offer replaces any requested category with SPECIAL_OFFER.
        if (Singleton<SpecialOfferManager>.Instance.FirstTimeOfferAcive)
            shopCategory = ShopModel.ShopCategory.SPECIAL_OFFER;

        Singleton<DashboardModelsContainer>.Instance.ShopModel.ActiveShopType.ForceValue = shopCategory;
        ShowDownwardView(_configurator.ShopView);
        // The analytics name is gold for GOLD, gamechips for GAMECHIPS, and special_offer for any
        // other category. The VIP value sent is CurrentLevel plus one.
        string shopType = shopCategory == ShopModel.ShopCategory.GOLD ? "gold" : shopCategory == ShopModel.ShopCategory.GAMECHIPS ? "gamechips" : "special_offer";
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFShop>.Instance.CreateShopOpenEvent(source, shopType, "none", Singleton<VIPManager>.Instance.VipStatus.CurrentLevel + 1));
    }

    public void ShowSettingsView()
    {
        SettingsModel settingsModel = Singleton<DashboardModelsContainer>.Instance.SettingsModel;
        int page = settingsModel.SelectedPage;
        // Page 3 is forced while at a table, and a stored page 3 falls back to 0 elsewhere. For
        // example, page 1 at a table gives 3, and page 3 on the dashboard gives 0.
        if (CurrentViewType == ViewType.TABLES)
            page = 3;
        else if (settingsModel.SelectedPage == 3)
            page = 0;
        // OnPageSelect is raised only when the page actually changes.
        if (settingsModel.SelectedPage != page)
        {
            settingsModel.SelectedPage = page;
            if (settingsModel.OnPageSelect != null)
                settingsModel.OnPageSelect(settingsModel.SelectedPage, false);
        }
        ShowDownwardView(_configurator.SettingsView);
    }

    public void ShowMissionsView()
    {
        ShowDownwardView(_configurator.MissionView);
    }

    public void GoBack()
    {
        // The downward snap is checked first, so Back acts on it when both snaps are open.
        if (_downwardScrollSnapActive)
            _downwardScrollSnap.GoBack();
        else if (_dashboardScrollSnapActive)
            _dashboardScrollSnap.GoBack();
    }

    public void ShowDashboardView(SwipeableView view)
    {
        // While the downward snap is animating, the dashboard snap navigates without either active
        // flag being changed.
        if (_downwardScrollSnap.DuringAnimation)
        {
            _dashboardScrollSnap.GoToView(view, _viewType == ViewType.TABLES, true, true);
        }
        else
        {
            // Fades only when the dashboard snap was closed. For example, opening from the table
            // screen fades in, while moving between open dashboard views does not.
            bool useFade = !_dashboardScrollSnapActive;
            SetDashboardScrollSnapState(true);
            SetDownwardScrollSnapState(false);
            _dashboardScrollSnap.GoToView(view, _viewType == ViewType.TABLES, useFade, false);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _dashboardScrollSnap.OnMoveToNoneView -= OnDashboardScrollSnapBack;
        _downwardScrollSnap.OnMoveToNoneView -= OnDownwardScrollSnapBack;
        // The singleton can be null at this point, so it is checked before the listener is
        // removed.
        if (Singleton<NewsItemFactory>.Instance != null)
        {
            Singleton<NewsItemFactory>.Instance.NewsCount.RemoveListener(UpdateNews);
        }
    }

    /// <summary>
    /// Reports the topmost UI: an active window first, then the downward view, then the dashboard
    /// view. Empty when none is open.
    /// </summary>
    public string GetCurrentViewName()
    {
        if (Singleton<WindowsManager>.Instance.IsWindowActive)
        {
            return "window";
        }
        if (_downwardScrollSnapActive)
        {
            return _downwardScrollSnap.GetCurrentView().ViewName;
        }

        if (_dashboardScrollSnapActive)
        {
            return _dashboardScrollSnap.GetCurrentView().ViewName;
        }

        return string.Empty;
    }

    private void Start()
    {
        _dashboardScrollSnap.OnMoveToNoneView += OnDashboardScrollSnapBack;
        _downwardScrollSnap.OnMoveToNoneView += OnDownwardScrollSnapBack;
        // The downward snap moves only vertically, can go back past its root (which closes it
        // through OnMoveToNoneView), and always fades.
        _downwardScrollSnap.HorizontalSwipeEnabled = false;
        _downwardScrollSnap.CanBackFromRootView = true;
        _downwardScrollSnap.UseFade = true;

        InitializeScrollSnaps();
        // _viewType starts as NONE, so this call is never treated as the same type, and the full
        // dashboard setup runs.
        SetViewType(ViewType.DASHBOARD);
        _backButtonsCanvas.gameObject.SetActive(true);

        Singleton<NewsItemFactory>.Instance.NewsCount.AddListener(UpdateNews, true);

        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreateMainLobbyScreenEvent());
    }

    private void Update()
    {
        // Unity reports the Android back button as Escape, so this also handles hardware back.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Singleton<WindowsManager>.Instance.IsWindowActive)
            {
                Singleton<WindowsManager>.Instance.BackButtonClicked();
                return;
            }

            bool isQuitDialog = false;
            if (!_downwardScrollSnapActive)
            {
                // A quit prompt appears only at the dashboard snap's root with back-from-root
                // disabled, which SetDashboardScrollSnapState sets whenever the view type is not
                // TABLES.
                if (_viewType == ViewType.DASHBOARD && _dashboardScrollSnapActive && !_dashboardScrollSnap.CanBackFromRootView && _dashboardScrollSnap.IsCurrentViewRoot())
                {
                    isQuitDialog = true;
                }

                // At a table with no dashboard snap open, Escape offers to close the current
                // table. It returns either way, even if no table logic is found.
                if (_viewType == ViewType.TABLES && !_dashboardScrollSnapActive)
                {
                    string gid = Singleton<TableManager>.Instance.CurrentTableGID;
                    GameTableLogic gametableLogic = Singleton<TableManager>.Instance.GetGameTableLogic(gid);
                    if (gametableLogic != null)
                    {
                        ShowCloseTable(gid);
                    }
                    return;
                }
            }

            if (isQuitDialog)
            {
                MessageWindowView view = Singleton<WindowViewFactory>.Instance.CreateMessageWindow(LocalizationManager.GetText("IDS_MOBILE_QUIT_APPLICATION_WINDOW_TITLE"), LocalizationManager.GetText("IDS_MOBILE_QUIT_APPLICATION_WINDOW_CONFIRM"));
                view.AddButton(LocalizationManager.GetText("IDS_YES"), MessageWindowView.ButtonColor.BLUE, Application.Quit);
                view.AddButton(LocalizationManager.GetText("IDS_NO"), MessageWindowView.ButtonColor.BLUE, null);
                Singleton<WindowsManager>.Instance.ShowWindow(view);
            }
            else
            {
                GoBack();
            }
        }
    }

    private void SetViewType(ViewType viewType)
    {
        // The downward snap is closed on every call, even when the type does not change. The
        // remaining steps run only on a real change.
        bool sameType = _viewType == viewType;
        _viewType = viewType;
        SetDownwardScrollSnapState(false);
        if (!sameType)
        {
            if (_viewType == ViewType.DASHBOARD)
            {
                Singleton<GUIController>.Instance.ShowMainMenu();
                _background.sprite = _dashboardBackgroundSprite;
            }
            else if (_viewType == ViewType.TABLES)
            {
                Singleton<GUIController>.Instance.ShowTablesView();
                _background.sprite = _tablesBackgroundSprite;
                Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreateEnterTableEvent());
            }

            // Entering the dashboard fades tables out, then fades the dashboard in and opens its
            // snap. Entering tables closes the dashboard snap at once, then fades the dashboard
            // out and the tables in.
            if (_viewType == ViewType.DASHBOARD)
            {
                SetCanvasState(_tablesCanvas, false).OnComplete(() =>
                {
                    SetCanvasState(_dashboardCanvas, true);
                    SetDashboardScrollSnapState(true);
                });
            }
            else
            {
                SetDashboardScrollSnapState(false);
                SetCanvasState(_dashboardCanvas, false).OnComplete(() =>
                {
                    SetCanvasState(_tablesCanvas, true);
                });
            }

            // The scroll canvas sits just below the dashboard canvas on the dashboard and just
            // above it at tables. For example, dashboard order 10 gives 9 or 11.
            _dashboardScrollCanvas.sortingOrder = _dashboardCanvas.sortingOrder + (viewType == ViewType.DASHBOARD ? -1 : 1);
            _dashboardScrollSnap.HorizontalSwipeEnabled = viewType == ViewType.DASHBOARD;

            if (OnViewChanged != null)
                OnViewChanged(viewType);
        }
    }

    /// <summary>
    /// Needs a CanvasGroup on the canvas. A fading-out canvas keeps blocking raycasts until the
    /// fade ends. The returned sequence lets callers chain OnComplete.
    /// </summary>
    private Tween SetCanvasState(Canvas canvas, bool active)
    {
        CanvasGroup group = canvas.GetComponent<CanvasGroup>();
        if (!canvas.gameObject.activeSelf && active)
            canvas.gameObject.SetActive(true);
        // Killing without completing drops the previous fade's OnComplete, so an older fade cannot
        // deactivate the canvas afterwards.
        group.DOKill();
        Sequence sequence = DOTween.Sequence();
        sequence.Append(group.DOFade(active ? 1 : 0, CANVAS_FADE_DURATION).OnComplete(() =>
        {
            group.blocksRaycasts = active;
            canvas.gameObject.SetActive(active);
        }));
        return sequence;
    }

    private void SetDashboardScrollSnapState(bool active)
    {
        _dashboardScrollSnapActive = active;
        _dashboardScrollSnap.enabled = active;
        // Fading and going back past the root are on only at the tables screen, where leaving the
        // root triggers OnDashboardScrollSnapBack and closes the snap.
        _dashboardScrollSnap.UseFade = _viewType == ViewType.TABLES;
        _dashboardScrollSnap.CanBackFromRootView = _viewType == ViewType.TABLES;
        SetCanvasState(_dashboardScrollCanvas, active);
        if (OnDashboardScrollSnapActive != null)
            OnDashboardScrollSnapActive(active);
    }

    private void SetDownwardScrollSnapState(bool active)
    {
        _downwardScrollSnapActive = active;
        _downwardScrollSnap.enabled = active;
        SetCanvasState(_downwardScrollCanvas, active);

        if (OnDownwardScrollSnapActive != null)
            OnDownwardScrollSnapActive(active);
    }

    private void OnDashboardScrollSnapBack()
    {
        // At the tables screen, moving past the root closes the dashboard snap; on the dashboard
        // it stays open.
        if (_viewType == ViewType.TABLES)
            SetDashboardScrollSnapState(false);
    }

    private void OnDownwardScrollSnapBack()
    {
        // Re-enables the dashboard snap that ShowDownwardView only disabled while on the
        // dashboard.
        if (_viewType == ViewType.DASHBOARD)
            _dashboardScrollSnap.enabled = true;
        SetDownwardScrollSnapState(false);
    }

    private void ShowDownwardView(SwipeableView view)
    {
        // Read before any state changes, so the view fades in only when the dashboard snap was
        // closed.
        bool useFade = !_dashboardScrollSnapActive;
        // On the dashboard, the snap is disabled but left visible under the overlay. At a table,
        // it is closed fully.
        if (_viewType == ViewType.DASHBOARD)
            _dashboardScrollSnap.enabled = false;
        else
            SetDashboardScrollSnapState(false);
        SetDownwardScrollSnapState(true);
        _downwardScrollSnap.GoToView(view, true, useFade, false);
    }

    private void UpdateNews(int newsCount)
    {
        // With no news the news view cannot be shown, and if it is current on the dashboard, the
        // play view replaces it.
        _configurator.NewsView.CanShow = newsCount > 0;
        if (newsCount <= 0 && CurrentViewType == ViewType.DASHBOARD && _dashboardScrollSnap.GetCurrentView() == Configurator.NewsView)
            ShowPlayView();
    }

    private void ShowCloseTable(string tableGID)
    {
        IWindow window = Singleton<WindowViewFactory>.Instance.CreateCloseTableWindow(tableGID);
        Singleton<WindowsManager>.Instance.ShowWindow(window, tableGID);
    }


}
