/*
 * Shows the buy-in or rebuy window, where a slider picks the total stack the player wants on the
 * table. Closing the window sends the chosen amount through the controller. Bind listens to the
 * model so the header, toggles and slider bounds follow it. The slider range is the model's
 * minimum and maximum plus the money already on the table, and the maximum is capped by bankroll
 * when the bankroll covers the minimum. For non-rebuy windows, a TimerService subscription counts
 * down CLOSE_TIME and then calls Close, which marks the choice as cancelled by setting
 * _currentValue to -1 before CloseWindow sends its message.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class BuyInWindowView : BaseWindowView<BuyInWindowModel, BuyInWindowController<BuyInWindowModel>>
{
    [SerializeField]
    private LocalizableText _headerText;

    [SerializeField]
    private SliderToggle _autoTopUp;
    [SerializeField]
    private SliderToggle _autoRebuy;

    [SerializeField]
    private Text _currentStakeText;

    [SerializeField]
    private Slider _buyinSlider;
    [SerializeField]
    private Image _gamechipsImage;
    [SerializeField]
    private Sprite[] _gamechipsSprites;

    [SerializeField]
    private Text _timer;

    [SerializeField]
    private Button _playButton;

    [SerializeField]
    private ContextualOffer _contextualOffer;

    [SerializeField]
    private GameObject _sliderFillArea;
    [SerializeField]
    private GameObject _sliderHandleArea;

    /// <summary>
    /// Time added to the current server time when a non-rebuy type is set, giving the deadline at
    /// which the window closes itself.
    /// </summary>
    private const uint CLOSE_TIME = 55;

    /// <summary>
    /// Total stack chosen on the slider, including MoneyOnTable; Close sets it to -1.
    /// </summary>
    private long _currentValue;

    /// <summary>
    /// Server time at which UpdateTimer closes the window.
    /// </summary>
    private long _lifeTimestamp;

    public override void OnBackAction()
    {
        Close();
    }

    public override void CloseWindow()
    {
        // Removed before the buy-in is sent, so OnBankrollChange no longer runs for this window
        // while it closes.
        Model.Bankroll.RemoveAllListeners(this);

        // A non-negative value is a chosen total, so only the chips to add are requested; for
        // example, a total of 5000 with 2000 on the table sends 3000.
        if (_currentValue >= 0)
        {
            if (Model.Type.Value == BuyInType.REBUY)
            {
                GameTableLogic gameTableLogic = Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID);
                PlayerSlotLogic heroSlotLogic = gameTableLogic.GetHeroSlotLogic();

                long wager = heroSlotLogic.BetsHand;
                // For a rebuy, the hero's bets in the current hand are added back: a total of
                // 5000, 2000 on the table and a 500 bet gives 3500.
                long rebuyAmount = _currentValue - Model.MoneyOnTable.Value + wager;

                Controller.SendBuyInMessage(rebuyAmount, Model.TableGID);

                // Non-tournament tables report tournament id 0 in the rebuy event.
                int tournamentId = gameTableLogic.IsTournamentTable ? gameTableLogic.TournamentID : 0;
                Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGame>.Instance.CreateRebuyEvent("window", Singleton<TableManager>.Instance.TableIDFromTableGID(Model.TableGID), rebuyAmount, gameTableLogic.SmallBlind, tournamentId, rebuyAmount));
            }
            else
            {
                Controller.SendBuyInMessage(_currentValue - Model.MoneyOnTable.Value, Model.TableGID);
            }
        }
        else
        {
            // After Close, _currentValue is -1, so -1 is the amount sent.
            Controller.SendBuyInMessage(_currentValue, Model.TableGID);
        }

        base.CloseWindow();
    }

    public void OnAutoTopUpClick()
    {
        // The clicked toggle's new state is the inverse of its current IsOn, and the other
        // toggle's state is passed so the controller can switch it off.
        Controller.SetAutoTopUp(!_autoTopUp.IsOn, _autoRebuy.IsOn);
    }

    public void OnAutoRebuyClick()
    {
        Controller.SetAutoRebuy(_autoTopUp.IsOn, !_autoRebuy.IsOn);
    }

    protected override void Bind()
    {
        base.Bind();

        Model.Type.AddListener(value =>
        {
            _headerText.IDS = value == BuyInType.REBUY ? "IDS_BOARD_ACTION_REBUY" : "IDS_BUYIN";

            // Only non-rebuy types start a countdown; each such value sets a new deadline and
            // subscribes UpdateTimer.
            if (value != BuyInType.REBUY)
            {
                _lifeTimestamp = TimeUtils.GetCurrentServerTime() + CLOSE_TIME;
                Singleton<TimerService>.Instance.Subscribe(UpdateTimer);
            }
        }, true);

        Model.AutoTopUp.AddListener(value =>
        {
            _autoTopUp.IsOn = value;
            // Turning auto top-up on forces the selection to the maximum; turning it off leaves
            // the value alone, because SetControlsActive acts only on false.
            SetControlsActive(!value);
        }, true);

        Model.AutoRebuy.AddListener(value =>
        {
            _autoRebuy.IsOn = value;
        }, true);

        // A change to any range input recomputes the slider bounds.
        Model.MinValue.AddListener(value => { UpdateMoney(); }, true);
        Model.MaxValue.AddListener(value => { UpdateMoney(); }, true);
        Model.MoneyOnTable.AddListener(value => { UpdateMoney(); }, true);

        Model.Bankroll.AddListener(OnBankrollChange, true);

        // The window opens with the largest allowed stack selected.
        SetCurrentValue(GetCalculatedMaxValue());
        _buyinSlider.value = GetCalculatedMaxValue();

        // Contextual Offer
        _contextualOffer.UpdateBuyIn(GetCalculatedMinValue());
        _contextualOffer.SendAnalytic();
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.Type.RemoveAllListeners(this);
        Model.AutoTopUp.RemoveAllListeners(this);
        Model.AutoRebuy.RemoveAllListeners(this);
        Model.MinValue.RemoveAllListeners(this);
        Model.MaxValue.RemoveAllListeners(this);
        Model.MoneyOnTable.RemoveAllListeners(this);
        Model.Bankroll.RemoveAllListeners(this);
    }

    protected override void Awake()
    {
        base.Awake();

        _autoTopUp.OnClick += OnAutoTopUpClick;
        _autoRebuy.OnClick += OnAutoRebuyClick;

        _playButton.onClick.AddListener(CloseWindow);
        _buyinSlider.onValueChanged.AddListener(OnBuyInSliderChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _autoTopUp.OnClick -= OnAutoTopUpClick;
        _autoRebuy.OnClick -= OnAutoRebuyClick;

        _playButton.onClick.RemoveListener(CloseWindow);
        _buyinSlider.onValueChanged.RemoveListener(OnBuyInSliderChanged);

        // Guarded because the TimerService instance may be null at this point.
        if (Singleton<TimerService>.Instance != null)
        {
            Singleton<TimerService>.Instance.Unsubscribe(UpdateTimer);
        }
    }

    private void OnBuyInSliderChanged(float value)
    {
        // The slider value is truncated to whole chips.
        SetCurrentValue((long) value);
    }

    private void OnBankrollChange(long bankroll)
    {
        // If the bankroll cannot cover the minimum total stack, the window is dismissed and an
        // out-of-gamechips window quoting that minimum is shown for the table.
        if (bankroll < GetCalculatedMinValue())
        {
            Close();

            OutOfGamechipsWindowView window = Singleton<WindowViewFactory>.Instance.CreateOutOfGamechipsWindow(LocalizationManager.GetText("IDS_MORE_GC_WINDOW", GetCalculatedMinValue()), false, Model.TableGID) as OutOfGamechipsWindowView;
            Singleton<WindowsManager>.Instance.ShowWindow(window, Model.TableGID);
        }
    }

    private void Close()
    {
        // Marks the choice as cancelled, so CloseWindow takes its -1 branch.
        _currentValue = -1;

        if (Singleton<TimerService>.Instance != null)
        {
            Singleton<TimerService>.Instance.Unsubscribe(UpdateTimer);
        }

        CloseWindow();
    }

    private long GetCalculatedMinValue()
    {
        // Minimum total stack: a MinValue of 1000 with 2000 on the table gives 3000.
        return Model.MinValue.Value + Model.MoneyOnTable.Value;
    }

    private long GetCalculatedMaxValue()
    {
        long calculatedMaxValue = Model.MaxValue.Value + Model.MoneyOnTable.Value;
        // When the bankroll is below the minimum, the bankroll cap is skipped; otherwise, for
        // example, MaxValue 10000 with 2000 on the table and a bankroll of 8000 gives 8000.
        if (Model.Bankroll.Value < GetCalculatedMinValue())
        {
            return calculatedMaxValue;
        }

        return Math.Min(Model.Bankroll.Value, calculatedMaxValue);
    }

    private void UpdateMoney()
    {
        _buyinSlider.minValue = GetCalculatedMinValue();
        _buyinSlider.maxValue = GetCalculatedMaxValue();

        // A zero MaxValue snaps the selection to the maximum.
        if (Model.MaxValue.Value == 0)
        {
            SetControlsActive(false);
        }
        // The slider is hidden when min equals max, and the fixed amount is then shown only as
        // text.
        _buyinSlider.gameObject.SetActive(_buyinSlider.minValue != _buyinSlider.maxValue);
    }

    private void SetControlsActive(bool active)
    {
        if (!active)
        {
            // Only deactivation does anything here: it forces both the stored value and the slider
            // to the maximum.
            SetCurrentValue(GetCalculatedMaxValue());

            _buyinSlider.value = GetCalculatedMaxValue();
        }
    }

    private void SetCurrentValue(long money)
    {
        _currentValue = money;

        _currentStakeText.text = Utilities.FormatMoneyDelimiter(_currentValue);

        _gamechipsImage.sprite = GetGamechipsSprite();
    }

    private Sprite GetGamechipsSprite()
    {
        // Degenerate cases (an empty or inverted range, or a minimum above the bankroll) show the
        // last sprite.
        if (Model.MaxValue.Value == Model.MinValue.Value
            || Model.MinValue.Value > Model.MaxValue.Value
            || Model.MinValue.Value > Model.Bankroll.Value)
        {
            return _gamechipsSprites[_gamechipsSprites.Length - 1];
        }

        // Fraction of the model's range chosen: with min 1000, max 5000, 2000 on the table and a
        // value of 5000, this gives (5000-2000-1000)/4000 = 0.5, which is sprite 2 of 4. The Min
        // call keeps a fraction of 1 on the last sprite.
        float index = (float) (_currentValue - Model.MoneyOnTable.Value - Model.MinValue.Value) / (Model.MaxValue.Value - Model.MinValue.Value);
        return _gamechipsSprites[Mathf.Min(Mathf.FloorToInt(_gamechipsSprites.Length * index), _gamechipsSprites.Length - 1)];
    }

    private void UpdateTimer(long serverTime)
    {
        // Time left until the deadline; at zero or below, the window closes itself.
        long currentInterval = _lifeTimestamp - serverTime;
        if (currentInterval > 0)
        {
            _timer.text = "(" + TimeUtils.ConvertTimestampToSignificantParts(currentInterval) + ")";
        }
        else
        {
            Close();
        }
    }
}
