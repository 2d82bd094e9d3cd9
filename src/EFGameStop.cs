/*
 * Builds "game_stop" category analytics events for closing tables, sitting out, standing up and
 * finishing jackpot arenas or tournaments. Sit-out and stand-up sources are remembered for each
 * table ID. StartNewHand resets both sources to forced, UpdateSourceData records which button or
 * next-hand option the player used, and CreateSitOutEvent or CreateStandUpEvent later reads the
 * stored value. Entries are created on first use and removed by CloseTable. The remaining events
 * are built from their arguments alone.
 */
using System.Collections.Generic;

public class EFGameStop : EventFactoryBase<EFGameStop>
{
    public const string GAME_STOP_FORCED = "forced";
    public const string GAME_STOP_SIT_OUT_NEXT_HAND = "sit_out_next_hand";
    public const string GAME_STOP_SIT_OUT_BUTTON = "sit_out_button";
    public const string GAME_STOP_STAND_UP_NEXT_HAND = "stand_up_next_hand";
    public const string GAME_STOP_STAND_UP_BUTTON = "stand_up_button";

    /// <summary>
    /// Keyed by table ID, unlike EFGame, which keys its tables by the table logic object.
    /// </summary>
    private Dictionary<int, EFGameStopTableInfo> _tables = new Dictionary<int, EFGameStopTableInfo>();

    public AnalyticsEvent CreateCloseTableEvent(int tableId, string source, bool closeAll)
    {
        var analyticsEvent = CreateEvent("game_stop", "close_table");
        // When closing all tables, Count is the number of open tables at the moment of the call;
        // otherwise it is 1.
        var count = closeAll ? Singleton<TableManager>.Instance.GameTablesModel.Tables.Count : 1;
        analyticsEvent.AddParam("Table_ID", tableId);
        analyticsEvent.AddParam("Source", source);
        analyticsEvent.AddParam("Count", count);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateSitOutEvent(int tableID)
    {
        EFGameStopTableInfo tableInfo;
        // Returns null for a table ID that neither StartNewHand nor UpdateSourceData has seen.
        if (!_tables.TryGetValue(tableID, out tableInfo))
        {
            return null;
        }

        var analyticsEvent = CreateEvent("game_stop", "sit_out");
        analyticsEvent.AddParam("Table_ID", tableID);
        // If UpdateSourceData created the entry and no StartNewHand followed, the source that call
        // did not set is still null.
        analyticsEvent.AddParam("Source", tableInfo.SitOutSource);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateStandUpEvent(int tableID)
    {
        EFGameStopTableInfo tableInfo;
        if (!_tables.TryGetValue(tableID, out tableInfo))
        {
            return null;
        }

        var analyticsEvent = CreateEvent("game_stop", "stand_up");
        analyticsEvent.AddParam("Table_ID", tableID);
        analyticsEvent.AddParam("Source", tableInfo.StandUpSource);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateJackpotArenaEndEvent(JackpotArenaConfig jackpotArenaConfig, long winningPrize)
    {
        // The multiplier is the won prize divided by the first entry of the arena's Prizes.
        var multiplier = winningPrize / jackpotArenaConfig.Prizes[0];

        var analyticsEvent = CreateEvent("game_stop", "jackpot_arena_end");
        // Round is reported one-based.
        analyticsEvent.AddParam("Round", jackpotArenaConfig.Round + 1);
        analyticsEvent.AddParam("Arena", jackpotArenaConfig.ArenaType);
        analyticsEvent.AddParam("Winnings", winningPrize);
        analyticsEvent.AddParam("Multiplier", multiplier);
        // The tournament ID is looked up from the template ID through the tournaments manager.
        analyticsEvent.AddParam("Tournament_ID", Singleton<TournamentsManager>.Instance.GetTournamentDataByTemplateId(jackpotArenaConfig.TemplateId).TournamentID);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateTournamentEndEvent(TournamentResults ourResults, int tournamentTemplateID, int tournamentID)
    {
        var analyticsEvent = CreateEvent("game_stop", "tournament_finish");
        analyticsEvent.AddParam("Place", ourResults.CurrentPlace);
        analyticsEvent.AddParam("Template_ID", tournamentTemplateID);
        analyticsEvent.AddParam("Prize_gc", ourResults.GetPrize(TournamentPrizeType.ETP_GAME_CHIPS));
        analyticsEvent.AddParam("Prize_gold", ourResults.GetPrize(TournamentPrizeType.ETP_GIFT_POINTS));
        analyticsEvent.AddParam("Prize_bronze_ticket", ourResults.GetPrize(TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA));
        analyticsEvent.AddParam("Prize_silver_ticket", ourResults.GetPrize(TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA));
        analyticsEvent.AddParam("Prize_golden_ticket", ourResults.GetPrize(TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA));
        analyticsEvent.AddParam("Tournament_ID", tournamentID);

        return analyticsEvent;
    }

    public void CloseTable(int tableID)
    {
        if (_tables.ContainsKey(tableID))
        {
            _tables.Remove(tableID);
        }
    }

    public void StartNewHand(int tableID)
    {
        // CheckTable creates the entry first, so Reset runs for every table ID passed in.
        CheckTable(tableID);

        EFGameStopTableInfo tableInfo;
        if (!_tables.TryGetValue(tableID, out tableInfo))
        {
            return;
        }

        tableInfo.Reset();
    }

    public void UpdateSourceData(int tableID, TablePlayerActionType actionType, bool state = true)
    {
        CheckTable(tableID);

        // For the next-hand options, state false means the option was cleared and the source falls
        // back to forced; for example SIT_OUT_NEXT_HAND with state true records sit_out_next_hand.
        // Any action type not listed counts as pressing the sit-out button.
        switch (actionType)
        {
            case TablePlayerActionType.SIT_OUT_NEXT_HAND:
                _tables[tableID].SitOutSource = state ? GAME_STOP_SIT_OUT_NEXT_HAND : GAME_STOP_FORCED;
                break;
            case TablePlayerActionType.STAND_UP:
                // An immediate stand-up records the button as its source, whatever the value of
                // state.
                _tables[tableID].StandUpSource = GAME_STOP_STAND_UP_BUTTON;
                break;
            case TablePlayerActionType.STAND_UP_NEXT_HAND:
                _tables[tableID].StandUpSource = state ? GAME_STOP_STAND_UP_NEXT_HAND : GAME_STOP_FORCED;
                break;
            default:
                _tables[tableID].SitOutSource = GAME_STOP_SIT_OUT_BUTTON;
                break;
        }
    }

    private void CheckTable(int tableID)
    {
        if (_tables.ContainsKey(tableID) == false)
        {
            _tables.Add(tableID, new EFGameStopTableInfo());
        }
    }
}

public class EFGameStopTableInfo
{
    public string StandUpSource;
    public string SitOutSource;
    public GameType GameType;

    /// <summary>
    /// Called at each new hand, so a sit-out or stand-up with no recorded player choice reports
    /// forced.
    /// </summary>
    public void Reset()
    {
        StandUpSource = EFGameStop.GAME_STOP_FORCED;
        SitOutSource = EFGameStop.GAME_STOP_FORCED;
    }
}
