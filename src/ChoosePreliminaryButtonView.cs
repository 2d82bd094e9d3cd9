/*
 * Draws one preliminary-round button. It takes its round model from ChooseArenaButtonModel and its
 * ticket count, open state and free-entry time from the arena's PlayArenaButtonModel. Bind finds
 * that model, subscribes to player stats, view changes and dashboard scrolling, then redraws the
 * lock, registration, buy-in and ticket panels. A click shows the registered state at once and
 * then invokes OnClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChoosePreliminaryButtonView : View<ChooseArenaButtonModel, EmptyController<ChooseArenaButtonModel>>
{
    public UnityAction<string, bool, bool> OnClick;

    [SerializeField]
    Image _background;
    [SerializeField]
    Button _button;

    [SerializeField]
    GameObject _lockedPanel;

    [SerializeField]
    GameObject _ticketPanel;
    [SerializeField]
    Text _ticketValue;

    [SerializeField]
    GameObject _registeredGroup;
    [SerializeField]
    Text _signedPlayers;

    [SerializeField]
    Text _buyinValue;

    [SerializeField]
    Text _title;

    string _arenaName;
    Color _arenaColor;

    public string ArenaName
    {
        set { _arenaName = value; }
    }

    public Color ArenaColor
    {
        set { _arenaColor = value; }
    }

    PlayArenaButtonModel _arenaModel = null;

    /// <summary>
    /// Bronze games needed before preliminaries lock only on the Bronze-based rule below.
    /// </summary>
    int _minBronzeArenaToPlay = 2;

    protected override void Bind()
    {
        if (OnClick != null)
        {
            _button.onClick.AddListener(OnClickButton);
        }

        // Subscribed before _arenaModel is looked up; UpdateLockPanel checks it for null either
        // way.
        Singleton<PlayerManager>.Instance.PlayerStats.OnJackpotArenaStatsChange += UpdateLockPanel;

        Singleton<DashboardModelsContainer>.Instance.PlayModel.ArenaButtons.TryGetValue(_arenaName, out _arenaModel);

		Singleton<ViewsManager>.Instance.OnViewChanged += ViewChange;
		Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().OnMoveToNextView += UpdateLayout;
        // The colour must be set by the view before Bind, since it is applied only here.
        _title.color = _arenaColor;
        UpdateLayout();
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

    public void UpdateLayout()
    {
        UpdateLockPanel();
        UpdateRegistered();
        UpdateBuyin();
        UpdateTicketPanel();
    }

    public void UpdateBuyin()
    {
        _buyinValue.text = Utilities.FormatMoneyDelimiter(Model.BuyinValue);
    }

    public void UpdateTicketPanel()
    {
        if (_arenaModel != null)
        {
            // The count text is written even when the panel is hidden at zero.
            _ticketPanel.SetActive(_arenaModel.TicketsCount > 0);
            _ticketValue.text = _arenaModel.TicketsCount.ToString();
        }
    }

    void UpdateLockPanel()
    {
        if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD)
        {
            _lockedPanel.SetActive(true);
            int playedArena = Mathf.Max(Singleton<PlayerManager>.Instance.PlayerStats.GetJackpotArenaStatistics(JackpotArenaUtilities.BRONZE).ArenaPlayed, Singleton<ClientSettingsService>.Instance.BronzeArenaPlayedCount.Value);
            // Example: with 0 played every preliminary is locked; with 1 played Bronze is open and
            // other arenas locked; with 2 or more none is locked by this rule.
            bool lockedInBronze = (playedArena < _minBronzeArenaToPlay && (_arenaName != JackpotArenaUtilities.BRONZE || playedArena == 0));
            if (_arenaModel != null)
            {
                _lockedPanel.SetActive(!_arenaModel.IsOpen || lockedInBronze);
            }

        }
    }

    void OnClickButton()
    {
        if (OnClick != null)
        {
            // Disabled and shown as "1/max" right away, before the controller updates the model.
            _button.interactable = false;
            _registeredGroup.SetActive(true);
            _signedPlayers.text = "1/" + Model.PlayersMax.ToString();

            long serverTime = TimeUtils.GetCurrentServerTime();
            // The ticket flag is true once server time reaches FreeEntryTimestamp, and false with no
            // arena model. Free entry is always passed as false here.
            OnClick(_arenaName, _arenaModel != null && serverTime >= _arenaModel.FreeEntryTimestamp, false);
        }
    }

    public void SetBackground(Sprite sprite)
    {
        _background.sprite = sprite;
    }

    public void UpdateRegistered()
    {
        // A registered model disables the button and shows signed/max.
        _button.interactable = !Model.Registered;
        _registeredGroup.SetActive(Model.Registered);
        if (Model.Registered)
            _signedPlayers.text = Model.PlayersSigned.ToString() + "/" + Model.PlayersMax.ToString();
    }
}
