/*
 * Renders one arena entry as a clickable card. A placeholder shows only a lock; otherwise the card
 * shows the prize pool, one entry mode (free entry, ticket count, countdown to the next free
 * entry, or none) and an open/close banner. Bind lays the card out once from the model, attaches
 * the external click action and, for non-placeholders, subscribes UpdateTimers to the
 * TimerService, which passes server time on each tick. UpdateTimers refreshes the countdown texts
 * and uses the previous tick's time to spot the moment an open or close time is passed, then
 * rebuilds the banner through UpdateClosedMessage. When the free-entry wait runs out, it raises
 * OnRequestBonusRefresh so the owner can fetch new bonus data.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayArenaButtonView : View<PlayArenaButtonModel, EmptyController<PlayArenaButtonModel>>
{

    /// <summary>
    /// Action to assign when click on this button
    /// </summary>
    public UnityEngine.Events.UnityAction OnClick;

    /// <summary>
    /// Event to request Bonus Refresh
    /// </summary>
    public UnityEngine.Events.UnityAction OnRequestBonusRefresh;


    [SerializeField] private LocalizableText _arenaName;
    [SerializeField] private Image _background;
    [SerializeField] private GameObject _contentGroup;
    [SerializeField] private GameObject _lockedIcon;
    [SerializeField] private Text _prizeValue;
    [SerializeField] private Text _prizeDescription;
    [SerializeField] private GameObject _ticketGroup;
    [SerializeField] private Text _ticketCount;
    [SerializeField] private GameObject _freeEntry;
    [SerializeField] private LocalizableText _freeEntryCountdown;
    [SerializeField] private Button _button;
    [SerializeField] private UIPolyLine _closedBackground;
    [SerializeField] private LocalizableText _closedMessage;
    [SerializeField] private GameObject _closedCardsIcon;
    [SerializeField] private GameObject _closedTimerIcon;
    [SerializeField] private Color _backgroundClosed;
    [SerializeField] private Color _backgroundWaitToOpen;
    [SerializeField] private Color _backgroundWaitToClose;
    [SerializeField] private Color _labelClosed;
    [SerializeField] private Color _labelWaitToOpen;
    [SerializeField] private Color _labelWaitToClose;
    /// <summary>
    /// Server time of the last layout or tick, compared against the open and close times to find
    /// the one tick that crosses them.
    /// </summary>
    private long _updateTimestamp;
    /// <summary>
    /// Copied from the model in UpdateLayout; while true, UpdateTimers never asks for a bonus
    /// refresh.
    /// </summary>
    private bool _hasFreeEntry;

    public void SetTitle(string ids)
    {
        _arenaName.IDS = ids;
    }

    /// <summary>
    /// A null sprite keeps the current background, but the text colours are still applied.
    /// </summary>
    public void SetBackground(Sprite sprite, Color prizeFontColor)
    {
        if (sprite != null)
        {
            _background.sprite = sprite;
        }

        var descFontColor = new Color(1, 1, 1, 0.5f);
        _prizeValue.color = prizeFontColor;
        // Multiplying by (1,1,1,0.5) keeps the RGB and halves the alpha, so an opaque prize colour
        // gives a half-transparent description.
        _prizeDescription.color = prizeFontColor * descFontColor;
    }

    public void UpdateLayout()
    {
        // A placeholder shows no content, banner or timers and cannot be clicked; Bind also skips
        // the timer subscription for it.
        if (Model.Placeholder)
        {
            _contentGroup.SetActive(false);
            _lockedIcon.SetActive(true);
            _closedBackground.gameObject.SetActive(false);
            _button.interactable = false;
        }
        else
        {
            _contentGroup.SetActive(true);
            _lockedIcon.SetActive(false);

            // Update Arena Info
            _prizeValue.text = Utilities.FormatMoneyDelimiter(Model.MaxPrizePool);
            _hasFreeEntry = Model.FreeEntryAvailable;
            // Entry modes are checked in priority order: free entry, then tickets, then a
            // countdown if a free entry can be earned, otherwise nothing.
            if (_hasFreeEntry)
            {
                _freeEntry.SetActive(true);
                _freeEntryCountdown.gameObject.SetActive(false);
                _ticketGroup.SetActive(false);
            }
            else if (Model.TicketsCount > 0)
            {
                _freeEntry.SetActive(false);
                _freeEntryCountdown.gameObject.SetActive(false);
                _ticketGroup.SetActive(true);
                // For example, 3 tickets are shown as "x3".
                _ticketCount.text = "x" + Model.TicketsCount;
            }
            else if (Model.CanHaveFreeEntry)
            {
                _freeEntry.SetActive(false);
                _freeEntryCountdown.gameObject.SetActive(true);
                _ticketGroup.SetActive(false);
            }
            else
            {
                _freeEntry.SetActive(false);
                _freeEntryCountdown.gameObject.SetActive(false);
                _ticketGroup.SetActive(false);
            }

            long currentTimestamp = TimeUtils.GetCurrentServerTime();
            // The stored time equals the time passed in, so the crossing checks in UpdateTimers
            // cannot fire here; the banner is therefore built by the explicit call below.
            _updateTimestamp = currentTimestamp;
            // Update Timers texts including closed message
            UpdateTimers(currentTimestamp);
            // Update Closed messages
            UpdateClosedMessage(currentTimestamp);
        }
    }

    /// <summary>
    /// OnClick must be assigned before Bind, because a null action is skipped and later assignments
    /// are not attached. Unbind removes whatever OnClick holds at that point.
    /// </summary>
    protected override void Bind()
    {
        UpdateLayout();
        if (OnClick != null)
        {
            _button.onClick.AddListener(OnClick);
        }

        if (!Model.Placeholder)
        {
            Singleton<TimerService>.Instance.Subscribe(UpdateTimers);
        }
    }

    protected override void Unbind()
    {

        if (OnClick != null)
        {
            _button.onClick.RemoveListener(OnClick);
        }

        // Skips unsubscribing when the TimerService instance is null. The placeholder test matches
        // the one in Bind.
        if (Singleton<TimerService>.Instance != null && !Model.Placeholder)
        {
            Singleton<TimerService>.Instance.Unsubscribe(UpdateTimers);
        }
    }

    private void UpdateTimers(long serverTime)
    {

        // For example, with the free-entry time at 500 and a tick at 501, the countdown shows zero
        // and a refresh is requested. This repeats on every tick until new model data arrives.
        if (!_hasFreeEntry && Model.CanHaveFreeEntry && serverTime > Model.FreeEntryTimestamp)
        {
            _freeEntryCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(0));
            OnRequestBonusRefresh?.Invoke();
        }
        else
        {
            // Shows the remaining wait, for example 600 - 540 = 60.
            _freeEntryCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(Model.FreeEntryTimestamp - serverTime));
        }
        // A zero or negative OpenTimestamp means there is no open timer.
        if (Model.OpenTimestamp > 0)
        {
            // For example, a previous tick at 99, an open time of 100 and this tick at 101 rebuild
            // the banner once. Later ticks see _updateTimestamp at 101 and skip this branch.
            if (_updateTimestamp < Model.OpenTimestamp && serverTime >= Model.OpenTimestamp)
            {
                UpdateClosedMessage(serverTime);
            }
            else if (serverTime < Model.OpenTimestamp)
            {
                _closedMessage.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(Model.OpenTimestamp - serverTime));
            }
        }
        if (Model.CloseTimestamp > 0)
        {
            if (_updateTimestamp < Model.CloseTimestamp && serverTime >= Model.CloseTimestamp)
            {
                UpdateClosedMessage(serverTime);
            }
            else if (serverTime >= Model.OpenTimestamp && serverTime < Model.CloseTimestamp)
            {
                _closedMessage.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(Model.CloseTimestamp - serverTime));
            }
        }
        // Stored last, so both checks above compare against the previous tick.
        _updateTimestamp = serverTime;
    }

    /// <summary>
    /// Chooses the banner style. An open arena shows the banner only when it has a close timer, and
    /// its button is enabled. A closed arena always shows the banner, either waiting to open or
    /// coming soon, and its button is disabled.
    /// </summary>
    private void UpdateClosedMessage(long serverTime)
    {
        if (Model.IsOpen)
        {
            // Is the model open and close timers are on
            if (Model.CloseTimestamp > 0)
            {
                _closedBackground.color = _backgroundWaitToClose;
                _closedBackground.fill = _backgroundWaitToClose;
                // The label colour is set on the Text component of the same object as the
                // localizable text.
                _closedMessage.GetComponent<Text>().color = _labelWaitToClose;
                // Parameter 0 of this text is filled with the remaining time by UpdateTimers.
                _closedMessage.IDS = "IDS_MOBILE_ARENA_CLOSE_TIMER_SHORT";
                _closedBackground.gameObject.SetActive(true);
                _closedTimerIcon.SetActive(true);
                _closedCardsIcon.SetActive(false);
            }
            else
            {
                _closedBackground.gameObject.SetActive(false);
            }
            _button.interactable = true;
        }
        else
        {
            // is the model closed and there is an open timer
            if (Model.OpenTimestamp > 0 && serverTime < Model.OpenTimestamp)
            {
                _closedBackground.color = _backgroundWaitToOpen;
                _closedBackground.fill = _backgroundWaitToOpen;
                _closedMessage.GetComponent<Text>().color = _labelWaitToOpen;
                _closedMessage.IDS = "IDS_MOBILE_ARENA_OPEN_TIMER_SHORT";
                _closedTimerIcon.SetActive(true);
                _closedCardsIcon.SetActive(false);
            }
            else
            {
                // The arena is closed with no future open time, so the cards icon replaces the
                // timer icon.
                _closedBackground.color = _backgroundClosed;
                _closedBackground.fill = _backgroundClosed;
                _closedMessage.GetComponent<Text>().color = _labelClosed;
                _closedMessage.IDS = "IDS_MOBILE_COMING_SOON";
                _closedTimerIcon.SetActive(false);
                _closedCardsIcon.SetActive(true);
            }
            _closedBackground.gameObject.SetActive(true);
            _button.interactable = false;
        }
    }
}
