/*
 * Holds the mission list and an abort block time, and derives values from them by comparing
 * deadlines and counters with TimeUtils' current server time. Missions in the "locked" or
 * "waiting" groups count neither as active nor as claimable.
 */
using System.Linq;

public class MissionsModel
{
    public ObservableList<MissionModel> MissionList = new ObservableList<MissionModel>();
    public long AbortBlockTimestamp;

    /// <summary>
    /// Uses the earliest deadline still in the future, plus one. For example, at time 100 with
    /// deadlines 90, 150 and 130: 90 is skipped, 150 gives 51, then 130 gives 31. The result is 0
    /// when no deadline is ahead.
    /// </summary>
    public long TimeLeftToNextMission
    {
        get
        {
            var serverTime = TimeUtils.GetCurrentServerTime();
            var timeLeft = 0L;
            var timestamp = long.MaxValue;
            
            foreach (var mission in MissionList)
            {
                if (mission.DeadlineTimestamp > serverTime && timestamp > mission.DeadlineTimestamp)
                {
                    timestamp = mission.DeadlineTimestamp;
                    timeLeft = mission.DeadlineTimestamp - serverTime + 1;
                }
            }

            return timeLeft;
        }
    }

    public int FirstActiveMissionSlot
    {
        get
        {
            // Takes the first match in list order and returns -1 when there is none.
            var activeMission = MissionList.Find(x => x.Group != "locked" && x.Group != "waiting");
            return activeMission != null ? activeMission.Slot : -1;
        }
    }

    public bool AbortMission
    {
        get
        {
            // Equal times still give false; aborting opens only once the server time is past the
            // timestamp.
            return TimeUtils.GetCurrentServerTime() > AbortBlockTimestamp;
        }
    }

    public int MissionsReadyToClaim
    {
        get
        {
            // Counts missions in the DashboardModelsContainer's MissionsModel whose Counter has
            // reached Target.
            return Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Count(x => x.Counter >= x.Target && x.Group != "locked" && x.Group != "waiting");
        }
    }
}
