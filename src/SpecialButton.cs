/*
 * Drives one dashboard button that shows whichever special action has priority: the guest connect
 * action, the progressive bonus, the first-time offer, the first-time sub-offer or the shop, or
 * the arena tutorial on the "chooseArena" view. Offer, shop, bonus and scroll-snap events flip
 * IsActive flags in a list of SpecialButtonData and then call UpdateButton. UpdateButton picks the
 * first active entry and sets its icon and label. It hides the whole object when no entry is
 * chosen, or when the entry needs the shop and the shop is not ready. A click runs the chosen
 * entry's Action.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SpecialButton : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private LocalizableText _label;

    [SerializeField]
    private Sprite _connectIcon;
    [SerializeField]
    private Sprite _firstTimeOfferIcon;
    [SerializeField]
    private Sprite _progressiveBonusIcon;
    [SerializeField]
    private Sprite _firstTimeSubOfferIcon;
    [SerializeField]
    private Sprite _grinderCaseIcon;
    [SerializeField]
    private Sprite _shopIcon;
    [SerializeField]
    Sprite _tutorialIcon;

    [SerializeField]
    private Button _button;

    private List<SpecialButtonData> _buttons = new List<SpecialButtonData>();
    private SpecialButtonData _activeButton = null;

    void Start()
    {
        Initialize();
        // Must follow Initialize, because Find returns null on an empty list. The connect entry is
        // active only for a guest login.
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.CONNECT_PROFILE).IsActive = Singleton<LocalClientSettingsService>.Instance.LastLoginType == LoginType.Guest;
        Singleton<SpecialOfferManager>.Instance.OnFirstTimeOfferReady += FirstTimeOfferReady;
        Singleton<SpecialOfferManager>.Instance.OnFirstTimeSubOfferReady += FirstTimeSubOfferReady;
        Singleton<SpecialOfferManager>.Instance.OnFirstTimeSubOfferFinished += FirstTimeSubOfferFinished;
        Singleton<ShopService>.Instance.OnShopReady += UpdateShopButton;
        Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().OnMoveToNextView += UpdateView;
        Singleton<DashboardModelsContainer>.Instance.ProgressiveBonusModel.BonusReady.AddListener(ProgressiveBonusStatusChanged, true);
        // Applies the current bonus state at once; UpdateButton then picks the first entry to
        // show.
        ProgressiveBonusStatusChanged(Singleton<DashboardModelsContainer>.Instance.ProgressiveBonusModel.BonusReady.Value);
        UpdateButton();
        _button.onClick.AddListener(OnClickButton);
    }

    void OnDestroy()
    {
        // Each singleton is checked for null before its handlers are removed.
        if (Singleton<SpecialOfferManager>.Instance != null)
        {
            Singleton<SpecialOfferManager>.Instance.OnFirstTimeOfferReady -= FirstTimeOfferReady;
            Singleton<SpecialOfferManager>.Instance.OnFirstTimeSubOfferReady -= FirstTimeSubOfferReady;
            Singleton<SpecialOfferManager>.Instance.OnFirstTimeSubOfferFinished -= FirstTimeSubOfferFinished;
        }

        if (Singleton<DashboardModelsContainer>.Instance != null)
        {
            Singleton<DashboardModelsContainer>.Instance.ProgressiveBonusModel.BonusReady.RemoveListener(ProgressiveBonusStatusChanged);
        }

        if(Singleton<ShopService>.Instance != null)
        {
            Singleton<ShopService>.Instance.OnShopReady -= UpdateShopButton;
        }

        if(Singleton<ViewsManager>.Instance != null)
        {
            Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().OnMoveToNextView -= UpdateView;
        }

        _button.onClick.RemoveListener(OnClickButton);
    }

    void Initialize()
    {
        // List order is the priority used by UpdateButton, because Find returns the first active
        // entry. The shop entry starts active, so the shop button shows when no entry above it is
        // active.
        _buttons.Add(new SpecialButtonData() { ActionType = SpecialButtonActions.CONNECT_PROFILE, IconImage = _connectIcon, IDS = "IDS_MOBILE_SPECIAL_BUTTON_CONNECT", IsActive = false, Action = OnConnectClick, ShopNecessary = false });
        _buttons.Add(new SpecialButtonData() { ActionType = SpecialButtonActions.PROGRESSIVE_BONUS, IconImage = _progressiveBonusIcon, IDS = "IDS_MOBILE_SPECIAL_BUTTON_PROGRESSIVE_BONUS", IsActive = false, Action = OnProgressiveBonusClick, ShopNecessary = true });
        _buttons.Add(new SpecialButtonData() { ActionType = SpecialButtonActions.FIRST_TIME_OFFER, IconImage = _firstTimeOfferIcon, IDS = "IDS_MOBILE_SPECIAL_BUTTON_FTO", IsActive = false, Action = OnFirstTimeOfferClick, ShopNecessary = true });
        _buttons.Add(new SpecialButtonData() { ActionType = SpecialButtonActions.FIRST_TIME_SUB_OFFER, IconImage = _firstTimeSubOfferIcon, IDS = "IDS_MOBILE_SPECIAL_BUTTON_SUBFTO", IsActive = false, Action = OnFirstTimeOfferClick, ShopNecessary = true });
        _buttons.Add(new SpecialButtonData() { ActionType = SpecialButtonActions.SHOP, IconImage = _shopIcon, IDS = "IDS_MOBILE_SPECIAL_BUTTON_SHOP", IsActive = true, Action = OnShopClick, ShopNecessary = true });
        _buttons.Add(new SpecialButtonData() { ActionType = SpecialButtonActions.JACKPOT_ARENA_TUTORIAL, IconImage = _tutorialIcon, IDS = "IDS_MOBILE_ARENA_HOW_TO_PLAY", IsActive = false, Action = OnTutorialClick, ShopNecessary = false });
    }
    void UpdateView()
    {
        var specialButtonIsCorrect = false;
        // On the "chooseArena" view the tutorial entry is forced even though its IsActive is
        // false. On any other view the normal priority choice runs.
        if (Singleton<ViewsManager>.Instance.GetCurrentViewName() == "chooseArena")
        {
            _activeButton = _buttons.Find((x) => x.ActionType == SpecialButtonActions.JACKPOT_ARENA_TUTORIAL);
            specialButtonIsCorrect = true;
        }
        UpdateButton(specialButtonIsCorrect);
    }
    void UpdateShopButton()
    {
        UpdateButton();
    }
    void UpdateButton(bool specialButtonIsCorrect = false)
    {
        // For example, a guest with a ready bonus gets the connect entry, which needs no shop. A
        // non-guest with a ready bonus gets the progressive bonus entry, which shows only if
        // IsShopReadyToShow returns true.
        if (!specialButtonIsCorrect)
            _activeButton = _buttons.Find((x) => x.IsActive);
        gameObject.SetActive(_activeButton != null && (!_activeButton.ShopNecessary || (_activeButton.ShopNecessary && Singleton<ShopService>.Instance.IsShopReadyToShow())));
        if (_activeButton != null)
        {
            _icon.sprite = _activeButton.IconImage;
            _icon.SetNativeSize();
            _label.IDS = _activeButton.IDS;
        }
    }
    void OnClickButton()
    {
        if (_activeButton != null && _activeButton.Action != null)
            _activeButton.Action();
    }

    void ProgressiveBonusStatusChanged(bool value)
    {
        // The bonus entry follows the BonusReady value, whether true or false.
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.PROGRESSIVE_BONUS).IsActive = value;
        UpdateButton();
    }

    void FirstTimeOfferReady()
    {
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.FIRST_TIME_OFFER).IsActive = true;
        UpdateButton();
    }
    void FirstTimeSubOfferReady()
    {
        // The sub-offer replaces the first-time offer, so this handler leaves only one of the two
        // active.
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.FIRST_TIME_OFFER).IsActive = false;
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.FIRST_TIME_SUB_OFFER).IsActive = true;
        UpdateButton();
    }
    void FirstTimeSubOfferFinished()
    {
        // Finishing the sub-offer clears both offer entries, so the choice falls back to the next
        // active entry in the list.
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.FIRST_TIME_OFFER).IsActive = false;
        _buttons.Find((x) => x.ActionType == SpecialButtonActions.FIRST_TIME_SUB_OFFER).IsActive = false;
        UpdateButton();
    }

    void OnTutorialClick()
    {
        // Shows a message window with the tutorial header and description and one button whose
        // callback does nothing more.
        var window = Singleton<WindowViewFactory>.Instance.CreateMessageWindow(LocalizationManager.GetText("IDS_MOBILE_JACKPOT_ARENA_TUTORIAL_HEADER"), LocalizationManager.GetText("IDS_MOBILE_JACKPOT_ARENA_TUTORIAL_DESCRIPTION"));
        window.AddButton(LocalizationManager.GetText("IDS_MOBILE_GOT_IT"), MessageWindowView.ButtonColor.BLUE, () =>
        {
            return;
        });
        Singleton<WindowsManager>.Instance.ShowWindow(window);
    }
    void OnConnectClick()
    {
        // The connect entry logs the guest out.
        Singleton<LoginManager>.Instance.LogOut();
    }
    void OnProgressiveBonusClick()
    {
        // The progressive bonus and both offer entries open the shop on its special offer
        // category; the shop entry opens it on game chips.
        Singleton<ViewsManager>.Instance.ShowShopView("SpecialButton", ShopModel.ShopCategory.SPECIAL_OFFER);
    }
    void OnFirstTimeOfferClick()
    {
        Singleton<ViewsManager>.Instance.ShowShopView("SpecialButton", ShopModel.ShopCategory.SPECIAL_OFFER);
    }
    void OnShopClick()
    {
        Singleton<ViewsManager>.Instance.ShowShopView("SpecialButton", ShopModel.ShopCategory.GAMECHIPS);
    }
    void OnGrinderCaseClick()
    {

    }
}
/// <summary>
/// One candidate for the special button: its icon, label key and click action, whether it may be
/// chosen, and whether it needs the shop to be ready before it shows.
/// </summary>
public class SpecialButtonData
{
    public SpecialButtonActions ActionType;
    public Sprite IconImage;
    public string IDS;
    public Action Action;
    public bool IsActive;
    public bool ShopNecessary;
}
