using System;
using System.Collections.Generic;

/// <summary>
/// State of the stake chooser, filled by StakesUtilities.OpenChooseStake before the view opens.
/// </summary>
public class ChooseStakesModel : Model
{
    public GameType GameType = GameType.POKER_TEXAS;

    /// <summary>
    /// The stake id saved for this game type.
    /// </summary>
    public int Stakes;

    public Dictionary<int, TableStakeConfig> StakesConfigs = new Dictionary<int, TableStakeConfig>();

    /// <summary>
    /// The server's stake id by number of open tables.
    /// </summary>
    public Dictionary<int, int> AutoStakesConfig = new Dictionary<int, int>();

    public bool AutoStakes;
    public int OpenTablesCount;
    public long Bankroll;

    /// <summary>
    /// Raised once every field above is set for a new game type.
    /// </summary>
    public Action OnGameTypeChange;
}
