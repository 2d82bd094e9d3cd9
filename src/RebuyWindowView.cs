/*
 * Shows tournament rebuy and add-on choices. Bind fills the price labels and subscribes to the
 * balance, so UpdateButtons shows only options that are both allowed and affordable. Bind then
 * picks one of three modes. Bankruptcy (the REBUY_DOUBLE bit) and the add-on break start a
 * countdown against server time that closes the window when it runs out; plain rebuy mode shows
 * the price and stack with no timer. The mode also fixes the source string sent with every
 * request. Each choice sends its command through the controller and then closes the window.
 */
using Core.Views;

using System;

using UnityEngine;
using UnityEngine.UI;

public class RebuyWindowView : BaseWindowView<RebuyWindowModel, RebuyWindowController<RebuyWindowModel>>
{
    [SerializeField]
    Button _rebuyButton;
    [SerializeField]
    Button _doubleRebuyButton;
    [SerializeField]
    Button _addonButton;
    [SerializeField]
    Button _rebuyAddonButton;
    [SerializeField]
    Button _buyGamechipsButton;

    [SerializeField]
    LocalizableText _info;

    /// <summary>
    /// Countdown length for bankruptcy mode, in server-time units, which UpdateTimer shows as
    /// seconds left.
    /// </summary>
    const int AUTO_CLOSE_DELAY = 15;

    /// <summary>
    /// Analytics source chosen in Bind: "bankruptcy", "addon_break" or "rebuys".
    /// </summary>
    private string _showWindowSource;
    /// <summary>
    /// Server time at which the timed modes close the window; plain rebuy mode never reads it.
    /// </summary>
    private long _lifeTimestamp;

    protected override void Awake()
    {
        base.Awake();

        _rebuyButton.onClick.AddListener(OnRebuyClicked);
        _doubleRebuyButton.onClick.AddListener(OnDoubleRebuyClicked);
        _addonButton.onClick.AddListener(OnAddonClicked);
        _rebuyAddonButton.onClick.AddListener(OnRebuyAddonClicked);
        _buyGamechipsButton.onClick.AddListener(OnBuyGamechpisClicked);
    }

    protected override void Bind()
    {
        base.Bind();

        // The REBUY_DOUBLE action bit serves as the bankrupt flag: it selects the timed mode and
        // makes back navigation send a decline.
        var isBankrupt = Model.TableActionButtons[(int)TablePlayerActionType.REBUY_DOUBLE];
        // The double price appears on the double rebuy and rebuy-plus-add-on labels; the rebuy
        // and add-on labels show the single rebuy price.
        var doubleRebuy = Utilities.FormatMoneyShort(Model.Rebuy * 2, String.Empty, String.Empty);
        var rebuy = Utilities.FormatMoneyShort(Model.Rebuy, String.Empty, String.Empty);
        var rebuyLabel = _rebuyButton.GetComponentInChildren<LocalizableText>();
        rebuyLabel.SetParameters(new System.Collections.Generic.List<string> { "(" + rebuy + ")" });
        var doubleRebuyLabel = _doubleRebuyButton.GetComponentInChildren<LocalizableText>();
        doubleRebuyLabel.SetParameters(new System.Collections.Generic.List<string> { "(" + doubleRebuy + ")" });
        var addonLabel = _addonButton.GetComponentInChildren<LocalizableText>();
        addonLabel.SetParameters(new System.Collections.Generic.List<string> { "(" + rebuy + ")" });
        var rebuyAddonLabel = _rebuyAddonButton.GetComponentInChildren<LocalizableText>();
        rebuyAddonLabel.SetParameters(new System.Collections.Generic.List<string> { "(" + doubleRebuy + ")" });
        // The balance listener keeps button visibility in step with money changes while the window
        // is open.
        Model.OurMoney.AddListener(UpdateButtons, true);

        _lifeTimestamp = TimeUtils.GetCurrentServerTime();

        if (isBankrupt)
        {
            _info.IDS = "IDS_REBUY_PANEL_REQUIRED_INFO";
            // E.g. server time 1000 gives a close time of 1015.
            _lifeTimestamp += AUTO_CLOSE_DELAY;

            TimerService.Instance.Subscribe(UpdateTimer, false);
            _showWindowSource = "bankruptcy";
        }
        else if (Model.BlindsType == BlindsLevelType.ADDON_BREAK)
        {
            _info.IDS = "IDS_TOURNAMENT_ADDON_BREAK_IN_PROGRESS";
            // In the break mode the deadline is the remaining break time taken from the model.
            _lifeTimestamp += Model.BreakTimeLeft;

            TimerService.Instance.Subscribe(UpdateTimer, false);
            _showWindowSource = "addon_break";
        }
        else
        {
            _info.IDS = "IDS_TOURNAMENT_REBUY";
            // Parameter 1 holds the stack here; in the timed modes UpdateTimer writes the
            // countdown into parameter 1 instead.
            _info.SetParameter(0, Utilities.FormatMoneyShort(Model.Rebuy, String.Empty, String.Empty));
            _info.SetParameter(1, Utilities.FormatMoneyShort(Model.StackRebuy, String.Empty, String.Empty));
            _showWindowSource = "rebuys";
        }
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.OurMoney.RemoveAllListeners(this);

        if (TimerService.Instance != null)
        {
            TimerService.Instance.Unsubscribe(UpdateTimer);
        }
    }

    protected override void OnDestroy()
    {
        _rebuyButton.onClick.RemoveAllListeners();
        _doubleRebuyButton.onClick.RemoveAllListeners();
        _addonButton.onClick.RemoveAllListeners();
        _rebuyAddonButton.onClick.RemoveAllListeners();
        _buyGamechipsButton.onClick.RemoveAllListeners();

        base.OnDestroy();
    }

    public override void OnBackAction()
    {
        // When bankrupt, backing out sends an explicit decline before the window closes.
        if (Model.TableActionButtons[(int)TablePlayerActionType.REBUY_DOUBLE])
        {
            Controller.SendRebuyRequest(Model, UserCommandType.EUCMD_TOURNAMENT_DONT_REBUY, _showWindowSource);
        }

        base.OnBackAction();
    }

    private void UpdateButtons(long ourMoney)
    {
        // Each option needs its action bit and enough money: rebuy and add-on cost Rebuy, while
        // double and rebuy-plus-add-on cost twice that; e.g. Rebuy 100 and money 150 show the
        // single rebuy and hide the double.
        _rebuyButton.gameObject.SetActive(Model.TableActionButtons[(int)TablePlayerActionType.REBUY] && !(ourMoney < Model.Rebuy));
        _doubleRebuyButton.gameObject.SetActive(Model.TableActionButtons[(int)TablePlayerActionType.REBUY_DOUBLE] && !(ourMoney < Model.Rebuy * 2));
        _addonButton.gameObject.SetActive(Model.TableActionButtons[(int)TablePlayerActionType.ADDON] && !(ourMoney < Model.Rebuy));
        _rebuyAddonButton.gameObject.SetActive(Model.TableActionButtons[(int)TablePlayerActionType.REBUY_PLUS_ADDON] && !(ourMoney < Model.Rebuy * 2));
        // The buy-gamechips button appears only when none of the four purchase options is visible.
        _buyGamechipsButton.gameObject.SetActive(!_rebuyButton.gameObject.activeSelf && !_doubleRebuyButton.gameObject.activeSelf && !_addonButton.gameObject.activeSelf && !_rebuyAddonButton.gameObject.activeSelf);
    }

    private void OnRebuyClicked()
    {
        Controller.SendRebuyRequest(Model, UserCommandType.EUCMD_TOURNAMENT_REBUY, _showWindowSource);
        CloseWindow();
    }

    private void OnDoubleRebuyClicked()
    {
        Controller.SendRebuyRequest(Model, UserCommandType.EUCMD_TOURNAMENT_REBUY_DOUBLE, _showWindowSource);
        CloseWindow();
    }

    private void OnAddonClicked()
    {
        Controller.SendRebuyRequest(Model, UserCommandType.EUCMD_TOURNAMENT_ADDON, _showWindowSource);
        CloseWindow();
    }

    private void OnRebuyAddonClicked()
    {
        Controller.SendRebuyRequest(Model, UserCommandType.EUCMD_TOURNAMENT_REBUY_PLUS_ADDON, _showWindowSource);
        CloseWindow();
    }

    private void OnBuyGamechpisClicked()
    {
        Controller.BuyGameChipsClicked();
        CloseWindow();
    }

    private void UpdateTimer(long serverTime)
    {
        // E.g. a close time of 1015 at server time 1003 shows 12 left; at 1015 or later the window
        // closes.
        var secondsLeft = _lifeTimestamp - serverTime;
        
        if (secondsLeft > 0)
        {
            _info.SetParameter(1, "<b><color=#D3F8FFFF>(" + TimeUtils.ConvertTimestampToSignificantParts(secondsLeft) + ")</color></b>");
        }
        else
        {
            CloseWindow();
        }
    }
}
