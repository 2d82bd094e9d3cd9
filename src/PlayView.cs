/*
 * Lobby play panel. Awake takes the shared model when none is set and shows either the Hold'em or
 * the Omaha group, based on the start game number. Bind wires the buttons, applies the A/B layout
 * and enables the play buttons once stakes configs exist, waiting on OnStakesConfigChanges while
 * the list is empty. After that, UpdatePlayButtons listens to the AutoStakes and StakesHoldem
 * settings and rebuilds the label that shows the default table's blinds. Unbind undoes these
 * hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayView : View<PlayModel, PlayController>
{
    [SerializeField] private Button _quickPlay;
    [SerializeField] private Button _playHoldem;
    [SerializeField] private Button _playOmaha;
    [SerializeField] private Button _playOmahaWide;
    [SerializeField] private Button _playArena;
    [SerializeField] private GameObject _playLiveProGroup;
    [SerializeField] private GameObject _playOmahaGroup;

    [SerializeField] private Text _tabelStats;
    [SerializeField] private GameObject _leftSide;
    [SerializeField] private GameObject _rightSide;

    protected override void Awake()
    {
        base.Awake();
        // Stays hidden until UpdateTableStakes finds a config for the default stake.
        _tabelStats.gameObject.SetActive(false); 

        if (Model == null)
        {
            Model = DashboardModelsContainer.Instance.PlayModel;
        }

	int gameNumber = MobileAppParams.Instance.GetStartParams().GameNumber;
	// Exactly one of the two groups is active.
	_playLiveProGroup.SetActive(gameNumber == Constants.GAME_TYPE_TEXAS_HOLDEM);
	_playOmahaGroup.SetActive(gameNumber != Constants.GAME_TYPE_TEXAS_HOLDEM);
    }

    protected override void Bind()
    {
        _quickPlay.onClick.AddListener(Controller.QuickPlay);
        _playHoldem.onClick.AddListener(Controller.PlayPrimary);
        _playOmaha.onClick.AddListener(Controller.PlaySecondary);
        _playOmahaWide.onClick.AddListener(Controller.PlaySecondary);
        _playArena.onClick.AddListener(PlayArena);

        ABTestManager.Instance.OnABTestUpdate += UpdateABTest;

        // With no configs yet, the play buttons stay disabled and UpdatePlayButtons runs when
        // configs change.
        if (DashboardModelsContainer.Instance.TablesSummaryModel.StakesConfigs.Count == 0)
        {
            DashboardModelsContainer.Instance.TablesSummaryModel.OnStakesConfigChanges += UpdatePlayButtons;
            _playOmaha.interactable = false;
            _playHoldem.interactable = false;
            _playOmahaWide.interactable = false;
        }
        else
        {
            UpdatePlayButtons();
        }

        // Applies the current grouping now; the event handles later changes.
        UpdateABTest();
    }

    private void UpdateABTest()
    {
        // Members of this group get the right side moved first in sibling order; everyone else
        // gets the left side first.
        if (ABTestManager.Instance.IsInGroup("mobile_play_lobby", "left_arena"))
        {
            _rightSide.transform.SetAsFirstSibling();
        }
        else
        {
            _leftSide.transform.SetAsFirstSibling();
        }
    }

    protected override void Unbind()
    {
        _quickPlay.onClick.RemoveListener(Controller.QuickPlay);
        _playHoldem.onClick.RemoveListener(Controller.PlayPrimary);
        _playOmaha.onClick.RemoveListener(Controller.PlaySecondary);
        _playOmahaWide.onClick.RemoveListener(Controller.PlaySecondary);
        _playArena.onClick.RemoveListener(PlayArena);

        // A non-interactable Omaha button means UpdatePlayButtons has not run since Bind, so the
        // stakes-config handler is still attached.
        if (!_playOmaha.interactable && DashboardModelsContainer.Instance != null)
        {
            DashboardModelsContainer.Instance.TablesSummaryModel.OnStakesConfigChanges -= UpdatePlayButtons;
        }

        if (ClientSettingsService.Instance != null)
        {
            ClientSettingsService.Instance.AutoStakes.RemoveAllListeners(this);
            ClientSettingsService.Instance.StakesHoldem.RemoveAllListeners(this);
        }

        if (ABTestManager.Instance != null)
        {
            ABTestManager.Instance.OnABTestUpdate -= UpdateABTest;
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
    }

    private void PlayArena()
    {
        PlayArenaUtilities.PlayArena("lobby");
    }

    private void UpdatePlayButtons()
    {
        // Guarded because the change event can fire while the list is still empty.
        if (DashboardModelsContainer.Instance.TablesSummaryModel.StakesConfigs.Count > 0)
        {
            // Detaching here makes the setup below run once per subscription.
            DashboardModelsContainer.Instance.TablesSummaryModel.OnStakesConfigChanges -= UpdatePlayButtons;

            // A change to either setting rebuilds the stats label; the new value itself is
            // ignored.
            ClientSettingsService.Instance.AutoStakes.AddListener(delegate (bool value)
            {
                UpdateTableStakes();
            }, true);
            ClientSettingsService.Instance.StakesHoldem.AddListener(delegate (int value)
            {
                UpdateTableStakes();
            }, true);

            _playOmaha.interactable = true;
            _playHoldem.interactable = true;
            _playOmahaWide.interactable = true;
        }
    }

    private void UpdateTableStakes()
    {
        int defaultStakeId = StakesUtilities.GetDefaultStakesId(GameType.UNDEFINED);
        string orange = "<color=#FACF5CFF>";
	    string closeTag = "</color>";

        // Looks up the default stake id among the configs for the current game number. A missing
        // or null entry hides the label.
        Dictionary<int, TableStakeConfig> stakeConfigs = DashboardModelsContainer.Instance.TablesSummaryModel.GetStakesConfig(ConnectionManager.Instance.GameNumber, GameType.UNDEFINED);
        if (stakeConfigs.ContainsKey(defaultStakeId))
        {
            TableStakeConfig config = stakeConfigs[defaultStakeId];
            if (config != null)
            {
                var gameTypeText = LocalizationManager.GetText(StakesUtilities.GetGameType() == GameType.POKER_OMAHA ? "IDS_OMAHA" : "IDS_TEXAS");
                // Builds Unity rich text "SB/BB" in orange, followed by the localized game type
                // name.
                _tabelStats.text = orange;
                _tabelStats.text += Utilities.FormatMoneyShort(config.SmallBlind, string.Empty, string.Empty);
                _tabelStats.text += "/";
                _tabelStats.text += Utilities.FormatMoneyShort(config.BigBlind, string.Empty, string.Empty);
                _tabelStats.text += closeTag + " " + gameTypeText;
                _tabelStats.gameObject.SetActive(true);
                return;
            }
        }

        _tabelStats.gameObject.SetActive(false);
    }
}
