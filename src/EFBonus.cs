/*
 * Builds analytics events in the "bonus" category for daily bonuses, missions, collection
 * milestones and VIP claims. Each method calls CreateEvent from the shared factory base and then
 * adds a fixed set of named parameters. Mission events write all five reward parameters and set
 * the ones whose type does not match to zero. Collection events add a reward parameter only for
 * each prize type present in the list. The methods keep no state of their own, so they can be
 * called in any order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class EFBonus : EventFactoryBase<EFBonus>
{
    /// <summary>
    /// Action strings passed in by callers of CreateMissionEvent and used internally for collection
    /// events; only dismiss changes which parameters a mission event carries.
    /// </summary>
    public const string MISSION_ACTION_CLAIM = "claim";
    public const string MISSION_ACTION_COMPLETE = "complete";
    public const string MISSION_ACTION_DISMISS = "dismiss";

    public AnalyticsEvent CreateDailyBonusEvent(string action, long value, int level, int day)
    {
        AnalyticsEvent analyticsEvent = CreateEvent("bonus", "daily_bonus");
        analyticsEvent.AddParam("Action", action);
        analyticsEvent.AddParam("Gc_value", value);
        analyticsEvent.AddParam("Bonus_lvl", level);
        // day is taken as zero-based and reported one-based, so day 0 is sent as Bonus_day 1.
        analyticsEvent.AddParam("Bonus_day", day + 1);
        return analyticsEvent;
    }

    public AnalyticsEvent CreateMissionEvent(string action, string missionID, string prizeType, long reward, int state, int target)
    {
        AnalyticsEvent analyticsEvent = CreateEvent("bonus", "mission");
        analyticsEvent.AddParam("Action", action);
        analyticsEvent.AddParam("Mission_ID", missionID);
        // Exactly one of the five reward parameters receives reward when prizeType matches a known
        // string; for example prizeType "silver_ticket" with reward 3 sends Silver_reward 3 and 0
        // for the other four. An unknown prizeType sends all five as 0.
        analyticsEvent.AddParam("Gc_reward", prizeType == "gc" ? reward : 0);
        analyticsEvent.AddParam("Gift_point_reward", prizeType == "gift_points" ? reward : 0);
        analyticsEvent.AddParam("Bronze_reward", prizeType == "bronze_ticket" ? reward : 0);
        analyticsEvent.AddParam("Silver_reward", prizeType == "silver_ticket" ? reward : 0);
        analyticsEvent.AddParam("Golden_reward", prizeType == "golden_ticket" ? reward : 0);
        analyticsEvent.AddParam("Target", target);
        // State is reported only for dismissed missions; claim and complete events leave it out.
        if (action == MISSION_ACTION_DISMISS)
        {
            analyticsEvent.AddParam("State", state);
        }
        return analyticsEvent;
    }

    public AnalyticsEvent CreateGrindCompleteEvent(int collectionLevel, string piece, List<CashGrindPrize> prizes, bool isCashGrind)
    {
        return CreateGrindEvent(collectionLevel, MISSION_ACTION_COMPLETE, piece, prizes, isCashGrind);
    }

    public AnalyticsEvent CreateGrindClaimEvent(int collectionLevel, string piece, List<CashGrindPrize> prizes, bool isCashGrind)
    {
        return CreateGrindEvent(collectionLevel, MISSION_ACTION_CLAIM, piece, prizes, isCashGrind);
    }

    private AnalyticsEvent CreateGrindEvent(int milestone, string action, string piece, List<CashGrindPrize> prizes, bool isCashGrind)
    {
        AnalyticsEvent analyticsEvent = CreateEvent("bonus", "collection");
        // The milestone is formatted by a different helper depending on whether this is a cash
        // grind or an arena grind.
        analyticsEvent.AddParam("Collection", isCashGrind ? AnalyticParamHelper.FormatCashGrindMilestone(milestone) : AnalyticParamHelper.FormatArenaGrindMilestone(milestone));
        analyticsEvent.AddParam("Action", action);
        analyticsEvent.AddParam("Piece", piece);
        // Prize types not named in the switch are skipped, and a type listed twice calls AddParam
        // twice with the same name. An empty list yields an event with no reward parameters at
        // all.
        foreach (CashGrindPrize prize in prizes)
        {
            switch (prize.type)
            {
                case "gc":
                    analyticsEvent.AddParam("Gc_reward", prize.value);
                    break;
                case "gift_points":
                    analyticsEvent.AddParam("Gift_point_reward", prize.value);
                    break;
                case "bronze_ticket":
                    analyticsEvent.AddParam("Bronze_reward", prize.value);
                    break;
                case "silver_ticket":
                    analyticsEvent.AddParam("Silver_reward", prize.value);
                    break;
                case "golden_ticket":
                    analyticsEvent.AddParam("Golden_reward", prize.value);
                    break;
            }
        }
        return analyticsEvent;
    }

    public AnalyticsEvent CreateVIPClaimEvent(int level, long gamechipsReward, long goldReward)
    {
        AnalyticsEvent analyticsEvent = CreateEvent("bonus", "vip");
        analyticsEvent.AddParam("Level", level);
        analyticsEvent.AddParam("Gc_reward", gamechipsReward);
        // goldReward is reported under Gift_points_reward, a different name from the
        // Gift_point_reward used by mission and collection events.
        analyticsEvent.AddParam("Gift_points_reward", goldReward);
        return analyticsEvent;
    }
}
