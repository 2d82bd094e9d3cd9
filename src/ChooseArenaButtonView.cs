/*
 * Draws one jackpot-arena button from its ChooseArenaButtonModel and from the PlayArenaButtonModel
 * found under the same arena name in the dashboard play model. Bind looks up that arena model,
 * subscribes to player stats, the timer service, view changes and dashboard scrolling, then runs
 * UpdateLayout. UpdateLayout rebuilds the title, prizes, buy-in, registration, lock panel and
 * timers. Timer ticks only refresh countdowns, and rebuild the timer panel when server time
 * crosses the open or close timestamp. A click passes the arena name with the current ticket and
 * free-entry flags to OnClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ChooseArenaButtonView : View<ChooseArenaButtonModel, EmptyController<ChooseArenaButtonModel>>
{
    /// <summary>
    /// Invoked with arena name, ticket-entry flag and free-entry flag. It must be assigned before
    /// Bind, because Bind only adds the button listener when it is non-null.
    /// </summary>
    public UnityAction<string, bool, bool> OnClick;

    [SerializeField]
    private IconTextList _prizes;
    [SerializeField]
    private GameObject _buyinIconTicket;
    [SerializeField]
    private GameObject _buyinIconGamechips;
    [SerializeField]
    private GameObject _buyinIconGold;
    [SerializeField]
    private LocalizableText _buyinValue;

    [SerializeField]
    private GameObject _freeEntryGroup;
    [SerializeField]
    private LocalizableText _freeEntryCountdown;
    [SerializeField]
    private GameObject _closeTimerPanelGroup;
    [SerializeField]
    private LocalizableText _closeTimerPanelCountdown;

    [SerializeField]
    private GameObject _registeredGroup;
    [SerializeField]
    private Text _signedPlayers;

    [SerializeField]
    private Image _background;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private LocalizableText _title;

    [SerializeField]
    private GameObject _lockedPanel;
    [SerializeField]
    private GameObject _lockedLabel;
    [SerializeField]
    private Image _lockedImage;

    /// <summary>
    /// Set through ArenaName before Bind, since Bind uses it to look up _arenaModel.
    /// </summary>
    string _arenaName;
    Color _arenaColor;

    /// <summary>
    /// Both flags are recomputed in UpdateBuyin and read again in OnClickButton, so a click reports
    /// the state from the last buy-in refresh.
    /// </summary>
    bool _freeEntry = false;
    bool _ticketEntry = false;
    /// <summary>
    /// Server time of the last layout or timer tick; UpdateTimers compares it with the open and
    /// close timestamps to detect a crossing between two ticks.
    /// </summary>
    long _updateTimestamp;

	/// <summary>
	/// Stays null when the play model has no entry for _arenaName; every method that reads it
	/// checks for null first.
	/// </summary>
	PlayArenaButtonModel _arenaModel = null;

    /// <summary>
    /// Minimum count of Bronze arenas played before any other arena unlocks.
    /// </summary>
    int _minBronzeArenaToPlay = 2;

    public string ArenaName
    {
        set { _arenaName = value; }
    }

    public Color ArenaColor
    {
        set { _arenaColor = value; }
    }

    public void UpdateLayout()
    {
        _title.IDS = JackpotArenaUtilities.GetArenaDashboardIDSFromType(_arenaName);
        _title.GetComponent<Text>().color = _arenaColor;
        long serverTime = TimeUtils.GetCurrentServerTime();
        // Stored before UpdateTimers runs so the crossing checks there cannot fire again;
        // UpdateClosedMessage is called directly on the next line instead.
        _updateTimestamp = serverTime;
        UpdatePrizes();
        UpdateBuyin();
        UpdateRegistered();
        UpdateLockPanel();
        UpdateTimers(serverTime);
        UpdateClosedMessage(serverTime);
    }

    void UpdateLockPanel()
    {
        // Outside the dashboard the lock panel keeps whatever state it had.
        if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD)
        {
            _lockedPanel.SetActive(true);
            // Takes the larger of the server statistic and the local counter that OnClickButton
            // increments, so a Bronze click can unlock other arenas before the server statistic
            // catches up.
            int playedArena = Mathf.Max(Singleton<PlayerManager>.Instance.PlayerStats.GetJackpotArenaStatistics(JackpotArenaUtilities.BRONZE).ArenaPlayed, Singleton<ClientSettingsService>.Instance.BronzeArenaPlayedCount.Value);

            // Example with playedArena 1: a Silver button is locked (1 < 2) and a Bronze button
            // never is. At 2 or more nothing is locked by this rule.
            bool lockedInBronze = (_arenaName != JackpotArenaUtilities.BRONZE && playedArena < _minBronzeArenaToPlay);
            if (_arenaModel != null)
            {
                // With no arena model the panel stays shown from the earlier SetActive(true).
                _lockedPanel.SetActive(!_arenaModel.IsOpen || lockedInBronze);
                // With zero games played the label and the lock image are both hidden, while the
                // panel itself can still show.
                _lockedLabel.SetActive(lockedInBronze && playedArena != 0);
                _lockedImage.gameObject.SetActive(playedArena != 0);
            }
        }
    }

    public void SetBackground(Sprite sprite)
    {
        _background.sprite = sprite;
    }


    public void UpdatePrizes()
    {
        // With no prize list yet, the previous prize elements stay on screen;
        // TournamentDataChanged fills the list later.
        if (Model.Prizes != null)
        {
            List<IconTextList.Element> elements = new List<IconTextList.Element>();
            foreach (ChooseArenaButtonModel.Prize prize in Model.Prizes)
            {
                // Zero-value prizes and grind points are skipped. Grind points are still kept in
                // the model list built by BuildPrizeList.
                if (prize.Value > 0 && prize.Type != JackpotArenaUtilities.ARENA_GRIND_POINTS)
                {
                    elements.Add(new IconTextList.Element { Type = prize.Type, Value = Utilities.FormatMoneyDelimiter(prize.Value) });
                }
            }
            _prizes.SetElements(elements, _arenaColor);
        }
    }

    public void UpdateBuyin()
    {
        long serverTime = TimeUtils.GetCurrentServerTime();

        bool freeEntryAvailable = false;
        bool hasFreeEntry = false;
        if (_arenaModel != null)
        {
            freeEntryAvailable = _arenaModel.FreeEntryAvailable;
            hasFreeEntry = _arenaModel.CanHaveFreeEntry;
            _ticketEntry = _arenaModel.TicketsCount > 0;
        }

        // hasFreeEntry can only be true when _arenaModel was found, so the countdown line below
        // reads it only when it is set. The countdown shows while free entry exists but is not yet
        // available.
        if (hasFreeEntry && !freeEntryAvailable)
        {
            _freeEntryGroup.SetActive(true);
            _freeEntryCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(_arenaModel.FreeEntryTimestamp - serverTime));
        }
        else
        {
            _freeEntryGroup.SetActive(false);
        }

        // Free entry needs both the capability and availability; a ticket can hold at the same
        // time, and free entry then wins the label.
        _freeEntry = hasFreeEntry && freeEntryAvailable;
        _buyinValue.gameObject.SetActive(true);
        if (_freeEntry)
        {
            _buyinValue.IDS = "IDS_MOBILE_FREE";
        }
        else
        {
            // A ticket entry always shows a cost of 1; otherwise the model's buy-in value is shown
            // with delimiters.
            _buyinValue.IDS = Utilities.FormatMoneyDelimiter(_ticketEntry ? 1 : Model.BuyinValue);
        }

        // The chips icon depends only on the buy-in type. The gold icon shows only when gift
        // points must really be paid, and the ticket icon replaces it when tickets are held.
        _buyinIconGamechips.gameObject.SetActive(Model.BuyinType == JackpotArenaUtilities.GC);
        _buyinIconGold.SetActive(Model.BuyinType == JackpotArenaUtilities.GIFT_POINTS && !_ticketEntry && !_freeEntry);
        _buyinIconTicket.SetActive(Model.BuyinType == JackpotArenaUtilities.GIFT_POINTS && _ticketEntry);
    }

    public void UpdateRegistered()
    {
        // A registered button is disabled and shows signed/max, for example "3/8".
        _button.interactable = !Model.Registered;
        _registeredGroup.SetActive(Model.Registered);
        if (Model.Registered)
            _signedPlayers.text = Model.PlayersSigned.ToString() + "/" + Model.PlayersMax.ToString();
    }

    protected override void Bind()
    {
        if (OnClick != null)
        {
            _button.onClick.AddListener(OnClickButton);
        }

        // The lookup must run before UpdateLayout, because the lock, buy-in and timer code all
        // read _arenaModel.
        Singleton<DashboardModelsContainer>.Instance.PlayModel.ArenaButtons.TryGetValue(_arenaName, out _arenaModel);
        
        Singleton<PlayerManager>.Instance.PlayerStats.OnJackpotArenaStatsChange += UpdateLockPanel;
        UpdateLayout();

        // UpdateTimers then gets the current server time on each tick.
        Singleton<TimerService>.Instance.Subscribe(UpdateTimers, false);

        Singleton<ViewsManager>.Instance.OnViewChanged += ViewChange;
        Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().OnMoveToNextView += UpdateLayout;
    }

    private void ViewChange(ViewsManager.ViewType viewType)
    {
        if (viewType == ViewsManager.ViewType.DASHBOARD)
        {
            UpdateLayout();
        }
    }

    protected override void Unbind()
    {
        if (OnClick != null)
        {
            _button.onClick.RemoveListener(OnClickButton);
        }

        // Each singleton is null-checked because Unbind can run while the managers are already
        // gone.
        if (Singleton<TimerService>.Instance != null)
        {
            Singleton<TimerService>.Instance.Unsubscribe(UpdateTimers);
        }

        if (Singleton<PlayerManager>.Instance != null && Singleton<PlayerManager>.Instance.PlayerStats != null)
        {
            Singleton<PlayerManager>.Instance.PlayerStats.OnJackpotArenaStatsChange -= UpdateLockPanel;
        }

        if (Singleton<ViewsManager>.Instance != null)
        {
            Singleton<ViewsManager>.Instance.OnViewChanged -= ViewChange;
            Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().OnMoveToNextView -= UpdateLayout;
        }
    }

    void OnClickButton()
    {
        if (OnClick != null)
        {
            // The Bronze counter is raised only after OnClick runs, and only when a handler
            // exists.
            OnClick(_arenaName, _ticketEntry, _freeEntry);
            if (_arenaName == JackpotArenaUtilities.BRONZE)
            {
                Singleton<ClientSettingsService>.Instance.BronzeArenaPlayedCount.Value++;
            }
        }
    }

    void UpdateTimers(long serverTime)
    {
        if (_arenaModel != null)
        {
            // Once FreeEntryTimestamp has passed, or no free entry exists, the countdown is set to
            // zero rather than a negative span.
            if (_arenaModel.CanHaveFreeEntry && serverTime < _arenaModel.FreeEntryTimestamp)
            {
                _freeEntryCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(_arenaModel.FreeEntryTimestamp - serverTime));
            }
            else
            {
                _freeEntryCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(0));
            }

            if (_arenaModel.OpenTimestamp > 0)
            {
                // Example: OpenTimestamp 1000, last tick 999, this tick 1000. The crossing
                // rebuilds the panel; before 1000 only the countdown text is refreshed.
                if (_updateTimestamp < _arenaModel.OpenTimestamp && serverTime >= _arenaModel.OpenTimestamp)
                {
                    UpdateClosedMessage(serverTime);
                }
                else if (serverTime < _arenaModel.OpenTimestamp)
                {
                    _closeTimerPanelCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(_arenaModel.OpenTimestamp - serverTime));
                }
            }

            if (_arenaModel.CloseTimestamp > 0)
            {
                if (_updateTimestamp < _arenaModel.CloseTimestamp && serverTime >= _arenaModel.CloseTimestamp)
                {
                    UpdateClosedMessage(serverTime);
                }
                else if (serverTime >= _arenaModel.OpenTimestamp && serverTime < _arenaModel.CloseTimestamp)
                {
                    _closeTimerPanelCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(_arenaModel.CloseTimestamp - serverTime));
                }
            }
        }

        // Recorded after the checks so the next tick compares against this one.
        _updateTimestamp = serverTime;
    }

    void UpdateClosedMessage(long serverTime)
    {
        // Hidden first, so a null arena model leaves the panel hidden.
        _closeTimerPanelGroup.SetActive(false);

        if (_arenaModel != null)
        {
            // The branches are, in order: open with a close time shows the close countdown; open
            // with none is hidden; closed with a future open time shows the open countdown;
            // otherwise "coming soon".
            if (_arenaModel.IsOpen)
            {
                if (_arenaModel.CloseTimestamp > 0)
                {
                    _closeTimerPanelGroup.SetActive(true);
                    _closeTimerPanelCountdown.IDS = "IDS_MOBILE_ARENA_CLOSE_TIMER_SHORT";
                    _closeTimerPanelCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(_arenaModel.CloseTimestamp - serverTime));
                }
                else
                {
                    _closeTimerPanelGroup.SetActive(false);
                }
            }
            else if (_arenaModel.OpenTimestamp > 0 && serverTime < _arenaModel.OpenTimestamp)
            {
                _closeTimerPanelGroup.SetActive(true);
                _closeTimerPanelCountdown.IDS = "IDS_MOBILE_ARENA_OPEN_TIMER_SHORT";
                _closeTimerPanelCountdown.SetParameter(0, TimeUtils.ConvertTimestampToSignificantParts(_arenaModel.OpenTimestamp - serverTime));
            }
            else
            {
                _closeTimerPanelGroup.SetActive(true);
                _closeTimerPanelCountdown.IDS = "IDS_MOBILE_COMING_SOON";
            }
        }
    }
}
