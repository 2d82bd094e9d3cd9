/*
 * Holds one player's cash grind progress. The collection is a list of milestones, each with a
 * claimed flag, a level count and prizes. For the current milestone, the milestone list holds its
 * levels, each with points counted toward a requirement. The current milestone is the first
 * unclaimed collection entry, or the last entry once all are claimed. The current level is the
 * first level still short of its requirement. Every helper that reads levels treats a null
 * milestone list as having no level data.
 */
using System.Collections.Generic;
using System.Linq;

public class CashGrind
{
    public List<CashGrindCollectionItem> collection;
    public List<long> points_per_stake;
    public List<CashGrindModifier> modifiers;
    public List<CashGrindMilestoneItem> milestone;

    public int GetCurrentLevel()
    {
        if (milestone == null)
        {
            // Without level data, the level count of the last collection entry stands in as the
            // current level; Last() throws on an empty collection.
            return collection.Last().levels_count;
        }
        int ind = milestone.FindIndex(x => x.points < x.points_required);
        // When every level has reached its requirement, the result is Count: with 4 levels, 3 + 1
        // = 4, one past the last index, and GetLevelProgress then reports 1.
        return ind >= 0 ? ind : GetCurrentMilestoneLevelsCount() + 1;
    }

    public int GetFirstNotClaimedLevelIndex(int milestoneLevel)
    {
        if (IsCollectionCompleted()) return -1;
        int currentMilestone = GetCurrentMilestone();
        if (currentMilestone != milestoneLevel) return -1;
        // FindIndex yields -1 when every level is claimed; with no level data the first level
        // counts as unclaimed.
        return this.milestone != null ? this.milestone.FindIndex(x => !x.claimed) : 0;
    }

    public bool IsCollectionCompleted()
    {
        return collection.All(x => x.claimed);
    }

    public float GetCurrentLevelProgress()
    {
        return GetLevelProgress(GetCurrentLevel());
    }

    public float GetLevelProgress(int index)
    {
        if (milestone == null || index >= milestone.Count || milestone[index].claimed)
        {
            return 1;
        }
        long curPoints = milestone[index].points;
        long reqPoints = milestone[index].points_required;
        if (reqPoints == 0)
        {
            return 1;
        }
        // 30 of 120 points gives 0.25; points above the requirement give more than 1.
        return (float)curPoints / (float)reqPoints;
    }

    public int GetCurrentMilestone()
    {
        int ind = collection.FindIndex(x => !x.claimed);
        // An empty collection gives -1 here, since Count - 1 is then -1.
        return ind >= 0 ? ind : collection.Count - 1;
    }

    public int GetCurrentMilestoneLevelsCount()
    {
        return milestone != null ? milestone.Count - 1 : 0;
    }

    public int GetCurrentMilestoneReadyToClaimLevels()
    {
        // A level is ready once its points reach the requirement and it is not yet claimed.
        return milestone != null ? milestone.Count(x => !x.claimed && x.points >= x.points_required) : 0;
    }

    public int GetCurrentMilestoneClaimedLevels()
    {
        return milestone != null ? milestone.Count(x => x.claimed) : 0;
    }

    public int GetPrizesToClaim()
    {
        if (milestone != null)
        {
            int result = 0;
            foreach (CashGrindMilestoneItem item in milestone)
            {
                if (item.points >= item.points_required && !item.claimed)
                {
                    ++result;
                }
            }
            return result;
        }
        return 0;
    }
}
