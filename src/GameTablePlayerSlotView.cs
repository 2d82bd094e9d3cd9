/*
 * Drives one seat view on a poker table from a slot model. Bind subscribes to the model's
 * observable fields and assigns each new SlotState to CurrentState. The Update* overrides each map
 * CurrentState to the visibility of their own widgets: money, cards, avatar, grind item, action
 * label, timer, sit button, info panel, odds and context menu. Cards are drawn by one of three
 * CardSetRenderer instances chosen by game type, plus a separate renderer for dealer cards.
 * DOTween tweens animate the move timer, action labels, win glow and sit arrow, and each target's
 * tweens are killed before a new one starts. Unbind removes what Bind added, because Bind adds the
 * button listeners again each time.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using DormeRix.QuantumPokerMobile;
using System;
using DormeRix.QuantumPokerMobile.Utils;
using DormeRix.QuantumPokerMobile.Constants;

public class GameTablePlayerSlotView : PlayerSlotView<GameTablePlayerSlotModel, GameTablePlayerSlotController<GameTablePlayerSlotModel>>
    {

    /// <summary>
    /// Length of one fade step in the win glow pulse. ShowWinning chains nine such steps, so a full
    /// pulse lasts 9 × 0.25 = 2.25 seconds.
    /// </summary>
    private const float WIN_GLOW_ANIMATION_DURATION = 0.25f;
    private const float ANIMATION_DURATION = 0.25f;
    /// <summary>
    /// How long dealer cards stay dealt before ShowDealerCards folds them back to the dealer
    /// button.
    /// </summary>
    private const float MOVE_CARD_ANIMATION_DURATION = 2f;
    /// <summary>
    /// TimeLeft adds this to the remaining move time as 999 ms.
    /// </summary>
    private const float DELAY_FOR_USER_ACTION = 0.999f;

    [SerializeField] protected GameObject _oddsObject;
    [SerializeField] protected Text _oddsPercent;
    [SerializeField] protected Button _slotAvatarButton;
    [SerializeField] protected Image _slotAvatarButtonMask;
    [SerializeField] protected GameObject _slotPanel;
    [SerializeField] protected GameObject _scalePanel;
    [SerializeField] protected Image _timer;
    [SerializeField] protected Button _sitButton;
    [SerializeField] protected Image _sitButtonArrow;
    [SerializeField] protected Text _actionText;
    [SerializeField] protected Image _actionPanelImage;
    [SerializeField] protected CardSetRenderer _cardsTexasRenderer;
    [SerializeField] protected CardSetRenderer _cardsOmahaRenderer;
    [SerializeField] protected CardSetRenderer _cards5CardsDrawRenderer;
    [SerializeField] protected CardSetRenderer _dealerCardsRenderer; 
    [SerializeField] protected GameObject _moneyPanel;
    [SerializeField] protected Image _winGlow;
    [SerializeField] protected SlotGrindItem _slotGrindItem;
    [SerializeField] private Sprite _blackActionSprite;
    [SerializeField] private Sprite _greenActionSprite;
    [SerializeField] private Sprite _redActionSprite;
    [SerializeField] private Sprite _blueActionSprite;
    [SerializeField] private Sprite _goldActionSprite;

    /// <summary>
    /// Key colors of the move timer gradient at times 0, 0.5 and 1, set up in
    /// CreateFullTimerGradient.
    /// </summary>
    private Color32 _timerStartColor = new Color32(0x04, 0xB9, 0x48, 0xFF);
    private Color32 _timerMiddleColor = new Color32(0xFF, 0xED, 0x00, 0xFF);
    private Color32 _timerEndColor = new Color32(0xFF, 0x00, 0x00, 0xFF);
    /// <summary>
    /// Built once in Awake. CreatePartTimerGradient samples it to start a timer partway along.
    /// </summary>
    private Gradient _fullTimeGradient = new Gradient();

    /// <summary>
    /// Holds the running timer color tween so StartTimer and StopTimer can kill it before replacing
    /// or hiding the timer.
    /// </summary>
    private Sequence _timerSequence;
    /// <summary>
    /// The arrow's resting position, captured in Awake before any hover tween moves it. Both
    /// pointer-exit handlers return the arrow here.
    /// </summary>
    private Vector3 _sitButtonArrowStartPosition;

    /// <summary>
    /// Set on ALL_IN so that a later NORMAL state keeps the all-in label showing. It is cleared by
    /// WIN, SHOW_CARDS, CLEAN, or ACTIVE coming from RESERVED or SIT_OUT.
    /// </summary>
    private bool _isAllInActionLabelState;
    /// <summary>
    /// Tween callbacks can run after this object is destroyed, so the action label callbacks check
    /// this flag before touching the GameObject.
    /// </summary>
    private bool _isDestroyed;

    public void SetIndexAndSlotCount(int index, TableSlotCount slotCount)
        {
        _slotGrindItem.SetIndex(index, slotCount);
        }

    /// <summary>
    /// Hides every state-driven widget so nothing shows before the first state arrives. With
    /// alphaHitTestMinimumThreshold at 0.05, the avatar mask and sit button take clicks only where
    /// their pixels have an alpha of at least 0.05.
    /// </summary>
    protected override void Awake()
        {
        base.Awake();
        _slotGrindItem.gameObject.SetActive(false);
        _cards5CardsDrawRenderer.gameObject.SetActive(false);
        _cardsOmahaRenderer.gameObject.SetActive(false);
        _cardsTexasRenderer.gameObject.SetActive(false);
        _dealerCardsRenderer.gameObject.SetActive(false);
        _actionPanelImage.gameObject.SetActive(false);
        _winGlow.gameObject.SetActive(false);
        _scalePanel.gameObject.SetActive(false);
        // Must be read here, before any hover tween can move the arrow.
        _sitButtonArrowStartPosition = _sitButtonArrow.transform.localPosition;
        _slotGrindItem.OnClick += GoToProfile;

        _slotAvatarButtonMask.alphaHitTestMinimumThreshold = 0.05f;

        _slotAvatarButton.onClick.AddListener(GoToProfile);
        _oddsObject.SetActive(false);
        _timer.gameObject.SetActive(false);
        _activePlayerGlow.gameObject.SetActive(false);
        _sitButton.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.05f;
        CreateFullTimerGradient();
        }

    protected override void OnDestroy()
        {
        // Set before the base teardown so that any tween callback running later sees the view as
        // destroyed.
        _isDestroyed = true;
        base.OnDestroy();
        _sitButton.onClick.RemoveListener(SitButtonClick);
        _slotGrindItem.OnClick -= GoToProfile;
        _slotAvatarButton.onClick.RemoveAllListeners();
        }

    /// <summary>
    /// Money and BetsHand both feed UpdateMoney because the stack shown is their difference. Card
    /// sets are handed on as Clone() results, and a null value is passed through unchanged.
    /// </summary>
    protected override void Bind()
        {
        base.Bind();

        Model.Money.AddListener(value => {
            UpdateMoney();
            }, true);

        Model.BetsHand.AddListener(value => {
            UpdateMoney();
            }, true);

        Model.SlotState.AddListener(value => {
            // Runs before the assignment on the next line, because HideCloudChatPanel compares the
            // new state with the still-old CurrentState.
            HideCloudChatPanel(value);
            CurrentState = value;
            }, true);

        Model.ShowCards.AddListener(value => {
            SetCardRenderer(value != null ? value.Clone() : null);
            }, true);

        Model.WinningCards.AddListener(value => {
            ShowWinningsCard(value != null ? value.Clone() : null);
            }, true);

        // DealerCards goes straight to ShowDealerCards, which resets the value to null once it has
        // handled a set.
        Model.DealerCards.AddListener(ShowDealerCards, true);

        Model.Avatar.AddListener(value => {
            _avatarImage.GetComponent<SpriteFromUrlDownloader>().URL = value;
            }, true);

        Model.WinPercent.AddListener(value => {
            SetWinPercent();
            }, true);

        Model.FoldCards.AddListener(value => {
            FoldCard();
            }, true);

        Model.OddsVisible.AddListener(value => {
            ShowAllInPercentage();
            }, false);

        Model.DealCards.AddListener(DealCards, true);

        _sitButton.onClick.AddListener(SitButtonClick);
        Utilities.AddEventTrigger(_sitButton.gameObject, EventTriggerType.PointerEnter, SitButtonPointerEnter);
        Utilities.AddEventTrigger(_sitButton.gameObject, EventTriggerType.PointerExit, SitButtonPointerExitWithAnimation);

        CurrentState = Model.SlotStateBeforeClean;
        }

    protected override void Unbind()
        {
        base.Unbind();

        Model.Money.RemoveAllListeners(this);
        Model.BetsHand.RemoveAllListeners(this);
        Model.SlotState.RemoveAllListeners(this);
        Model.ShowCards.RemoveAllListeners(this);
        Model.WinningCards.RemoveAllListeners(this);
        Model.DealerCards.RemoveAllListeners(this);
        Model.Avatar.RemoveAllListeners(this);
        Model.WinPercent.RemoveAllListeners(this);
        Model.FoldCards.RemoveAllListeners(this);
        Model.OddsVisible.RemoveAllListeners(this);
        Model.DealCards.RemoveAllListeners(this);

        // Bind adds the click listener and the pointer triggers again, so they go here. The
        // triggers were added as anonymous listeners, so all run-time trigger listeners go.
        _sitButton.onClick.RemoveListener(SitButtonClick);
        foreach (EventTrigger.Entry entry in _sitButton.GetComponent<EventTrigger>().triggers)
            {
            entry.callback.RemoveAllListeners();
            }
        }

    /// <summary>
    /// WIN starts the glow pulse. SHOW_CARDS and ACTIVE leave the glow as it is. Any other state
    /// fades the glow out, but only if it is currently visible.
    /// </summary>
    protected override void UpdateWinView()
        {
        switch (CurrentState)
            {
            case SlotState.WIN:
                ShowWinning();
                break;
            case SlotState.SHOW_CARDS:
            case SlotState.ACTIVE:
                break;
            default:
                if (_winGlow.gameObject.activeSelf)
                    {
                    ShowWinning(false);
                    }
                break;
            }
        }

    /// <summary>
    /// The money panel is hidden for empty, reserved, sitting-down, disconnected and post-all-in
    /// seats, and shown in every other state.
    /// </summary>
    protected override void UpdateMoneyField()
        {
        switch (CurrentState)
            {
            case SlotState.NONE:
            case SlotState.EMPTY:
            case SlotState.RESERVED:
            case SlotState.SITTING_DOWN:
            case SlotState.DISCONNECT:
            case SlotState.DISCONNECT_PROTECTED:
            case SlotState.SIT_DOWN:
            case SlotState.POST_ALL_IN:
                _moneyPanel.gameObject.SetActive(false);
                break;
            default:
                _moneyPanel.gameObject.SetActive(true);
                break;
            }
        }

    /// <summary>
    /// The dealer renderer is hidden on every call and shown again only in DEALER_CARD.
    /// UpdateSitButton also toggles this renderer, so its final visibility depends on which of the
    /// two runs last.
    /// </summary>
    protected override void UpdateCards()
        {
        _dealerCardsRenderer.gameObject.SetActive(false);
        switch (CurrentState)
            {
            case SlotState.SHOW_CARDS:
                GetActiveCardSetRenderer().gameObject.SetActive(true);
                break;
            case SlotState.CLEAN:
            case SlotState.SITTING_DOWN:
                GetActiveCardSetRenderer().gameObject.SetActive(false);
                break;
            case SlotState.DEALER_CARD:
                _dealerCardsRenderer.gameObject.SetActive(true);
                break;
            default:
                break;
            }
        }

    /// <summary>
    /// CLEAN leaves the avatar untouched. In the other visible states, the pro border and title
    /// show only when PlayerManager finds the player and reports it as pro; a missing player counts
    /// as not pro.
    /// </summary>
    protected override void UpdatePlayerAvatar()
        {
        switch (CurrentState)
            {
            case SlotState.NONE:
            case SlotState.EMPTY:
            case SlotState.SIT_DOWN:
                _avatarImage.gameObject.SetActive(false);
                _avatarProBorderPanel.SetActive(false);
                _avatarProTitlePanel.SetActive(false);
                break;
            case SlotState.CLEAN:
                break;
            default:
                _avatarImage.gameObject.SetActive(true);
                Player player = PlayerManager.Instance.GetPlayer(Model.PlayerID);
                bool isPro = player != null && player.IsPro();
                _avatarProBorderPanel.SetActive(isPro);
                _avatarProTitlePanel.SetActive(isPro);
                break;
            }
        }

    /// <summary>
    /// The grind item shows only when the table's logic is found and the table is a cash table or a
    /// jackpot arena. The cash-table flag is passed along with the player id.
    /// </summary>
    protected override void UpdatePlayerGrindItem()
        {
        switch (CurrentState)
            {
            case SlotState.NONE:
            case SlotState.EMPTY:
            case SlotState.SIT_DOWN:
                _slotGrindItem.gameObject.SetActive(false);
                break;
            case SlotState.CLEAN:
                break;
            default:
                GameTableLogic logic = TableManager.Instance.GetGameTableLogic(Model.TableGID.Value);
                if (logic != null)
                    {
                    if (logic.IsCashTable || logic.IsJackpotArena)
                        {
                        _slotGrindItem.gameObject.SetActive(true);
                        _slotGrindItem.SetPlayerId(Model.PlayerID, logic.IsCashTable);
                        }
                    else
                        {
                        _slotGrindItem.gameObject.SetActive(false);
                        }
                    }
                else
                    {
                    _slotGrindItem.gameObject.SetActive(false);
                    }
                break;
            }
        }

    /// <summary>
    /// Player-action labels pass true, so they appear only while PlayerTakePartInGame holds.
    /// Seat-status labels such as RESERVED or SIT_OUT always appear. For example, after ALL_IN the
    /// flag is set, so a following NORMAL keeps the gold label. CLEAN then clears the flag and
    /// hides the label.
    /// </summary>
    protected override void UpdateActionLabel(SlotState lastState)
        {
        switch (CurrentState)
            {
            case SlotState.CHECK:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_CHECK", _blueActionSprite, true);
                // Only CHECK plays a sound here, tied to this table's id.
                Singleton<SoundManager>.Instance.PlaySound(SoundName.check, SoundType.SFX, Model.TableGID.Value);
                break;
            case SlotState.CALL:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_CALL", _blueActionSprite, true);
                break;
            case SlotState.RAISE:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_RAISE", _greenActionSprite, true);
                break;

            case SlotState.FOLD:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_FOLD", _redActionSprite, true);
                break;
            case SlotState.ALL_IN:
                _isAllInActionLabelState = true;
                ShowActionLabel("IDS_MOBILE_BOARD_SLOT_ALL_IN", _goldActionSprite, true);
                break;
            case SlotState.POST_DEAD:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_POST_SB_DEAD", _greenActionSprite, true);
                break;
            case SlotState.POST_BB:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_POST_BB", _greenActionSprite, true);
                break;
            case SlotState.POST_JOIN:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_POST_JOIN", _greenActionSprite, true);
                break;
            case SlotState.POST_SB:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_POST_SB", _greenActionSprite, true);
                break;
            case SlotState.BET:
                ShowActionLabel("IDS_MOBILE_BETTING_OTHER_BET", _greenActionSprite, true);
                break;
            case SlotState.RESERVED:
                ShowActionLabel("IDS_MOBILE_BOARD_SLOT_RESERVED", _blackActionSprite);
                break;
            case SlotState.DISCONNECT:
            case SlotState.DISCONNECT_PROTECTED:
                ShowActionLabel("IDS_MOBILE_BOARD_SLOT_DISCONNECTED", _blackActionSprite);
                break;
            case SlotState.SIT_OUT:
                ShowActionLabel("IDS_MOBILE_BOARD_SLOT_SITTING_OUT", _blackActionSprite);
                break;
            case SlotState.NOT_PRESENT:
                ShowActionLabel("IDS_MOBILE_BOARD_SLOT_NOT_PRESENT", _blackActionSprite);
                break;
            case SlotState.NORMAL:
                if (!_isAllInActionLabelState)
                    {
                    HideAllActionLabel();
                    }
                break;
            case SlotState.EMPTY:
            case SlotState.SIT_DOWN:
            case SlotState.TIMER:
                HideAllActionLabel();
                break;
            case SlotState.WIN:
            case SlotState.SHOW_CARDS:
            case SlotState.CLEAN:
                _isAllInActionLabelState = false;
                HideAllActionLabel();
                break;
            case SlotState.ACTIVE:
                // ACTIVE hides the label only when the seat comes back from RESERVED or SIT_OUT.
                // Otherwise the current label stays.
                if (lastState == SlotState.RESERVED || lastState == SlotState.SIT_OUT)
                    {
                    _isAllInActionLabelState = false;
                    HideAllActionLabel();
                    }
                break;
            default:
                break;
            }
        }

    /// <summary>
    /// Shared by the avatar button and the grind item click, and both are routed to the controller.
    /// </summary>
    private void GoToProfile()
        {
        Controller.OnAvatarClick();
        }

    #region Timer
    /// <summary>
    /// Three fully opaque keys at times 0, 0.5 and 1. The evaluated color moves from the start key
    /// through the middle key to the end key as time goes from 0 to 1.
    /// </summary>
    private void CreateFullTimerGradient()
        {
        var gck = new GradientColorKey[3];
        var gak = new GradientAlphaKey[3];

        gck[0].color = _timerStartColor;
        gck[0].time = 0f;
        gak[0].alpha = 1f;
        gak[0].time = 0f;

        gck[1].color = _timerMiddleColor;
        gck[1].time = 0.5f;
        gak[1].alpha = 1f;
        gak[1].time = 0.5f;

        gck[2].color = _timerEndColor;
        gck[2].time = 1.0f;
        gak[2].alpha = 1f;
        gak[2].time = 1f;

        _fullTimeGradient.SetKeys(gck, gak);
        }

    /// <summary>
    /// partTime is the fraction of move time still left. The new gradient starts at the color the
    /// full gradient has at the elapsed point. For example, with partTime 0.4 the start key is
    /// sampled at 0.6, the middle at 0.8, and the end stays at the end color, so a timer resumed
    /// with 40% left continues from where a full-length timer would be.
    /// </summary>
    private Gradient CreatePartTimerGradient(float partTime)
        {
        var gradient = new Gradient();
        var gck = new GradientColorKey[3];
        var gak = new GradientAlphaKey[3];

        gck[0].color = _fullTimeGradient.Evaluate(1f - partTime);
        gck[0].time = 0f;
        gak[0].alpha = 1f;
        gak[0].time = 0f;

        gck[1].color = _fullTimeGradient.Evaluate(1f - partTime * 0.5f);
        gck[1].time = 0.5f;
        gak[1].alpha = 1f;
        gak[1].time = 0.5f;

        gck[2].color = _timerEndColor;
        gck[2].time = 1.0f;
        gak[2].alpha = 1f;
        gak[2].time = 1f;

        gradient.SetKeys(gck, gak);
        return gradient;
        }
    #endregion

    #region ActionLabel
    /// <summary>
    /// Text and sprite change at once, then the panel fades to full alpha. The GameObject is
    /// activated in OnStart so the panel is active when the fade begins. DOKill cancels a hide that
    /// is still running, which would otherwise deactivate the panel afterwards.
    /// </summary>
    private void ShowActionLabel(string labelIDS, Sprite sprite, bool forPlayerInGame = false)
        {
        if (Model.PlayerTakePartInGame || !forPlayerInGame)
            {
            _actionText.GetComponent<LocalizableText>().IDS = labelIDS;
            _actionPanelImage.sprite = sprite;
            
            _actionPanelImage.DOKill();
            _actionPanelImage.DOFade(1f, ANIMATION_DURATION).OnStart(() => {
                if (!_isDestroyed)
                    {
                    _actionPanelImage.gameObject.SetActive(true);
                    }
            }).SetEase(Ease.Linear);
            }
        }

    /// <summary>
    /// The panel is deactivated only after the fade-out completes. Killing first cancels any show
    /// that is still fading in.
    /// </summary>
    private void HideAllActionLabel()
        {
        _actionPanelImage.DOKill();
        _actionPanelImage.DOFade(0f, ANIMATION_DURATION).OnComplete(() => {
            if (!_isDestroyed)
            {
                _actionPanelImage.gameObject.SetActive(false);
            }
        }).SetEase(Ease.Linear);
        }
    #endregion

    /// <summary>
    /// The timer starts only if it is hidden, so repeated TIMER updates don't restart it. It stops
    /// only if it is visible.
    /// </summary>
    protected override void UpdateTimerView()
        {
        switch (CurrentState)
            {
            case SlotState.TIMER:
                if (!_timer.gameObject.activeSelf)
                    {
                    StartTimer();
                    }
                break;
            default:
                if (_timer.gameObject.activeSelf)
                    {
                    StopTimer();
                    }
                break;
            }
        }

    /// <summary>
    /// SIT_DOWN shows and enables the sit button and hides dealer cards. Other states hide a
    /// visible button and show the dealer renderer. CLEAN changes nothing.
    /// </summary>
    protected override void UpdateSitButton()
        {
        switch (CurrentState)
            {
            case SlotState.CLEAN:
                break;
            case SlotState.SIT_DOWN:
                _sitButton.gameObject.SetActive(true);
                _sitButton.enabled = true;
                _dealerCardsRenderer.gameObject.SetActive(false);
                break;
            default:
                if (_sitButton.gameObject.activeSelf)
                    {
                    _sitButton.enabled = false;
                    _sitButton.gameObject.SetActive(false);
                    }
                _dealerCardsRenderer.gameObject.SetActive(true);
                break;
            }
        }

    /// <summary>
    /// The info panel is hidden for empty seats and shown for occupied ones. SHOW_CARDS and CLEAN
    /// keep whatever is showing, and the activeSelf checks skip redundant SetActive calls.
    /// </summary>
    protected override void UpdateInfoPanel()
        {
        switch (CurrentState)
            {
            case SlotState.NONE:
            case SlotState.EMPTY:
            case SlotState.SIT_DOWN:
                if (_scalePanel.gameObject.activeSelf)
                    {
                    _scalePanel.gameObject.SetActive(false);
                    }
                break;
            case SlotState.SHOW_CARDS:
            case SlotState.CLEAN:
                break;
            default:
                if (!_scalePanel.gameObject.activeSelf)
                    {
                    _scalePanel.gameObject.SetActive(true);
                    }
                break;
            }
        }

    /// <summary>
    /// Only for Omaha, the odds are hidden in the listed states. For other game types this method
    /// does nothing. Odds are shown only through ShowAllInPercentage.
    /// </summary>
    protected override void UpdateWinPercentView()
        {
        if (Model.GameType == GameType.POKER_OMAHA)
            {
            switch (CurrentState)
                {
                case SlotState.AUTO_REBUY:
                case SlotState.RAISE:
                case SlotState.BET:
                case SlotState.CALL:
                case SlotState.CHECK:
                case SlotState.FOLD:
                case SlotState.INVITE:
                case SlotState.NONE:
                case SlotState.EMPTY:
                case SlotState.RESERVED:
                case SlotState.CLEAN:
                    _oddsObject.SetActive(false);
                    break;
                default:
                    break;
                }
            }
        }

    /// <summary>
    /// Avatar clicks are disabled for seats without an active player, and also in CLEAN.
    /// </summary>
    protected override void UpdateContextMenu()
        {
        switch (CurrentState)
            {
            case SlotState.NONE:
            case SlotState.EMPTY:
            case SlotState.RESERVED:
            case SlotState.SITTING_DOWN:
            case SlotState.SIT_OUT:
            case SlotState.NOT_PRESENT:
            case SlotState.DISCONNECT:
            case SlotState.DISCONNECT_PROTECTED:
            case SlotState.SIT_DOWN:
                SetContextMenuButtonsState(false);
                break;
            case SlotState.CLEAN:
                SetContextMenuButtonsState(false);
                break;
            default:
                SetContextMenuButtonsState(true);
                break;
            }
        }

    /// <summary>
    /// Turning off raycastTarget on both the button image and the mask lets clicks pass through to
    /// whatever lies beneath, beyond just making the button non-interactable.
    /// </summary>
    private void SetContextMenuButtonsState(bool active)
        {
        _slotAvatarButton.interactable = active;
        _slotAvatarButton.image.raycastTarget = active;
        _slotAvatarButtonMask.raycastTarget = active;
        }

    /// <summary>
    /// Returns null for any game type other than the three listed.
    /// </summary>
    protected CardSetRenderer GetActiveCardSetRenderer()
        {
        switch (Model.GameType)
            {
            case GameType.POKER_TEXAS:
                return _cardsTexasRenderer;
            case GameType.POKER_OMAHA:
                return _cardsOmahaRenderer;
            case GameType.POKER_5CARD_DRAW:
                return _cards5CardsDrawRenderer;
            default:
                return null;
            }
        }

    /// <summary>
    /// The timer hides at once, while the active-player glow fades out and is deactivated only when
    /// that fade completes.
    /// </summary>
    protected override void StopTimer()
        {
        if (_timerSequence != null)
            {
            _timerSequence.Kill();
            _timerSequence = null;
            }        
        _timer.DOKill();
        _timer.gameObject.SetActive(false);
        _activePlayerGlow.DOKill();
        _activePlayerGlow.DOFade(0f, ANIMATION_DURATION).OnComplete(() => {
            _activePlayerGlow.gameObject.SetActive(false);
        });
        }

    /// <summary>
    /// For example, Money 1500 with BetsHand 400 shows 1100. If bets exceed money, the value is
    /// clamped to 0.
    /// </summary>
    private void UpdateMoney()
        {
        long displayedStack = Model.Money.Value - Model.BetsHand.Value;
        _moneyText.TargetValue = (displayedStack > 0) ? displayedStack : 0;
        }

    private void SetCardRenderer(CardSet cardSet)
        {
        GetActiveCardSetRenderer().CardSet = cardSet;
        }

    /// <summary>
    /// Acts only when the dealer button position is found and this seat belongs to our own player.
    /// True deals the seat's shown cards from the dealer button, using the model's delay count and
    /// player count. False folds them back to it.
    /// </summary>
    private void DealCards(bool value)
        {
        GameTableView gameTableView = TableManager.Instance.GetGameTableView(Model.TableGID.Value);
        RectTransform delerButtonPosition = gameTableView.GetDealerButtonPosition(gameTableView.AbsoluteToRelativePosition(Model.DealerPosition));
        if (delerButtonPosition != null && Model.PlayerID == PlayerManager.Instance.OurPlayerID.Value)
            {
            if (value)
                {
                GetActiveCardSetRenderer().DealCardsAnimation(Model.ShowCards.Value, delerButtonPosition, Model.AnimationDelayCount, Model.PlayersInGame, true, string.Empty);
                }
            else
                {
                GetActiveCardSetRenderer().FoldCardsAnimation(delerButtonPosition, false);
                }
            }
        }

    /// <summary>
    /// For example, with MaxTimeToMove 20 and 8 seconds left, the fill starts at 0.4 and runs
    /// linearly to 0 over 8 s. The color gradient starts at the matching point via
    /// CreatePartTimerGradient(0.4). The glow fades in, then pulses its scale between 1 and 0.75
    /// each second without end. The scale is reset to one first so a restart does not begin from a
    /// partial scale.
    /// </summary>
    private void StartTimer()
        {
        float timeLeft = TimeLeft();

        _timer.DOKill();
        _timer.fillAmount = timeLeft / Model.MaxTimeToMove;
        _timer.gameObject.SetActive(true);
        _timer.DOFillAmount(0, timeLeft).SetEase(Ease.Linear);

        if (_timerSequence != null)
            {
            _timerSequence.Kill();
            _timerSequence = null;
            }
        _timerSequence = _timer.DOGradientColor(CreatePartTimerGradient(timeLeft / Model.MaxTimeToMove), timeLeft).SetEase(Ease.Linear);

        _activePlayerGlow.DOKill();
        _activePlayerGlow.DOFade(1f, ANIMATION_DURATION).OnStart(() => {
            _activePlayerGlow.gameObject.SetActive(true);
        });
        _activePlayerGlow.transform.DOKill();
        _activePlayerGlow.transform.localScale = Vector3.one;
        _activePlayerGlow.transform.DOScale(Vector3.one * 0.75f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }

    /// <summary>
    /// Seconds since the Unix epoch, measured against LastMoveStartTime.
    /// </summary>
    private float TimeLeft()
        {
        ulong UTCTime = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        int lastTime = (int)Model.TimeSlots;
        // TimeSlots is summed with milliseconds here. For example, TimeSlots 0 with 5 seconds
        // elapsed gives 5000; with MaxTimeToMove 20 that leaves 20000 − 5000 = 15000, plus 999
        // gives 15999, so the result is 15.999 s. Any result at or below zero returns 0.
        lastTime += (int)(UTCTime - Model.LastMoveStartTime) * 1000;
        lastTime = Model.MaxTimeToMove * 1000 - lastTime;
        lastTime += (int)(1000 * DELAY_FOR_USER_ACTION);
        return (lastTime <= 0 ? 0 : lastTime / 1000f);
        }

    /// <summary>
    /// A null winning set is ignored, so clearing the model value leaves highlighted cards as they
    /// are.
    /// </summary>
    private void ShowWinningsCard(CardSet winningCard)
        {
        if (winningCard != null)
            {
            GetActiveCardSetRenderer().ShowWinningCards(winningCard);
            }
        }

    /// <summary>
    /// Uses this seat's SlotID to find the dealer button position, not the model's DealerPosition.
    /// The empty DOTween.To acts as a 2-second timer before the fold-back. Resetting DealerCards to
    /// null keeps the same set from being shown again, and a null value is ignored by the check
    /// above.
    /// </summary>
    private void ShowDealerCards(CardSet dealerCards)
        {
        if(dealerCards != null)
            {
            GameTableView gameTableView = TableManager.Instance.GetGameTableView(Model.TableGID.Value);
            RectTransform dealerBtnPosition = gameTableView.GetDealerButtonPosition(gameTableView.AbsoluteToRelativePosition(Model.SlotID));
            if(dealerBtnPosition != null)
                {
                _dealerCardsRenderer.gameObject.SetActive(true);
                _dealerCardsRenderer.DealCardsAnimation(dealerCards, dealerBtnPosition, 0, 1, true, Model.TableGID.Value);
                DOTween.To(() => 0, value => { }, 0, MOVE_CARD_ANIMATION_DURATION).OnComplete(() => {
                    _dealerCardsRenderer.FoldCardsAnimation(dealerBtnPosition, false);
                });
                }
            Model.DealerCards.Value = null;
            }
        }

    /// <summary>
    /// The arrow is snapped to rest without a tween before the controller handles the seat request.
    /// </summary>
    private void SitButtonClick()
        {
        SitButtonPointerExitWithoutAnimation();
        Controller.Sit();
        }

    /// <summary>
    /// With mode true, the glow starts transparent, pulses four times between alpha 1 and 0.3, then
    /// fades to 0. With mode false, it fades from its current alpha to 0. The GameObject stays
    /// active in both cases.
    /// </summary>
    private void ShowWinning(bool mode = true)
        {
        _winGlow.gameObject.SetActive(true);
        if (mode)
            {
            _winGlow.color = new Color(1, 1, 1, 0);
            Sequence showWinAnimation = DOTween.Sequence();
            for (int i = 0; i < 4; i++)
                {
                showWinAnimation.Append(_winGlow.DOFade(1f, WIN_GLOW_ANIMATION_DURATION));
                showWinAnimation.Append(_winGlow.DOFade(0.3f, WIN_GLOW_ANIMATION_DURATION));
                }
            showWinAnimation.Append(_winGlow.DOFade(0f, WIN_GLOW_ANIMATION_DURATION));
            }
        else
            {
            _winGlow.DOFade(0f, WIN_GLOW_ANIMATION_DURATION);
            }
        }

    /// <summary>
    /// For example, 72.6 is shown as "73%".
    /// </summary>
    private void SetWinPercent()
        {
        _oddsPercent.text = Mathf.RoundToInt(Model.WinPercent.Value) + "%";
        }

    /// <summary>
    /// Folds only when FoldCards is true and the dealer button position is found. The fold targets
    /// the button at DealerPosition and passes true, unlike the fold in DealCards.
    /// </summary>
    private void FoldCard()
        {
        GameTableView gameTableView = TableManager.Instance.GetGameTableView(Model.TableGID.Value);
        RectTransform delerButtonPosition = gameTableView.GetDealerButtonPosition(gameTableView.AbsoluteToRelativePosition(Model.DealerPosition));

        if (delerButtonPosition != null)
            {
                if (Model.FoldCards.Value)
                {
                    GetActiveCardSetRenderer().FoldCardsAnimation(delerButtonPosition, true);
                }
            }
        }

    /// <summary>
    /// The arrow bobs 4 units below its rest position and back, every 0.25 seconds, until the
    /// pointer leaves or a click occurs.
    /// </summary>
    private void SitButtonPointerEnter()
        {
        _sitButtonArrow.transform.DOKill();

        _sitButtonArrow.transform.DOLocalMoveY(_sitButtonArrowStartPosition.y - 4f, 0.25f).SetEase(Ease.Linear)
        .SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }

    private void SitButtonPointerExitWithAnimation()
        {
        _sitButtonArrow.transform.DOKill();
        _sitButtonArrow.transform.DOLocalMoveY(_sitButtonArrowStartPosition.y, 0.25f).SetEase(Ease.Linear);
        }

    private void SitButtonPointerExitWithoutAnimation()
        {
        _sitButtonArrow.transform.DOKill();
        _sitButtonArrow.transform.localPosition = _sitButtonArrowStartPosition;
        }

    /// <summary>
    /// Seats not taking part in the hand keep their current odds visibility.
    /// </summary>
    private void ShowAllInPercentage()
        {
        if (Model.PlayerTakePartInGame)
            {
            _oddsObject.SetActive(Model.OddsVisible.Value);
            } 
        }

    /// <summary>
    /// Fires only on a transition into CLEAN. It works because Bind calls it before CurrentState is
    /// updated.
    /// </summary>
    private void HideCloudChatPanel(SlotState newState)
        {
        if (newState == SlotState.CLEAN && newState != CurrentState)
            {
            Controller.HideCloudChatPanel();
            }
        }
    }
