/*
 * Fills a tournament statistics panel for the current table: standing, places paid, next blind
 * level and stack sizes. Awake creates a hidden not-available panel from a prefab, hides the
 * content, and subscribes to table and tournament data changes. Start runs one refresh, and
 * OnDestroy unsubscribes only from managers that still exist. Each refresh ignores the event's
 * data and rereads the current table: tournament tables show content from TournamentsManager's
 * data, and other tables show the not-available panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentStatisticsView : MonoBehaviour
{
    [SerializeField] private Text _playerPosition;
    [SerializeField] private Text _placesPaid;
    [SerializeField] private LocalizableText _blindsLevel;
    [SerializeField] private Text _minStack;
    [SerializeField] private Text _maxStack;
    [SerializeField] private Text _averageStack;
    [SerializeField] private GameObject _notAvailablePanelPrefab;
    [SerializeField] private GameObject _content;

    private GameObject _notAvailablePanel;

    public void Awake()
    {
        _notAvailablePanel = Instantiate(_notAvailablePanelPrefab.gameObject);
        RectTransform rectTransform = _notAvailablePanel.GetComponent<RectTransform>();
        // Passing false keeps the prefab's local values when parenting under this object.
        rectTransform.SetParent(transform, false);
        Utilities.ResetTransform(rectTransform);
        Utilities.ResetOffset(rectTransform);
        _notAvailablePanel.SetActive(false);

        _content.SetActive(false);

        // Subscribed in Awake, but the first refresh waits for Start.
        Singleton<TableManager>.Instance.OnCurrentTableGIDChanged += TableGIDChanged;
        Singleton<TournamentsManager>.Instance.OnTournamentDataChanged += UpdateTournamentStatistics;
    }

    public void Start()
    {
        TableGIDChanged(Singleton<TableManager>.Instance.CurrentTableGID);
    }

    public void OnDestroy()
    {
        if (Singleton<TableManager>.Instance != null)
        {
            Singleton<TableManager>.Instance.OnCurrentTableGIDChanged -= TableGIDChanged;
        }

        if (Singleton<TournamentsManager>.Instance != null)
        {
            Singleton<TournamentsManager>.Instance.OnTournamentDataChanged -= UpdateTournamentStatistics;
        }
    }

    private void TableGIDChanged(string currentGID)
    {
        UpdateTournamentStatistics(null);
    }

    /// <summary>
    /// When there is no table logic for the current id, neither panel changes and the previous
    /// state stays.
    /// </summary>
    private void UpdateTournamentStatistics(TournamentData tournamentData)
    {
        if (Singleton<TableManager>.Instance != null && Singleton<TableManager>.Instance.GetGameTableLogic(Singleton<TableManager>.Instance.CurrentTableGID) != null)
        {
            if (Singleton<TableManager>.Instance.GetGameTableLogic(Singleton<TableManager>.Instance.CurrentTableGID).IsTournamentTable)
            {
                _notAvailablePanel.SetActive(false);
                UpdateTournamentData();
                _content.SetActive(true);
            }
            else
            {
                _content.SetActive(false);
                _notAvailablePanel.SetActive(true);
            }
        }
    }

    private void UpdateTournamentData()
    {
        // Null data leaves all fields with their previous text.
        TournamentData data = Singleton<TournamentsManager>.Instance.GetTournamentData(Singleton<TableManager>.Instance.GetGameTableLogic(Singleton<TableManager>.Instance.CurrentTableGID).TournamentID);
        if (data != null)
        {
            UpdatePlayerPosition(data);
            UpdatePlacesPaid(data);
            UpdateNextBlind(data);
            UpdatePlayersStack(data);
        }
    }

    /// <summary>
    /// For example, standing 3 with 40 playing shows "3/40"; if either value is zero, the text is
    /// left unchanged.
    /// </summary>
    private void UpdatePlayerPosition(TournamentData tournamentData)
    {
        if (tournamentData.CurrentStanding > 0 &&
            tournamentData.PlayersPlaying > 0)
        {
            _playerPosition.text = tournamentData.CurrentStanding + "/" + tournamentData.PlayersPlaying;
        }
    }

    /// <summary>
    /// Places paid is the highest MaxPlace among the payout lines; an empty list shows "0".
    /// </summary>
    private void UpdatePlacesPaid(TournamentData tournamentData)
    {
        if (tournamentData.PrizesList == null)
            return;

        int maxPlace = 0;
        foreach (TournamentPayoutLine prize in tournamentData.PrizesList)
        {
            maxPlace = Math.Max(maxPlace, prize.MaxPlace);
        }

        _placesPaid.text = maxPlace.ToString();
    }

    private void UpdateNextBlind(TournamentData tournamentData)
    {
        // Shows the next level, CurrentBlindsLevel + 1, so a next level must exist and the
        // estimated time must be positive.
        if (tournamentData.BlindsStructure != null &&
            tournamentData.BlindsStructure.Length > 0 &&
            tournamentData.CurrentBlindsLevel + 1 < tournamentData.BlindsStructure.Length &&
            tournamentData.EstimatedNextRoundTime > 0)
        {
            TournamentBlindsLevel tournamentBlindsLevel = tournamentData.BlindsStructure[tournamentData.CurrentBlindsLevel + 1];
            long timestampNow = TimeUtils.GetTimestampNow();
            long leftSeconds = tournamentData.EstimatedNextRoundTime - timestampNow;
            string remainMinutes = string.Empty;

            // Minutes are truncated: 150 seconds left shows "2", and anything under 60, including
            // negative values after the time has passed, shows "< 1".
            if (leftSeconds >= 60)
            {
                remainMinutes = ((int)leftSeconds / 60).ToString();
            }
            else
            {
                remainMinutes = "< 1";
            }

            // Blind levels fill three parameters and breaks fill one; any other type clears the
            // key.
            switch (tournamentBlindsLevel.Type)
            {
                case BlindsLevelType.NORMAL:
                case BlindsLevelType.REBUYS:
                    _blindsLevel.IDS = "IDS_BLINDS_LEVEL";
                    _blindsLevel.SetParameter(0, tournamentData.BlindsStructure[tournamentData.CurrentBlindsLevel + 1].SmallBlind.ToString());
                    _blindsLevel.SetParameter(1, tournamentData.BlindsStructure[tournamentData.CurrentBlindsLevel + 1].LargeBlind.ToString());
                    _blindsLevel.SetParameter(2, remainMinutes);
                    break;
                case BlindsLevelType.ADDON_BREAK:
                case BlindsLevelType.BREAK:
                    _blindsLevel.IDS = "IDS_BREAK";
                    _blindsLevel.SetParameter(0, remainMinutes);
                    break;
                default:
                    _blindsLevel.IDS = string.Empty;
                    break;
            }
        }
    }

    /// <summary>
    /// Each stack value is written only when it is positive, so a zero leaves the previous text.
    /// </summary>
    private void UpdatePlayersStack(TournamentData tournamentData)
    {
        if (tournamentData.MaxStack > 0)
        {
            _maxStack.text = tournamentData.MaxStack.ToString();
        }
        if (tournamentData.MinStack > 0)
        {
            _minStack.text = tournamentData.MinStack.ToString();
        }
        if (tournamentData.AverageStack > 0)
        {
            _averageStack.text = tournamentData.AverageStack.ToString();
        }
    }
}
