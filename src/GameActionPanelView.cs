/*
 * A Unity view for a poker table's action panel. It turns model values into what the player sees:
 * which panel is showing, which buttons are visible and clickable, and the labels on the call,
 * raise, waiting and rebuy buttons. Clicks go to the controller, and auto-action toggles are
 * written back into the model. The raise amount lives in _betMoneyCount. Every code path that sets
 * it through SetBetMoneyCount clamps it to the model's raise range and copies it to the slider,
 * the tooltip, the raise label, the chip icon and Model.RaiseTo. The raise button works in two
 * steps: the first click opens the slider group and the second sends the amount. Bind must be
 * paired with Unbind so that listeners on the shared model do not pile up.
 */
using DG.Tweening;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameActionPanelView : View<GameActionPanelModel, GameActionPanelController<GameActionPanelModel>>
{
	[SerializeField]
	private RectTransform _actionsPanel = null;

	[SerializeField]
	private RectTransform _autoActionsPanel = null;

	[SerializeField]
	private RectTransform _tableActionsPanel = null;

	[SerializeField]
	private Button _checkButton = null;

	[SerializeField]
	private Button _raiseButton = null;

	[SerializeField]
	private CanvasGroup _raiseButtonCanvasGroup = null;

	[SerializeField]
	private Button _foldButton = null;

	[SerializeField]
	private Button _raise12PotButton = null;

	[SerializeField]
	private Button _raise34PotButton = null;

	[SerializeField]
	private Button _raisePotButton = null;

	[SerializeField]
	private Button _allinButton = null;

	[SerializeField]
	private Button _3BBButton = null;

	[SerializeField]
	private Button _9BBButton = null;

	[SerializeField]
	private Button _addBBButton = null;

	[SerializeField]
	private DefaultToggle _autoCheckToggle = null;

	[SerializeField]
	private DefaultToggle _autoFoldToggle = null;

	[SerializeField]
	private DefaultToggle _autoCallAnyToggle = null;

	[SerializeField]
	private DefaultToggle _autoCheckFoldToggle = null;

	[SerializeField]
	private Slider _raiseSlider = null;

	[SerializeField]
	private GameObject _raiseSliderBackground = null;

	[SerializeField]
	private GameObject _raiseSliderGroup = null;

	[SerializeField]
	private Text _raiseSliderTooltip = null;

	[SerializeField]
	private Button _standUpButton = null;

	[SerializeField]
	private Button _backButton = null;

	[SerializeField]
	private Button _restButton = null;

	[SerializeField]
	private Button _waitingButton = null;

	[SerializeField]
	private Button _rebuyButton = null;

	[SerializeField]
	private Button _leaveTableButton = null;

	[SerializeField]
	private Button _drawButton = null;

	[SerializeField]
	private Image _raiseButtonIcon = null;

	[SerializeField]
	private Sprite _raiseSliderOpenIcon = null;

	[SerializeField]
	private Sprite _raiseConfirmIcon = null;

	[SerializeField]
	private Color _raiseSliderButtonNormalColor;

	[SerializeField]
	private Color _raiseSliderButtonHighlightedColor;

	[SerializeField]
	private Color _raiseSliderButtonPressedColor;

	[SerializeField]
	private Image _raiseButtonGlow = null;

	[SerializeField]
	private float _raiseButtonGlowDuration = 0f;

	[SerializeField]
	private Image _betIcon = null;

	[SerializeField]
	private List<GamechipsMapping> _gamechipsMappings;

	[SerializeField]
	private RectTransform _planYourAction = null;

	/// <summary>
	/// The raise-to amount currently shown. RaiseButtonClick sends it to the controller and
	/// UpdateRaiseSliderButtons compares it with the preset amounts.
	/// </summary>
	private long _betMoneyCount = 0;
	/// <summary>
	/// Set to true when a slider drag begins and set back to false only by a preset button. While
	/// it is true, every slider value change is snapped to whole big blinds, including changes made
	/// by code through SetBetMoneyCount.
	/// </summary>
	private bool _betUpdateFromSlider = false;

	public void UpdateActionPanel()
	{
		ChangeActionPanelState();
	}

	protected override void Start()
	{
		base.Start();

		// Pointer-click and begin-drag triggers let the view tell a slider drag apart from a value
		// set by code, and let it record the input method.
		Utilities.AddEventTrigger(_raiseSlider.gameObject, EventTriggerType.PointerClick, RaiseSliderPointerClick);
		Utilities.AddEventTrigger(_raiseSlider.gameObject, EventTriggerType.BeginDrag, OnRiseSliderBeginDrag);
	}

	protected override void Bind()
	{
		base.Bind();
		// The listener ignores the new value and rebuilds the whole panel from
		// Model.ActionPanelState.Value.
		Model.ActionPanelState.AddListener((value) => ChangeActionPanelState(), true);
		Model.ActiveCheckButtonInteractable.AddListener((value) => _checkButton.interactable = value, true);
		// When the raise button's interactable flag changes, the slider range and amount are reset
		// from the model rather than the flag being copied onto the button.
		Model.ActiveRaiseButtonInteractable.AddListener((value) => ResetRaisePanel(), true);
		Model.ActiveFoldButtonInteractable.AddListener((value) => _foldButton.interactable = value, true);

		Model.ActiveRaise12Button.AddListener((value) => _raise12PotButton.gameObject.SetActive(value), true);
		Model.ActiveRaise12ButtonInteractable.AddListener((value) => _raise12PotButton.interactable = value, true);
		Model.ActiveRaise34Button.AddListener((value) => _raise34PotButton.gameObject.SetActive(value), true);
		Model.ActiveRaise34ButtonInteractable.AddListener((value) => _raise34PotButton.interactable = value, true);
		Model.ActiveRaisePotButtonInteractable.AddListener((value) => _raisePotButton.interactable = value, true);
		Model.ActiveAllInButtonInteractable.AddListener((value) => _allinButton.interactable = value, true);
		Model.Active3BBButton.AddListener((value) => _3BBButton.gameObject.SetActive(value), true);
		Model.Active3BBButtonInteractable.AddListener((value) => _3BBButton.interactable = value, true);
		Model.Active9BBButton.AddListener((value) => _9BBButton.gameObject.SetActive(value), true);
		Model.Active9BBButtonInteractable.AddListener((value) => _9BBButton.interactable = value, true);

		Model.ActiveRaiseManualPanelInteractable.AddListener((value) => UpdateManualRaisePanel(value), true);

		Model.ActiveAutoCheckCallButtonInteractable.AddListener((value) => _autoCheckToggle.Interactable = value, true);
		Model.ActiveAutoFoldButtonInteractable.AddListener((value) => _autoFoldToggle.Interactable = value, true);
		Model.ActiveAutoCallAnyButtonInteractable.AddListener((value) => _autoCallAnyToggle.Interactable = value, true);
		// Only one of the auto-fold and auto-check/fold toggles is visible at a time, chosen by
		// whether check/fold is offered.
		Model.ActiveAutoCheckFoldButtonInteractable.AddListener((value) =>
														{
															_autoCheckFoldToggle.Interactable = value;
															_autoFoldToggle.gameObject.SetActive(!value);
															_autoCheckFoldToggle.gameObject.SetActive(value);
														}, true);

		Model.AutoCheckCallEnabled.AddListener((value) => _autoCheckToggle.IsOn = value, true);
		Model.AutoFoldEnabled.AddListener((value) => _autoFoldToggle.IsOn = value, true);
		Model.AutoCallAnyEnabled.AddListener((value) => _autoCallAnyToggle.IsOn = value, true);
		Model.AutoCheckFoldEnabled.AddListener((value) => _autoCheckFoldToggle.IsOn = value, true);

		Model.AutoCallCost.AddListener((value) => ChangeAutoCheckCallLabel(value), true);

		Model.ActiveStandUpButton.AddListener((value) => _standUpButton.gameObject.SetActive(value), true);
		Model.ActiveBackButton.AddListener((value) => _backButton.gameObject.SetActive(value), true);
		Model.ActiveRestButton.AddListener((value) => _restButton.gameObject.SetActive(value), true);
		Model.ActiveWaitingButton.AddListener((value) => _waitingButton.gameObject.SetActive(value), true);
		Model.ActiveRebuyButton.AddListener((value) => _rebuyButton.gameObject.SetActive(value), true);

		// The value is ignored because CheckLeaveTableButtonActive also reads the table state
		// before deciding.
		Model.ActiveLeaveTableButton.AddListener((value) => CheckLeaveTableButtonActive(), true);

		Model.RaiseBetButtonLabel.AddListener((value) => ChangeRaiseButtonLabel(), true);
		Model.PlayerIsWaiting.AddListener((value) => ChangeWaitingButtonLabel(value), true);

		Model.RebuyButtonLabelIDS.AddListener((value) => ChangeRebuyButtonLabel(value), true);

		// Model.CallCost is read when the click happens, so the controller gets the cost current
		// at that moment.
		_checkButton.onClick.AddListener(() => Controller.OnCheckClick(Model.CallCost));
		_foldButton.onClick.AddListener(() => Controller.OnFoldClick(Model.CallCost));
		_raiseButton.onClick.AddListener(RaiseButtonClick);
		_raise12PotButton.onClick.AddListener(On12StakesButtonClick);
		_raise34PotButton.onClick.AddListener(On34StakesButtonClick);
		_raisePotButton.onClick.AddListener(OnPotStakesButtonClick);
		_allinButton.onClick.AddListener(OnAllInButtonClick);
		_3BBButton.onClick.AddListener(On3BBButtonClick);
		_9BBButton.onClick.AddListener(On9BBButtonClick);
		_addBBButton.onClick.AddListener(OnPlusClick);
		_raiseSlider.onValueChanged.AddListener(RaiseSliderValueChange);
		_standUpButton.onClick.AddListener(Controller.OnStandUpButtonClick);
		_backButton.onClick.AddListener(Controller.OnBackButtonClick);
		_restButton.onClick.AddListener(Controller.OnRestButtonClick);
		_waitingButton.onClick.AddListener(Controller.OnWaitingButtonClick);
		_rebuyButton.onClick.AddListener(Controller.OnRebuyButtonClick);
		_leaveTableButton.onClick.AddListener(Controller.LeaveTableClick);
		_drawButton.onClick.AddListener(Controller.OnDrawClick);

		_autoCheckToggle.onChange += OnAutoCheckCallAction;
		_autoFoldToggle.onChange += OnAutoFoldAction;
		_autoCheckFoldToggle.onChange += OnAutoCheckFoldAction;
		_autoCallAnyToggle.onChange += OnAutoCallAnyAction;
	}

	protected override void Unbind()
	{
		base.Unbind();
		// Model listeners are removed by owner. Button events lose every runtime listener, and
		// toggle events are unsubscribed handler by handler.
		Model.ActionPanelState.RemoveAllListeners(this);
		Model.ActiveCheckButtonInteractable.RemoveAllListeners(this);
		Model.ActiveRaiseButtonInteractable.RemoveAllListeners(this);
		Model.ActiveFoldButtonInteractable.RemoveAllListeners(this);

		Model.ActiveRaise12Button.RemoveAllListeners(this);
		Model.ActiveRaise12ButtonInteractable.RemoveAllListeners(this);
		Model.ActiveRaise34Button.RemoveAllListeners(this);
		Model.ActiveRaise34ButtonInteractable.RemoveAllListeners(this);
		Model.ActiveRaisePotButtonInteractable.RemoveAllListeners(this);
		Model.ActiveAllInButtonInteractable.RemoveAllListeners(this);
		Model.Active3BBButton.RemoveAllListeners(this);
		Model.Active3BBButtonInteractable.RemoveAllListeners(this);
		Model.Active9BBButton.RemoveAllListeners(this);
		Model.Active9BBButtonInteractable.RemoveAllListeners(this);

		Model.ActiveRaiseManualPanelInteractable.RemoveAllListeners(this);

		Model.ActiveAutoCheckCallButtonInteractable.RemoveAllListeners(this);
		Model.ActiveAutoFoldButtonInteractable.RemoveAllListeners(this);
		Model.ActiveAutoCallAnyButtonInteractable.RemoveAllListeners(this);
		Model.ActiveAutoCheckFoldButtonInteractable.RemoveAllListeners(this);

		Model.AutoCheckCallEnabled.RemoveAllListeners(this);
		Model.AutoFoldEnabled.RemoveAllListeners(this);
		Model.AutoCallAnyEnabled.RemoveAllListeners(this);
		Model.AutoCheckFoldEnabled.RemoveAllListeners(this);

		Model.AutoCallCost.RemoveAllListeners(this);

		Model.ActiveBuyButton.RemoveAllListeners(this);
		Model.ActiveStandUpButton.RemoveAllListeners(this);
		Model.ActiveBackButton.RemoveAllListeners(this);
		Model.ActiveRestButton.RemoveAllListeners(this);
		Model.ActiveWaitingButton.RemoveAllListeners(this);
		Model.ActiveRebuyButton.RemoveAllListeners(this);

		Model.ActiveLeaveTableButton.RemoveAllListeners(this);

		Model.RaiseBetButtonLabel.RemoveAllListeners(this);
		Model.PlayerIsWaiting.RemoveAllListeners(this);
		Model.RebuyButtonLabelIDS.RemoveAllListeners(this);

		_checkButton.onClick.RemoveAllListeners();
		_foldButton.onClick.RemoveAllListeners();
		_raiseButton.onClick.RemoveAllListeners();
		_raise12PotButton.onClick.RemoveAllListeners();
		_raise34PotButton.onClick.RemoveAllListeners();
		_raisePotButton.onClick.RemoveAllListeners();
		_allinButton.onClick.RemoveAllListeners();
		_3BBButton.onClick.RemoveAllListeners();
		_9BBButton.onClick.RemoveAllListeners();
		_addBBButton.onClick.RemoveAllListeners();
		_raiseSlider.onValueChanged.RemoveAllListeners();
		_standUpButton.onClick.RemoveAllListeners();
		_backButton.onClick.RemoveAllListeners();
		_restButton.onClick.RemoveAllListeners();
		_waitingButton.onClick.RemoveAllListeners();
		_rebuyButton.onClick.RemoveAllListeners();
		_leaveTableButton.onClick.RemoveAllListeners();
		_drawButton.onClick.RemoveAllListeners();

		_autoCheckToggle.onChange -= OnAutoCheckCallAction;
		_autoFoldToggle.onChange -= OnAutoFoldAction;
		_autoCheckFoldToggle.onChange -= OnAutoCheckFoldAction;
		_autoCallAnyToggle.onChange -= OnAutoCallAnyAction;
	}

	protected override void Awake()
	{
		base.Awake();
		// The parent TablesView gets a reference to this view. A missing parent makes
		// GetComponentInParent return null and the call throw.
		gameObject.GetComponentInParent<TablesView>().SetGameActionPanelView(this);
	}

	/// <summary>
	/// Hides the leave-table button while the hero is seated with more than one active player, and
	/// otherwise follows Model.ActiveLeaveTableButton. For example, hero seated with 3 active
	/// players gives hidden; hero seated alone gives the model's value.
	/// </summary>
	void CheckLeaveTableButtonActive()
	{
		GameTableLogic gameTable = Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID);

		_leaveTableButton.gameObject.SetActive(gameTable.IsHeroOnTable() && gameTable.GetActivePlayersCount() > 1 ? false : Model.ActiveLeaveTableButton.Value);
	}

	/// <summary>
	/// Second step: the slider group is already open, so the current amount is sent and the panel
	/// collapses back to its first-step icon. First step: the slider opens and the button turns
	/// into a glowing confirm button.
	/// </summary>
	void RaiseButtonClick()
	{
		if (_raiseSliderGroup.activeSelf)
		{
			Controller.OnRaiseClick(_betMoneyCount);
			_raiseSliderGroup.SetActive(false);
			_raiseButtonIcon.sprite = _raiseSliderOpenIcon;
			DisableRaiseButtonGlow();
		}
		else
		{
			_raiseSliderGroup.SetActive(true);
			_raiseButtonIcon.sprite = _raiseConfirmIcon;
			EnableRaiseButtonGlow();
		}

		ChangeRaiseButtonLabel();
		UpdateRaiseSliderButtons();
	}

	/// <summary>
	/// DOKill(false) stops any earlier fade without completing it. The glow then fades in once and
	/// afterwards fades out and back in forever in a yoyo loop, until DisableRaiseButtonGlow kills
	/// it.
	/// </summary>
	void EnableRaiseButtonGlow()
	{
		_raiseButtonGlow.DOKill(false);
		_raiseButtonGlow.gameObject.SetActive(true);
		_raiseButtonGlow
			.DOFade(1f, _raiseButtonGlowDuration)
			.OnComplete(() => 
				_raiseButtonGlow.DOFade(0f, _raiseButtonGlowDuration)
					.SetLoops(-1, LoopType.Yoyo)
					.SetEase(Ease.Linear))
			.SetEase(Ease.Linear);
	}

	void DisableRaiseButtonGlow()
	{
		_raiseButtonGlow.DOKill(false);
		_raiseButtonGlow.gameObject.SetActive(false);
	}

	void OnRiseSliderBeginDrag()
	{
		_betUpdateFromSlider = true;
	}

	void ChangeWaitingButtonLabel(bool value)
	{
		_waitingButton.GetComponentInChildren<LocalizableText>().IDS = value ? "IDS_BOARD_ACTION_LEAVE_WAITING_LIST" : "IDS_BOARD_ACTION_JOIN_WAITING_LIST";
	}

	void ChangeRebuyButtonLabel(string IDS)
	{
		_rebuyButton.GetComponentInChildren<LocalizableText>().IDS = IDS;
	}

	/// <summary>
	/// The label shows "raise to" while the slider is open and plain "raise" otherwise. Parameter 0
	/// always gets the short money form of _betMoneyCount.
	/// </summary>
	void ChangeRaiseButtonLabel()
	{
		_raiseButton.GetComponentInChildren<LocalizableText>().IDS = _raiseSliderGroup.activeSelf ? "IDS_BOARD_ACTION_RAISE_TO" : "IDS_BOARD_ACTION_RAISE";
		_raiseButton.GetComponentInChildren<LocalizableText>().SetParameter(0, Utilities.FormatMoneyShort(_betMoneyCount, string.Empty, string.Empty));
	}

	/// <summary>
	/// A positive auto-call cost labels both the auto toggle and the check button as a call with
	/// that amount. A cost of zero or less labels them as a check.
	/// </summary>
	void ChangeAutoCheckCallLabel(long value)
	{
		_autoCheckToggle.GetComponentInChildren<LocalizableText>().IDS = value > 0 ? "IDS_BOARD_ACTION_CALL" : "IDS_BOARD_ACTION_CHECK";
		_autoCheckToggle.GetComponentInChildren<LocalizableText>().SetParameter(0, Utilities.FormatMoneyShort(value, string.Empty, string.Empty));

		_checkButton.GetComponentInChildren<LocalizableText>().IDS = value > 0 ? "IDS_BOARD_ACTION_CALL" : "IDS_BOARD_ACTION_CHECK";
		_checkButton.GetComponentInChildren<LocalizableText>().SetParameter(0, Utilities.FormatMoneyShort(value, string.Empty, string.Empty));
	}

	/// <summary>
	/// Turning manual raising off also collapses an open slider, so the next time raising is
	/// allowed the flow starts again from the first step.
	/// </summary>
	void UpdateManualRaisePanel(bool value)
	{
		if (!value)
		{
			_raiseSliderGroup.SetActive(false);
			_raiseButtonIcon.sprite = _raiseSliderOpenIcon;
			DisableRaiseButtonGlow();
		}

		_raiseButton.interactable = value;

		// Alpha zero together with blocksRaycasts off makes the raise button invisible and lets
		// clicks pass through, not just greys it out.
		_raiseButtonCanvasGroup.alpha = value ? 1f : 0f;
		_raiseButtonCanvasGroup.interactable = value;
		_raiseButtonCanvasGroup.blocksRaycasts = value;

		ChangeRaiseButtonLabel();

		// A preset button is shown only when manual raising is on and the button's own model flag
		// is on. The pot button depends only on manual raising, and the all-in button is not
		// touched here.
		_raise12PotButton.gameObject.SetActive(value && Model.ActiveRaise12Button.Value);
		_raise34PotButton.gameObject.SetActive(value && Model.ActiveRaise34Button.Value);
		_raisePotButton.gameObject.SetActive(value);

		_3BBButton.gameObject.SetActive(value && Model.Active3BBButton.Value);
		_9BBButton.gameObject.SetActive(value && Model.Active9BBButton.Value);
	}

	/// <summary>
	/// Moves the bet up to the next whole multiple of the big blind. For example, with a big blind
	/// of 20: a bet of 150 gives 150+20-10 = 160, and a bet of 160 gives 180. If adding a big blind
	/// would pass RaiseMax, the bet becomes RaiseMax. A BigBlind of zero makes the modulo throw.
	/// </summary>
	void OnPlusClick()
	{
		if (_betMoneyCount + Model.BigBlind <= Model.RaiseMax)
		{
			var delta = _betMoneyCount % Model.BigBlind;
			SetBetMoneyCount(_betMoneyCount + Model.BigBlind - delta, true);
		}
		else
		{
			SetBetMoneyCount(Model.RaiseMax, true);
		}
	}

	void On3BBButtonClick()
	{
		SetPredefinedBetMoneyCount(Model.RaiseTo3BB);
	}

	void On9BBButtonClick()
	{
		SetPredefinedBetMoneyCount(Model.RaiseTo9BB);
	}

	void On12StakesButtonClick()
	{
		SetPredefinedBetMoneyCount(Model.RaiseTo12Pot);
	}

	void On34StakesButtonClick()
	{
		SetPredefinedBetMoneyCount(Model.RaiseTo34Pot);
	}

	void OnPotStakesButtonClick()
	{
		SetPredefinedBetMoneyCount(Model.RaiseToPot);
	}

	void OnAllInButtonClick()
	{
		SetPredefinedBetMoneyCount(Model.RaiseMax);
	}

	private void OnAutoFoldAction(bool value)
	{
		Model.AutoFoldEnabled.Value = value;
	}

	private void OnAutoCheckCallAction(bool value)
	{
		Model.AutoCheckCallEnabled.Value = value;
	}

	private void OnAutoCheckFoldAction(bool value)
	{
		Model.AutoCheckFoldEnabled.Value = value;
	}
	private void OnAutoCallAnyAction(bool value)
	{
		Model.AutoCallAnyEnabled.Value = value;
	}

	/// <summary>
	/// Every panel is hidden first, so each state shows only its own panel. States that aren't
	/// listed leave everything hidden.
	/// </summary>
	private void ChangeActionPanelState()
	{
		HideAllPanels();
		switch (Model.ActionPanelState.Value)
		{
			case GameActionPanelState.FOLD:
				ShowFoldActionButtons();
				break;
			case GameActionPanelState.POSTFLOP:
			case GameActionPanelState.PREFLOP:
				ShowActionsPanel();
				break;
			case GameActionPanelState.AUTO:
				ShowAutoActionsPanel();
				// The value 0 passes through SetBetMoneyCount's clamp, so the stored bet actually
				// becomes RaiseMin. For example, RaiseMin 40 gives 40.
				SetBetMoneyCount(0);
				break;
			case GameActionPanelState.DRAW:
				ShowDrawButtons();
				break;
			default:
				HideAllPanels();
				SetBetMoneyCount(0);
				break;
		}

		// Runs after every state change because the visibility rule depends on the table and not
		// only on the model flag.
		CheckLeaveTableButtonActive();
	}

	private void ShowFoldActionButtons()
	{
		_tableActionsPanel.gameObject.SetActive(true);
	}

	private void ShowDrawButtons()
	{
		_drawButton.gameObject.SetActive(true);
	}

	private void ShowActionsPanel()
	{
		_actionsPanel.gameObject.SetActive(true);
		ResetRaisePanel();
		ChangeRaiseButtonLabel();
	}

	private void ShowAutoActionsPanel()
	{
		_autoActionsPanel.gameObject.SetActive(true);
		_planYourAction.gameObject.SetActive(true);
		_autoCheckToggle.gameObject.SetActive(true);
		// Auto-fold is offered only while fold is possible and check/fold is not offered, so the
		// two never show together.
		_autoFoldToggle.gameObject.SetActive(Model.ActiveFoldButtonInteractable.Value && !Model.ActiveAutoCheckFoldButtonInteractable.Value);
		_autoCallAnyToggle.gameObject.SetActive(true);
		_autoCheckFoldToggle.gameObject.SetActive(Model.ActiveAutoCheckFoldButtonInteractable.Value);
	}

	/// <summary>
	/// Also collapses the slider and resets the raise icon and glow, so a newly shown actions panel
	/// always starts at the first raise step.
	/// </summary>
	private void HideAllPanels()
	{
		_raiseSliderGroup.SetActive(false);
		DisableRaiseButtonGlow();
		_raiseButtonIcon.sprite = _raiseSliderOpenIcon;
		_actionsPanel.gameObject.SetActive(false);
		_autoActionsPanel.gameObject.SetActive(false);
		_planYourAction.gameObject.SetActive(false);
		_tableActionsPanel.gameObject.SetActive(false);
		_drawButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clearing the drag flag matters. SetBetMoneyCount sets the slider value, which fires
	/// RaiseSliderValueChange. With the flag cleared, that handler keeps the exact preset amount
	/// instead of snapping it to big blinds.
	/// </summary>
	private void SetPredefinedBetMoneyCount(long betMoney)
	{
		Singleton<EFGame>.Instance.SetLastRaiseInputMethod(Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID), "predefined");

		_betUpdateFromSlider = false;
		SetBetMoneyCount(betMoney);
	}

	/// <summary>
	/// The cap at RaiseMax is applied first and the floor at RaiseMin second, so the floor wins if
	/// RaiseMin is above RaiseMax. For example, with range 40..1000: 1500 gives 1000 and 10 gives
	/// 40.
	/// </summary>
	private void SetBetMoneyCount(long betMoney, bool setTextField = true)
	{
		_betMoneyCount = betMoney > Model.RaiseMax ? Model.RaiseMax : betMoney;
		_betMoneyCount = _betMoneyCount < Model.RaiseMin ? Model.RaiseMin : _betMoneyCount;
		_raiseSliderTooltip.text = Utilities.FormatMoneyShort(_betMoneyCount, string.Empty, string.Empty);

		// Setting the slider value fires RaiseSliderValueChange if the value changed, and that
		// handler writes _betMoneyCount again. The value stored in Model.RaiseTo below is
		// therefore whatever the handler left, which is snapped to big blinds if a drag has set
		// the flag.
		_raiseSlider.value = _betMoneyCount;


		ChangeRaiseButtonLabel();
		// Replaces the short-format amount that ChangeRaiseButtonLabel just set with the delimited
		// format.
		_raiseButton.GetComponentInChildren<LocalizableText>().SetParameter(0, Utilities.FormatMoneyDelimiter(_betMoneyCount, "undefined"));

		// ResetRaisePanel reads this value back, so the amount survives a panel reset.
		Model.RaiseTo = _betMoneyCount;

		UpdateBetIcon();
	}

	/// <summary>
	/// Picks the icon of the first mapping whose Value is at least the bet, or the last mapping's
	/// icon at or above its Value. For example, with values 100, 500 and 1000: 300 gives the 500
	/// icon and 2000 gives the 1000 icon. Because the last entry always matches below its own
	/// Value, Find never returns null here. An empty list makes Last() throw.
	/// </summary>
	void UpdateBetIcon()
	{
		if (_betMoneyCount >= _gamechipsMappings.Last().Value)
		{
			_betIcon.sprite = _gamechipsMappings.Last().Icon;
		}
		else
		{
			_betIcon.sprite = _gamechipsMappings.Find(x => _betMoneyCount <= x.Value).Icon;
		}
	}

	/// <summary>
	/// The slider range is set before the amount so that SetBetMoneyCount's slider write is not
	/// clamped to a stale range.
	/// </summary>
	private void ResetRaisePanel()
	{
		_raiseSlider.minValue = Model.RaiseMin;
		_raiseSlider.maxValue = Model.RaiseMax;

		SetBetMoneyCount(Model.RaiseTo, true);
		UpdateBetIcon();
	}

	/// <summary>
	/// Unlike SetBetMoneyCount, this handler does not write Model.RaiseTo. A dragged amount lives
	/// only in _betMoneyCount until RaiseButtonClick sends it.
	/// </summary>
	private void RaiseSliderValueChange(float raiseValue)
	{
		if (_betUpdateFromSlider)
		{
			// Snaps a dragged value to whole big blinds, caps it at RaiseMax and lifts it to
			// RaiseMin. Example: big blind 20, slider at 157 gives 8*20 = 160. A value set by code
			// is taken unrounded, because SetBetMoneyCount has already clamped it.
			_betMoneyCount = (long) Mathf.Max(Mathf.Min((Mathf.RoundToInt(raiseValue / Model.BigBlind) * Model.BigBlind), Model.RaiseMax), Model.RaiseMin);
		}
		else
		{
			_betMoneyCount = (long) raiseValue;
		}

		_raiseSliderTooltip.text = Utilities.FormatMoneyShort(_betMoneyCount, string.Empty, string.Empty);

		ChangeRaiseButtonLabel();
		_raiseButton.GetComponentInChildren<LocalizableText>().SetParameter(0, Utilities.FormatMoneyDelimiter(_betMoneyCount, "undefined"));
		// Runs on every change so that a preset button whose amount now equals the bet shows as
		// selected.
		UpdateRaiseSliderButtons();

		UpdateBetIcon();
	}

	/// <summary>
	/// Each preset button is compared with the current bet. A match makes it non-interactable, and
	/// its disabled colour is then the pressed colour, so it reads as selected. For example, a bet
	/// equal to RaiseTo3BB leaves only the 3BB button looking pressed.
	/// </summary>
	private void UpdateRaiseSliderButtons()
	{
		UpdateButton(_3BBButton, Model.Active3BBButtonInteractable.Value, (_betMoneyCount == Model.RaiseTo3BB), _raiseSliderButtonNormalColor, _raiseSliderButtonHighlightedColor, _raiseSliderButtonPressedColor);
		UpdateButton(_9BBButton, Model.Active9BBButtonInteractable.Value, (_betMoneyCount == Model.RaiseTo9BB), _raiseSliderButtonNormalColor, _raiseSliderButtonHighlightedColor, _raiseSliderButtonPressedColor);
		UpdateButton(_raise12PotButton, Model.ActiveRaise12ButtonInteractable.Value, (_betMoneyCount == Model.RaiseTo12Pot), _raiseSliderButtonNormalColor, _raiseSliderButtonHighlightedColor, _raiseSliderButtonPressedColor);
		UpdateButton(_raise34PotButton, Model.ActiveRaise34ButtonInteractable.Value, (_betMoneyCount == Model.RaiseTo34Pot), _raiseSliderButtonNormalColor, _raiseSliderButtonHighlightedColor, _raiseSliderButtonPressedColor);
		UpdateButton(_raisePotButton, Model.ActiveRaisePotButtonInteractable.Value, (_betMoneyCount == Model.RaiseToPot), _raiseSliderButtonNormalColor, _raiseSliderButtonHighlightedColor, _raiseSliderButtonPressedColor);
		UpdateButton(_allinButton, Model.ActiveAllInButtonInteractable.Value, (_betMoneyCount == Model.RaiseMax), _raiseSliderButtonNormalColor, _raiseSliderButtonHighlightedColor, _raiseSliderButtonPressedColor);
	}

	private void UpdateButton(Button button, bool modelInteractable, bool pressed, Color normalColor, Color highlightedColor, Color pressedColor)
	{
		ColorBlock colorBlock = button.colors;
		colorBlock.normalColor = normalColor;
		colorBlock.highlightedColor = highlightedColor;
		colorBlock.pressedColor = pressedColor;
		// Pressed colour as the disabled colour marks the selected preset. A button the model
		// disables falls back to the normal colour and is also dimmed to 0.15 alpha below.
		colorBlock.disabledColor = modelInteractable ? pressedColor : normalColor;
		button.colors = colorBlock;
		button.interactable = modelInteractable && !pressed;
		// Each preset button needs a CanvasGroup, otherwise GetComponent returns null and the next
		// line throws.
		CanvasGroup buttonCanvasGroup = button.GetComponent<CanvasGroup>();
		buttonCanvasGroup.interactable = button.interactable;
		// Raycasts stay blocked even on a disabled button, so clicks on it do not fall through to
		// what lies beneath.
		buttonCanvasGroup.blocksRaycasts = true;
		buttonCanvasGroup.alpha = modelInteractable ? 1f : 0.15f;
	}

	/// <summary>
	/// Records that the slider was used, but does not set the drag flag. A click alone therefore
	/// takes the raw value unless an earlier drag has set the flag.
	/// </summary>
	private void RaiseSliderPointerClick()
	{
		if (Model != null)
		{
			Singleton<EFGame>.Instance.SetLastRaiseInputMethod(Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID), "slider");
		}
	}

	/// <summary>
	/// One chip threshold and its icon, edited as a list in the inspector. UpdateBetIcon reads the
	/// list in ascending order of Value.
	/// </summary>
	[System.Serializable]
	public class GamechipsMapping
	{
		public long Value;
		public Sprite Icon;
	}
}
