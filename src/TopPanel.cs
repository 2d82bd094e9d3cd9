/*
 * Keeps the top bar of the UI in step with player, view, grind, mission, shop and offer state held
 * by several singletons. Awake wires button clicks and subscribes to their events, then calls most
 * handlers once so the bar shows current data; OnDestroy undoes the same subscriptions. The grind
 * area picks VIP, cash or arena data from the current view and table, and is redrawn by view,
 * table, VIP and grind events. A view change fades the canvas group out, swaps the layout for
 * dashboard or tables, and fades it back in.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TopPanel : MonoBehaviour
{
    /// <summary>
    /// Used for each half of a view change, so a full fade-out and fade-in takes 0.5 seconds.
    /// </summary>
    private const float FADE_DURATION = 0.25f;

    [SerializeField]
    private SpriteFromUrlDownloader _avatarImageDownloader;
    [SerializeField]
    private Button _avatarButton;
    [SerializeField]
    private Button _grindButton;
    [SerializeField]
    private Button _missionsButton;
    [SerializeField]
    private Button _addGamechipsButton;
    [SerializeField]
    private Button _addGoldButton;

    [SerializeField]
    private Button _gamechipsShopSmallButton;
    [SerializeField]
    private Button _goldShopSmallButton;
    [SerializeField]
    private Button _shopBigButton;

    [SerializeField]
    private Button _settingsButton;

    /// <summary>
    /// Shown only while the first-time sub offer is ready to collect, the same check that reroutes
    /// the gamechips shop buttons.
    /// </summary>
    [SerializeField]
    private Image _specialOfferActive;

    [SerializeField]
    private AnimatedCounter _gamechipsAnimatedCounter;
    [SerializeField]
    private AnimatedCounter _goldAnimatedCounter;
	//Grind
    [SerializeField]
    private Text _grindLevel;
    [SerializeField]
    private Image _grindIcon;
    [SerializeField]
    private Image _grindProgress;
    //Mission
    [SerializeField]
    private Text _missionCounter;
    [SerializeField]
    private GameObject _missionPanel;
    //Prize
    [SerializeField]
    private Sprite _vipSprite;
    [SerializeField]
    private GameObject _vipPanel;
    [SerializeField]
    private Sprite _cashGrindSprite;
    [SerializeField]
    private Sprite _arenaGrindSprite;
    [SerializeField]
    private Text _vipCounter;

    /// <summary>
    /// Background, dashboard buttons and shop-button parents are toggled or used as re-parent
    /// targets in OnViewChanged's fade callback.
    /// </summary>
    [SerializeField]
    private Image _background;
    [SerializeField]
    private RectTransform _dashboardShopBigButtonParent;
    [SerializeField]
    private RectTransform _gameShopBigButtonParent;
    [SerializeField]
    private RectTransform _dashboardButtonsParent;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    public void Awake()
    {
        // Hidden at start; UpdateGrindPanel and UpdateMissions further down show them again only
        // when there is something to claim.
        _missionPanel.gameObject.SetActive(false);
        _vipPanel.gameObject.SetActive(false);

		_avatarButton.onClick.AddListener(OnAvatarClick);
		_grindButton.onClick.AddListener(OnGrindClick);
        _missionsButton.onClick.AddListener(OnMissionsClick);

        // Three buttons share OpenGamechipsShop and two share OpenGoldShop; OnDestroy must remove
        // each pairing the same way.
        _addGamechipsButton.onClick.AddListener(OpenGamechipsShop);
        _addGoldButton.onClick.AddListener(OpenGoldShop);

        _gamechipsShopSmallButton.onClick.AddListener(OpenGamechipsShop);
        _goldShopSmallButton.onClick.AddListener(OpenGoldShop);
        _shopBigButton.onClick.AddListener(OpenGamechipsShop);
        _settingsButton.onClick.AddListener(OnSettingsClick);

        // Disabled until the mission list is read below or reports an add or remove. Updates alone
        // never re-enable it.
        _missionsButton.interactable = false;
        // Stays hidden until FirstTimeSubOfferDataChange, called at the end of Awake, reads the
        // real offer state.
        _specialOfferActive.gameObject.SetActive(false);

        Singleton<PlayerManager>.Instance.OurPlayerID.AddListener(OnOurPlayerIdValueChange, true);
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.AddListener(OnPlayerMoneyValueChange, true);
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.AddListener(OnPlayerGoldValueChange, true);
		
        Singleton<ViewsManager>.Instance.OnViewChanged += OnViewChanged;
        // Called directly so the layout matches the view already open, not only the next one; this
        // also runs the fade and a grind redraw.
        OnViewChanged(Singleton<ViewsManager>.Instance.CurrentViewType);
		
        Singleton<VIPManager>.Instance.OnVIPStatusUpdate += OnVipStatusUpdate;
        OnVipStatusUpdate(Singleton<VIPManager>.Instance.VipStatus);
        
        Singleton<GrindManager>.Instance.OnCashGrindChanged += OnCashGrindUpdate;
        Singleton<GrindManager>.Instance.OnCashGrindPointsAdded += OnCashGrindPointsAdded;
        // The arena event is bound straight to UpdateGrindPanel, which the language allows only
        // because that event passes no arguments.
        Singleton<GrindManager>.Instance.OnJackpotArenaGrindChanged += UpdateGrindPanel;


        Singleton<TableManager>.Instance.OnCurrentTableGIDChanged += OnCurrentTableChanged;
        // Explicit first draw, since none of the grind or table events may fire before the panel
        // is visible.
        UpdateGrindPanel();
	
        Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemAdded += OnMissionAdded;
        Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemUpdated += OnMissionUpdated;
        Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemRemoved += OnMissionRemoved;
        UpdateMissions();
        // Unlike ItemUpdated, the add and remove handlers also recalculate this, so both calls are
        // needed here.
        ActiveMissionButton();
        
        Singleton<SpecialOfferManager>.Instance.OnFirstTimeSubOfferReady += FirstTimeSubOfferDataChange;
        FirstTimeSubOfferDataChange();

        Singleton<ShopService>.Instance.OnShopReady += OnShopReady;
        OnShopReady();
    }

    public void OnDestroy()
    {
        // Each singleton is checked on its own before unsubscribing, so a singleton already gone
        // at teardown does not stop the others from being cleaned up.
        if (Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OurPlayerID.RemoveListener(OnOurPlayerIdValueChange);
            Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.RemoveListener(OnPlayerMoneyValueChange);
            Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.RemoveListener(OnPlayerGoldValueChange);
        }

		// Button references are serialized fields on this object and are unhooked without a null
		// check.
		_avatarButton.onClick.RemoveListener(OnAvatarClick);
        _grindButton.onClick.RemoveListener(OnGrindClick);
		_missionsButton.onClick.RemoveListener(OnMissionsClick);
		
        _addGamechipsButton.onClick.RemoveListener(OpenGamechipsShop);
        _addGoldButton.onClick.RemoveListener(OpenGoldShop);

        _gamechipsShopSmallButton.onClick.RemoveListener(OpenGamechipsShop);
        _goldShopSmallButton.onClick.RemoveListener(OpenGoldShop);
        _shopBigButton.onClick.RemoveListener(OpenGamechipsShop);
        _settingsButton.onClick.RemoveListener(OnSettingsClick);
		
        if (Singleton<ViewsManager>.Instance != null)
        {
            Singleton<ViewsManager>.Instance.OnViewChanged -= OnViewChanged;
        }
		
        if (Singleton<VIPManager>.Instance != null)
        {
            Singleton<VIPManager>.Instance.OnVIPStatusUpdate -= OnVipStatusUpdate;
        }


        if (Singleton<GrindManager>.Instance != null)
        {
            Singleton<GrindManager>.Instance.OnCashGrindChanged -= OnCashGrindUpdate;
            Singleton<GrindManager>.Instance.OnCashGrindPointsAdded -= OnCashGrindPointsAdded;
            Singleton<GrindManager>.Instance.OnJackpotArenaGrindChanged  -= UpdateGrindPanel;

        }

        if (Singleton<TableManager>.Instance != null)
        {
            Singleton<TableManager>.Instance.OnCurrentTableGIDChanged -= OnCurrentTableChanged;
        }

        if (Singleton<DashboardModelsContainer>.Instance != null)
        {
            Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemAdded -= OnMissionAdded;
            Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemUpdated -= OnMissionUpdated;
            Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemRemoved -= OnMissionRemoved;
        }

        if (Singleton<ShopService>.Instance != null)
        {
            Singleton<ShopService>.Instance.OnShopReady -= OnShopReady;
        }

        if (Singleton<SpecialOfferManager>.Instance != null)
        {
            Singleton<SpecialOfferManager>.Instance.OnFirstTimeSubOfferReady -= FirstTimeSubOfferDataChange;
        }
    }

    private void FirstTimeSubOfferDataChange()
    {
        // Reads the offer state on each event rather than caching it, so the badge always reflects
        // the manager at that moment.
        _specialOfferActive.gameObject.SetActive(Singleton<SpecialOfferManager>.Instance.IsFirstTimeSubOfferActiveReadyToCollect());
    }

    private void OnShopReady()
    {
        // One readiness flag gates all five shop entry points together; avatar, grind, missions
        // and settings buttons are not affected.
        bool isShopReady = Singleton<ShopService>.Instance.IsShopReadyToShow();
        _addGamechipsButton.interactable = isShopReady;
        _addGoldButton.interactable = isShopReady;
        _gamechipsShopSmallButton.interactable = isShopReady;
        _goldShopSmallButton.interactable = isShopReady;
        _shopBigButton.interactable = isShopReady;
    }

    /// <summary>
    /// Selects which progress source and icon the grind area shows; see GetGrindType for how one is
    /// chosen.
    /// </summary>
    private enum GrindType
    {
        VIP,
        CASH,
        ARENA
    }

    /// <summary>
    /// Defaults of level "1", progress 0 and no prizes remain when the chosen source has no data.
    /// Example VIP: CurrentLevel 2, Points 30, PointRequired 120 gives text "3" and fill 0.25. Any
    /// exception is logged instead of thrown, so a failing redraw does not escape into whichever
    /// event raised it.
    /// </summary>
    private void UpdateGrindPanel()
    {
        try
        {
            GrindType grindType = GetGrindType();

            string grindLevel = "1";
            float grindProgress = 0f;
            int prizes = 0;
            switch (grindType)
            {
                case GrindType.VIP:
                    _grindIcon.sprite = _vipSprite;
                    VIPProgramInfo vipStatus = Singleton<VIPManager>.Instance.VipStatus;
                    if(vipStatus != null)
                    {
                        bool vipCompleted = Singleton<VIPManager>.Instance.IsCompleted();
                        grindLevel = (vipStatus.CurrentLevel + 1).ToString();
                        // A completed program forces a full bar instead of using the points ratio.
                        grindProgress = vipCompleted ? 1f : ((float)vipStatus.Points / (float)vipStatus.PointRequired);
                        prizes = Singleton<VIPManager>.Instance.GetPrizesToClaim();
                    }
                    break;
                case GrindType.CASH:
                    _grindIcon.sprite = _cashGrindSprite;
                    if (Singleton<GrindManager>.Instance.CashGrind != null)
                    {
                        grindLevel = (Singleton<GrindManager>.Instance.CashGrind.GetCurrentLevel() + 1).ToString();
                        grindProgress = Singleton<GrindManager>.Instance.CashGrind.GetCurrentLevelProgress();
                        prizes = Singleton<GrindManager>.Instance.CashGrind.GetPrizesToClaim();
                    }
                    break;
                case GrindType.ARENA:
                    _grindIcon.sprite = _arenaGrindSprite;
                    if (Singleton<GrindManager>.Instance.JackpotArenaGrind != null)
                    {
                        grindLevel = (Singleton<GrindManager>.Instance.JackpotArenaGrind.GetCurrentMilestone() + 1).ToString();
                        // The milestone percent is on a 0 to 100 scale; dividing turns 45 into a
                        // fill of 0.45.
                        grindProgress = Singleton<GrindManager>.Instance.JackpotArenaGrind.GetCurrentMilestonePercent() / 100f;
                        prizes = Singleton<GrindManager>.Instance.JackpotArenaGrind.GetPrizesToClaim();
                    }
                    break;
            }

            _grindLevel.text = grindLevel;
            _grindProgress.fillAmount = grindProgress;
            // The prize badge and its counter serve whichever grind type is active, not only VIP.
            bool isActive = prizes > 0;
            _vipPanel.gameObject.SetActive(isActive);
			// The counter text is written even when the badge is hidden, so it is already correct
			// if the badge reappears.
			_vipCounter.text = prizes.ToString();
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private void OnMissionAdded(MissionModel model)
    {
        UpdateMissions();
        ActiveMissionButton();
    }

    /// <summary>
    /// Updates refresh only the claim counter; the missions button keeps whatever interactable
    /// state the last add or remove gave it.
    /// </summary>
    private void OnMissionUpdated(int index, MissionModel model)
    {
        UpdateMissions();
    }

    private void OnMissionRemoved(MissionModel model)
    {
        UpdateMissions();
        ActiveMissionButton();
    }

    /// <summary>
    /// The badge shows the number of missions ready to claim and hides at zero; a missing container
    /// or model counts as zero.
    /// </summary>
    private void UpdateMissions()
    {
        int missionCount = 0;
        if(Singleton<DashboardModelsContainer>.Instance != null && Singleton<DashboardModelsContainer>.Instance.MissionsModel != null)
        {
            missionCount = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionsReadyToClaim;
        }

        _missionCounter.text = missionCount.ToString();
        _missionPanel.gameObject.SetActive(missionCount > 0);
    }

    /// <summary>
    /// Enabled when the list holds any mission, whether or not any are claimable.
    /// </summary>
    private void ActiveMissionButton()
    {
        _missionsButton.interactable = Singleton<DashboardModelsContainer>.Instance != null &&
            Singleton<DashboardModelsContainer>.Instance.MissionsModel != null &&
            Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Count > 0;
    }

    /// <summary>
    /// Event arguments are ignored; the panel rereads everything from the managers.
    /// </summary>
    private void OnCashGrindPointsAdded(string tableGID, CashGrindStatus cashGrindStatus, bool levelUp)
    {
        UpdateGrindPanel();
    }


    private void OnCashGrindUpdate(CashGrind grind)
    {
        UpdateGrindPanel();
    }

    private void OnVipStatusUpdate(VIPProgramInfo info)
    {
        UpdateGrindPanel();
    }

    private void OnCurrentTableChanged(string gid)
    {
        UpdateGrindPanel();
    }

    /// <summary>
    /// DOKill stops any fade still running, so with rapid view changes only the latest fade-out
    /// completes and applies its layout. UpdateGrindPanel runs at once, not after the fade, and
    /// reads the view type from ViewsManager rather than from this argument.
    /// </summary>
    private void OnViewChanged(ViewsManager.ViewType viewType)
    {
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(0, FADE_DURATION).OnComplete(() =>
        {
            // For a view that is neither DASHBOARD nor TABLES, the shop button moves under the
            // game parent, which is then inactive, and the dashboard buttons and background are
            // hidden too, leaving the big shop button out of sight.
            _shopBigButton.transform.SetParent(viewType == ViewsManager.ViewType.DASHBOARD ? _dashboardShopBigButtonParent : _gameShopBigButtonParent);
            _dashboardButtonsParent.gameObject.SetActive(viewType == ViewsManager.ViewType.DASHBOARD);
            _gameShopBigButtonParent.gameObject.SetActive(viewType == ViewsManager.ViewType.TABLES);
            _background.gameObject.SetActive(viewType == ViewsManager.ViewType.DASHBOARD);
            _canvasGroup.DOFade(1, FADE_DURATION);
        });
        UpdateGrindPanel();
    }

    private void OnAvatarClick()
    {
        Singleton<ViewsManager>.Instance.ShowProfileView(0);
    }

    private void OnGrindClick()
    {
        // Uses the same GetGrindType as the panel, so a click opens the view that matches the icon
        // currently shown.
        switch(GetGrindType())
        {
            case GrindType.VIP:
                Singleton<ViewsManager>.Instance.ShowProfileView(ProfileViewTab.VIP_BENEFITS);
                break;
            case GrindType.CASH:
                Singleton<ViewsManager>.Instance.ShowCashGrindCollectionView(Singleton<GrindManager>.Instance.CashGrind.GetCurrentMilestone());
                break;
            case GrindType.ARENA:
                Singleton<ViewsManager>.Instance.ShowArenaGrindCollectionView(Singleton<GrindManager>.Instance.JackpotArenaGrind.GetCurrentMilestone());
                break;
        }
    }

    private void OnMissionsClick()
    {
        Singleton<ViewsManager>.Instance.ShowMissionsView();
    }

    private void OpenGamechipsShop()
    {
        // Same check as the special offer badge: while that offer is ready to collect, the
        // gamechips buttons open the special offer category instead.
        if(Singleton<SpecialOfferManager>.Instance.IsFirstTimeSubOfferActiveReadyToCollect())
        {
            // Each shop call is passed the same "top_panel" string as its first argument.
            Singleton<ViewsManager>.Instance.ShowShopView("top_panel", ShopModel.ShopCategory.SPECIAL_OFFER);
        }
        else
        {
            Singleton<ViewsManager>.Instance.ShowGamechipsShop("top_panel");
        }
    }

    private void OpenGoldShop()
    {
        Singleton<ViewsManager>.Instance.ShowGoldShop("top_panel");
    }

    private void OnSettingsClick()
    {
        Singleton<ViewsManager>.Instance.ShowSettingsView();
    }

    private void OnPlayerMoneyValueChange(long money)
    {
        // Only the target value is set; showing the change is left to the counter component.
        _gamechipsAnimatedCounter.TargetValue = money;
    }

    private void OnPlayerGoldValueChange(int gold)
    {
        _goldAnimatedCounter.TargetValue = gold;
    }

    private void OnOurPlayerIdValueChange(int id)
    {
		// Each id change starts a new request, and the avatar URL changes only when its callback
		// arrives.
		Singleton<PlayerManager>.Instance.RequestBasicPlayerInfoAsync(id, (BasicPlayerInfo info) =>
        {
            _avatarImageDownloader.URL = info.AvatarURL;
        });
    }
	
    /// <summary>
    /// CASH requires the TABLES view and a current table that is a cash table; a table flagged both
    /// cash and arena still gives CASH. Any other case, including no current table or a table that
    /// is neither, falls back to VIP.
    /// </summary>
    private GrindType GetGrindType()
    {
        GameTableLogic curTable = Singleton<TableManager>.Instance.GetGameTableLogic(Singleton<TableManager>.Instance.CurrentTableGID);
        ViewsManager.ViewType currentViewType = Singleton<ViewsManager>.Instance.CurrentViewType;

        if (currentViewType == ViewsManager.ViewType.TABLES && curTable != null && (curTable.IsCashTable || curTable.IsJackpotArena))
        {
            if(curTable.IsCashTable)
            {
                return GrindType.CASH;
            }

            return GrindType.ARENA;
        }

        return GrindType.VIP;
    }
}
