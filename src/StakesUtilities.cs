/*
 * Chooses a table stake level for the current game. It either fills the shared stake-chooser model
 * and shows its view, or asks ConnectionManager to join a table. Its data comes from the saved
 * client settings, the table summary model's per-game stake configs and the player's game-chip
 * balance. OpenDefaultStakesTable relies on GetDefaultStakesId, which falls back through the
 * auto-stake map, then the saved preference adjusted to the balance, and finally the stake with
 * the lowest maximum buy-in.
 */
using System.Collections.Generic;
using System.Linq;

public static class StakesUtilities
{
    /// <summary>
    /// Every field is written before OnGameTypeChange fires, so listeners read a complete model;
    /// the saved stake preference is picked per game type, Omaha or Hold'em.
    /// </summary>
    public static void OpenChooseStake(GameType gameType)                                                                                                                   
    {                                                                                                                                                                       
        ChooseStakesModel chooseStakesModel = DashboardModelsContainer.Instance.ChooseStakeModel;                                                                           
        chooseStakesModel.GameType = gameType;                                                                                                                              
        chooseStakesModel.Stakes = gameType == GameType.POKER_OMAHA
            ? ClientSettingsService.Instance.StakesOmaha.Value
            : ClientSettingsService.Instance.StakesHoldem.Value;
        chooseStakesModel.StakesConfigs = DashboardModelsContainer.Instance.TablesSummaryModel.GetStakesConfig(ConnectionManager.Instance.GameNumber, gameType);               
        chooseStakesModel.AutoStakesConfig = DashboardModelsContainer.Instance.TablesSummaryModel.GetAutoStakes(ConnectionManager.Instance.GameNumber, gameType);           
        chooseStakesModel.AutoStakes = ClientSettingsService.Instance.AutoStakes.Value;                                                                                     
        chooseStakesModel.OpenTablesCount = ClientSettingsService.Instance.OpenTablesCount.Value;
        chooseStakesModel.Bankroll = PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value;
                                                                                                                                                                            
        if (chooseStakesModel.OnGameTypeChange != null)                                                                                                                     
        {                                                                                                                                                                   
            chooseStakesModel.OnGameTypeChange.Invoke();                                                                                                                    
        }                                                                                                                                                                   
       
        // The analytics label is "omaha" for Omaha and "texas" for any other game type.
        AnalyticsManager.Instance.Send(EFGamePreparation.Instance.CreatePlayCashEvent(gameType, gameType == GameType.POKER_OMAHA ? "omaha" : "texas"));
        ViewsManager.Instance.ShowChooseStakesSubView();                                   
    } 

    public static void OpenDefaultStakesTable(GameType gameType)
    {
        int tableStakeId = StakesUtilities.GetDefaultStakesId(gameType);
        Dictionary<int, TableStakeConfig> stakeConfig = DashboardModelsContainer.Instance.TablesSummaryModel.GetStakesConfig(ConnectionManager.Instance.GameNumber, gameType);
        // If the chosen id has no config, or its config is null, nothing is requested.
        if (stakeConfig.ContainsKey(tableStakeId))
        {
            TableStakeConfig config = stakeConfig[tableStakeId];
            if (config != null)
            {
                long currentBalance = PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value;
                // The buy-in is capped at the balance: a target of 2000 with 1500 chips requests
                // 1500.
                long targetBuyin = config.TargetBuyin > currentBalance ? currentBalance : config.TargetBuyin;
                ConnectionManager.Instance.RequestTableConnection(1, tableStakeId, gameType, targetBuyin);
            }
        }
    }

    public static void OpenDefaultStakesTable()
    {
        GameType gameType = StakesUtilities.GetGameType();
        StakesUtilities.OpenDefaultStakesTable(gameType);
    }
    
    public static GameType GetGameType()
    {
        int gameNumber = ConnectionManager.Instance.GameNumber;
        // Any game number other than the Omaha constant is treated as Texas Hold'em.
        return gameNumber != Constants.GAME_TYPE_OMAHA ? GameType.POKER_TEXAS : GameType.POKER_OMAHA;
    }

    public static int GetDefaultStakesId(GameType gameType)
    {
        // The starting value is always overwritten by one of the two branches below.
        int defaultStakesId = int.MaxValue;
        if (ClientSettingsService.Instance.AutoStakes.Value)
        {
            defaultStakesId = StakesUtilities.GetAutoStakeID(gameType);
        }
        else
        {
            Dictionary<int, TableStakeConfig> stakesConfigs = gameType == GameType.POKER_OMAHA
                ? DashboardModelsContainer.Instance.TablesSummaryModel.OmahaStakesConfigs
                : DashboardModelsContainer.Instance.TablesSummaryModel.StakesConfigs;

            // Sorted by ascending minimum buy-in so the loop below ends on the most expensive
            // affordable stake.
            List<TableStakeConfig> configs = stakesConfigs.Values.OrderBy(x => x.MinBuyin).ToList();
            defaultStakesId = gameType == GameType.POKER_OMAHA
                ? ClientSettingsService.Instance.StakesOmaha.Value
                : ClientSettingsService.Instance.StakesHoldem.Value;
            
            long currentBalance = PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value;
            if (stakesConfigs.ContainsKey(defaultStakesId))
            {
                // When the saved stake is too expensive, the last affordable entry wins. With
                // minimum buy-ins of 100, 500 and 2000, a saved 2000 stake and 800 chips, the 500
                // stake is picked. If none is affordable, the saved id is kept.
                if (stakesConfigs[defaultStakesId].MinBuyin > currentBalance)
                {
                    for (int i = 0; i < configs.Count; i++)
                    {
                        if (configs[i].MinBuyin <= currentBalance)
                        {
                            defaultStakesId = configs[i].StakesID;
                        }
                    }
                }
            }
            else
            {
                // An unknown saved id becomes 0, which the check below turns into the
                // minimum-stakes fallback.
                defaultStakesId = 0;
            }
        }

        // A 0 from either branch, including an auto-stake entry of 0, is replaced by the stake
        // with the lowest maximum buy-in.
        if (defaultStakesId == 0)
        {
            defaultStakesId = StakesUtilities.GetStakeIdForMinStakes(gameType);
        }

        return defaultStakesId;
    }

    private static int GetAutoStakeID(GameType gameType)
    {
        Dictionary<int, int> autoStakes = DashboardModelsContainer.Instance.TablesSummaryModel.GetAutoStakes(ConnectionManager.Instance.GameNumber, gameType);
        // Only the entry under key 1 of the auto-stake map is used; without it the minimum-stakes
        // fallback applies.
        if (autoStakes.ContainsKey(1))
        {
            return autoStakes[1];
        }

        return StakesUtilities.GetStakeIdForMinStakes(gameType);
    }
    
    private static int GetStakeIdForMinStakes(GameType gameType)
    {
        // First throws if the game has no stake configs; ties on MaxBuyin go to whichever entry
        // the dictionary enumerates first, since OrderBy is stable.
        return DashboardModelsContainer.Instance.TablesSummaryModel.GetStakesConfig(ConnectionManager.Instance.GameNumber, gameType).OrderBy(x => x.Value.MaxBuyin).First().Value.StakesID;
    }
}
