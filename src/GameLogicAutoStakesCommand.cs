/*
 * Parses auto-stakes JSON for cash and Omaha cash tables into the dashboard's two tables summary
 * dictionaries, then raises the summary model's change event once both are updated.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public static class GameLogicAutoStakesCommand
{
    public static void Execute(Connection connection, string command, string payload)
    {
        var data = JsonConvert.DeserializeObject<AutoStakesSummary>(payload);

        ParseSummaryArray(data.cash, Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel.AutoStakes);
        ParseSummaryArray(data.cash_omaha, Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel.OmahaAutoStakes);

        Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel.OnAutoStakesConfigChanges?.Invoke();
    }

    /// <summary>
    /// Maps tables_count to stakes_id, so {tables_count: 2, stakes_id: 7} sets dictionary[2] = 7.
    /// Existing keys are overwritten, keys absent from the payload remain, and a null array changes
    /// nothing.
    /// </summary>
    static void ParseSummaryArray(AutoStakes[] stakesSummary, Dictionary<int, int> dictionary)
    {
        if (stakesSummary != null)
        {
            foreach (AutoStakes summary in stakesSummary)
            {
                dictionary[summary.tables_count] = summary.stakes_id;
            }
        }
    }

    private class AutoStakesSummary
    {
        public AutoStakes[] cash;
        public AutoStakes[] cash_omaha;
    }

    private class AutoStakes
    {
        public int tables_count;
        public int stakes_id;
        public long lb;
        public long sb;
    }
}
