/*
 * Holds the jackpot arena grind: a list of milestones with claimed flags and one points counter
 * for the current milestone. The current milestone is the first unclaimed entry, or the last entry
 * once all are claimed. Once every entry is claimed, the points getters return 0 instead of
 * reading the counter. A null counter counts as 100 percent and so as completed.
 */
using System.Collections.Generic;
using System.Linq;

public class JackpotArenaGrind
{
    public List<JackpotArenaGrindCollectionItem> arena_collection;
    public JackpotArenaGrindMilestoneItem arena_milestone;
    public List<long> points_per_arena_type;

    public List<CashGrindPrize> GetCurrentPrizes()
    {
        return arena_collection[GetCurrentMilestone()].prizes;
    }

    public bool IsCurrentMilestoneCompleted()
    {
        // Because of the int truncation, 99.9% still counts as not completed. Points above the
        // requirement give more than 100, which counts as completed too.
        return GetCurrentMilestonePercent() >= 100;
    }

    public int GetCurrentMilestonePercent()
    {
        if (arena_milestone != null)
        {
            // 75 of 100 points gives 75, and 999 of 1000 gives 99.9, which truncates to 99.
            return (int)(100f * ((float)arena_milestone.points /  (float)arena_milestone.points_required));
        }
        else
        {
            return 100;
        }
    }

    public bool IsMilestoneClaimed(int milestoneNumber)
    {
        return arena_collection[milestoneNumber].claimed;
    }

    public int GetCurrentMilestone()
    {
        int ind = arena_collection.FindIndex(x => !x.claimed);
        return ind >= 0 ? ind : arena_collection.Count - 1;
    }

    public long GetCurrentMilestonePoints()
    {
        if (IsCollectionCompleted())
        {
            return 0;
        }
        else
        {
            // The counter is read whenever any entry is still unclaimed.
            return arena_milestone.points;
        }
    }

    public long GetCurrentMilestonePointsRequired()
    {
        if (IsCollectionCompleted())
        {
            return 0;
        }
        else
        {
            return arena_milestone.points_required;
        }
    }

    public int GetPrizesToClaim()
    {
        if (arena_milestone != null && arena_collection != null)
        {
            int cur = GetCurrentMilestone();
            // A prize is ready when the points reach the requirement and the current entry is
            // unclaimed, so this never returns more than 1.
            if (arena_milestone.points >= arena_milestone.points_required && cur < arena_collection.Count && !IsMilestoneClaimed(cur))
            {
                return 1;
            }
        }
        return 0;
    }

    public bool IsCollectionCompleted()
    {
        // All() returns true for an empty list, so an empty collection counts as completed.
        return arena_collection.All(x => x.claimed);
    }
}
