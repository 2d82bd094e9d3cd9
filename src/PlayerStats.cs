using System;
using System.Collections.Generic;

/// <summary>
/// Our player's cash game records and jackpot arena statistics by arena type.
/// </summary>
public class PlayerStats
{
    public ObservableField<long> CashGamesPlayed = new ObservableField<long>();
    public ObservableField<long> CashGamesMoneyWon = new ObservableField<long>();
    public ObservableField<long> CashGamesBiggestPotWon = new ObservableField<long>();
    /// <summary>
    /// The big blind of the highest stakes played.
    /// </summary>
    public ObservableField<long> CashGamesBiggestStakeBB = new ObservableField<long>();
    public ObservableField<long> BiggestBankroll = new ObservableField<long>();

    /// <summary>
    /// Raised after the jackpot arena statistics change.
    /// </summary>
    public Action OnJackpotArenaStatsChange;

    private readonly Dictionary<string, JackpotArenaStatistics> _jackpotArenaStatistics = new Dictionary<string, JackpotArenaStatistics>();

    /// <summary>
    /// Never null: an arena type with no statistics yet gives zeros.
    /// </summary>
    public JackpotArenaStatistics GetJackpotArenaStatistics(string arenaType)
    {
        JackpotArenaStatistics statistics;
        if (arenaType == null || !_jackpotArenaStatistics.TryGetValue(arenaType, out statistics))
        {
            return new JackpotArenaStatistics();
        }
        return statistics;
    }

    /// <summary>
    /// Replaces the statistics of the given arena types, then raises OnJackpotArenaStatsChange.
    /// </summary>
    public void SetJackpotArenaStatistics(Dictionary<string, JackpotArenaStatistics> statistics)
    {
        foreach (KeyValuePair<string, JackpotArenaStatistics> pair in statistics)
        {
            if (pair.Key != null && pair.Value != null)
            {
                _jackpotArenaStatistics[pair.Key] = pair.Value;
            }
        }

        if (OnJackpotArenaStatsChange != null)
        {
            OnJackpotArenaStatsChange();
        }
    }
}
