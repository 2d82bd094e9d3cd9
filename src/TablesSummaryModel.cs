using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Cash table stakes of the lobby, for Hold'em and for Omaha: the stake configs by stake id, and
/// the server's auto-stake choice (a stake id) by number of open tables. Whoever fills the maps
/// raises the matching event afterwards.
/// </summary>
public class TablesSummaryModel : Model
{
    /// <summary>
    /// Game number of the Omaha client; GameType.UNDEFINED stands for the client's own game.
    /// </summary>
    private const int OMAHA_GAME_NUMBER = 3001;

    public Dictionary<int, TableStakeConfig> StakesConfigs = new Dictionary<int, TableStakeConfig>();
    public Dictionary<int, TableStakeConfig> OmahaStakesConfigs = new Dictionary<int, TableStakeConfig>();
    public Dictionary<int, int> AutoStakes = new Dictionary<int, int>();
    public Dictionary<int, int> OmahaAutoStakes = new Dictionary<int, int>();

    public Action OnStakesConfigChanges;
    public Action OnAutoStakesConfigChanges;

    public Dictionary<int, TableStakeConfig> GetStakesConfig(int gameNumber, GameType gameType)
    {
        return IsOmaha(gameNumber, gameType) ? OmahaStakesConfigs : StakesConfigs;
    }

    public Dictionary<int, int> GetAutoStakes(int gameNumber, GameType gameType)
    {
        return IsOmaha(gameNumber, gameType) ? OmahaAutoStakes : AutoStakes;
    }

    /// <summary>
    /// The game type's big blinds, lowest first, are split into equal runs, one per StakeGroup
    /// (8 blinds: 2 MICRO, 2 LOW, 2 MEDIUM, 2 HIGH). A big blind belongs to the run of the highest
    /// known blind not above it, or to the first run. False while no stakes are known.
    /// </summary>
    public bool IsStakeGroup(long bigBlind, StakeGroup stakeGroup, GameType gameType)
    {
        Dictionary<int, TableStakeConfig> configs = gameType == GameType.POKER_OMAHA ? OmahaStakesConfigs : StakesConfigs;
        List<long> bigBlinds = configs.Values.Where(x => x != null).Select(x => x.BigBlind).Distinct().OrderBy(x => x).ToList();
        if (bigBlinds.Count == 0)
        {
            return false;
        }

        int index = Math.Max(0, bigBlinds.FindLastIndex(x => x <= bigBlind));
        int groupCount = Enum.GetValues(typeof(StakeGroup)).Length;

        return (StakeGroup)(index * groupCount / bigBlinds.Count) == stakeGroup;
    }

    private static bool IsOmaha(int gameNumber, GameType gameType)
    {
        return gameType == GameType.POKER_OMAHA || (gameType == GameType.UNDEFINED && gameNumber == OMAHA_GAME_NUMBER);
    }
}
