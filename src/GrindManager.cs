/*
 * Keeps the client copies of the cash grind and the jackpot arena grind in step with the server.
 * Every request goes out over the lobby connection as a JSON object whose action field names the
 * operation. Server pushes come back through the Update methods, which compare the stored state
 * with the new one, raise events and send analytics, and then replace the stored state.
 * UpdateCashGrindStatus changes point values in place instead. Claim methods send the request and
 * the analytics at once. The stored state changes only when the server later pushes an update.
 * Basic info about other players is cached per player id with an expiry timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class GrindManager : Singleton<GrindManager>
{
    /// <summary>
    /// The arguments are the table id, the received status, and whether any level crossed its
    /// requirement in that update.
    /// </summary>
    public Action<string, CashGrindStatus, bool> OnCashGrindPointsAdded;
    public Action<int> OnCashGrindMilestoneClaimChanged;
    public Action<int> OnCashGrindLevelClaimChanged;
    public Action<CashGrind> OnCashGrindChanged;
    public Action OnJackpotArenaGrindChanged;
    public Action OnJackpotArenaGrindMilestoneClaimChanged;

    public enum GrindType
    {
        CASH = 0,
        JACKPOT_ARENA = 1,
    }

    public CashGrind CashGrind;  
    public JackpotArenaGrind JackpotArenaGrind;
    public List<StakeModifier> GrindStakeModifiers;
    public ObservableField<ArenaModifiers> ArenaGrindModifiers = new ObservableField<ArenaModifiers>();

    /// <summary>
    /// Holds points gained in the current arena milestone since the previous update. It is set only
    /// to positive gains, and it is reset to 0 on claim changes.
    /// </summary>
    public ObservableField<long> ArenaPointsDelta = new ObservableField<long>();
    /// <summary>
    /// Added to TimeUtils.GetTimestampNow() to give the expiry of a cached basic info entry.
    /// </summary>
    private const long CACHE_TIME = 300;
    /// <summary>
    /// Baseline for ArenaPointsDelta: the current arena milestone points seen at the previous
    /// update.
    /// </summary>
    private long _oldArenaPoints;
    private readonly Cache<int, PlayerCashGrindBasicInfo> _playersBasicInfo = new Cache<int, PlayerCashGrindBasicInfo>();

    public void ResetArenaPointsDelta()
    {
        ArenaPointsDelta.Value = 0;
    }
    
    public void InitGrind()
    {
        // The three requests only go out from here; their replies are handled through the Update
        // methods.
        GetGrindInfo();
        GetGrindStakesModifies();
        GetArenaGrindStakesModifies();
    }

    public void UpdateJackpotArenaGrind(JackpotArenaGrind newJackpotArenaGrind)
    {
        bool firstTime = true;
        if (JackpotArenaGrind != null)
        {
            firstTime = false;
            // Old and new entries are paired by position in the list.
            for (int i = 0; i < newJackpotArenaGrind.arena_collection.Count; i++)
            {
                JackpotArenaGrindCollectionItem oldItem = JackpotArenaGrind.arena_collection[i]; 
                JackpotArenaGrindCollectionItem newItem = newJackpotArenaGrind.arena_collection[i];
                // ResetArenaPointsDelta sits in the same condition, so the delta is reset only
                // while a handler is subscribed.
                if (oldItem.claimed != newItem.claimed && OnJackpotArenaGrindMilestoneClaimChanged != null)
                {
                    OnJackpotArenaGrindMilestoneClaimChanged();
                    ResetArenaPointsDelta();
                }
            }
        }

        // Completion analytics fire only when the state changes from not completed to completed,
        // and they use the milestone index from the stored state.
        if (JackpotArenaGrind != null && !JackpotArenaGrind.IsCurrentMilestoneCompleted() && newJackpotArenaGrind.IsCurrentMilestoneCompleted())
        {
            OnArenaGrindMilestoneComplete(JackpotArenaGrind.GetCurrentMilestone());
        }
        
        JackpotArenaGrind = newJackpotArenaGrind;
        if (OnJackpotArenaGrindChanged != null)
        {
            OnJackpotArenaGrindChanged();
        }

        // On the first update the baseline is set to the current points, so that update yields a
        // delta of 0.
        if (firstTime)
        {
            _oldArenaPoints = JackpotArenaGrind.GetCurrentMilestonePoints();
        }
        // With a baseline of 40 and new points of 65, the delta is 25. After a claim the new
        // milestone may start lower, so the delta is negative and is not published, but the
        // baseline still moves.
        long newArenaPoints = JackpotArenaGrind.GetCurrentMilestonePoints() - _oldArenaPoints;
        _oldArenaPoints = JackpotArenaGrind.GetCurrentMilestonePoints();
        if (newArenaPoints > 0)
        {
            ArenaPointsDelta.Value = newArenaPoints;
        }
    }

    public void ClaimJackpotArenaMilestone()
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = "claim_arena_milestone"
        });
        SendCashGrindRequest(data);

        // The analytics use the current milestone of the stored state, which is still the one
        // before the claim.
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateGrindClaimEvent(JackpotArenaGrind.GetCurrentMilestone(),
            "cup", JackpotArenaGrind.arena_collection[JackpotArenaGrind.GetCurrentMilestone()].prizes, false);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);
    }

    public void ClaimCashGrindLevel(int level)
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = "claim_level",
            level = level
        });
        SendCashGrindRequest(data);

        // Levels are labelled one-based, so level 0 is reported as "card_1".
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateGrindClaimEvent(CashGrind.GetCurrentMilestone(), "card_" + (level + 1), CashGrind.milestone[level].prizes, true);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);

        if (CashGrind != null)
        {
            // The stored state does not yet include this claim. With 5 levels and 4 already
            // claimed, 4 == 4, so claiming the last level also reports the milestone as complete.
            if (CashGrind.milestone.Count(x => x.claimed) == CashGrind.milestone.Count - 1)
            {
                OnCashGrindMilestoneComplete(CashGrind.GetCurrentMilestone());
            }
        }
    }

    public void ClaimCashGrindMilestone()
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = "claim_milestone",
        });
        SendCashGrindRequest(data);

        // The prizes are those of the collection entry at the current, not yet claimed milestone.
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateGrindClaimEvent(CashGrind.GetCurrentMilestone(), "ring", CashGrind.collection[CashGrind.GetCurrentMilestone()].prizes, true);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);
    }

    public void UpdateCashGrind(CashGrind newCashGrind)
    {
        if (CashGrind != null)
        {
            // Each collection entry whose claimed flag changed raises a milestone claim event with
            // its index.
            for (int i = 0; i < newCashGrind.collection.Count; i++)
            {
                CashGrindCollectionItem oldItem = CashGrind.collection[i]; 
                CashGrindCollectionItem newItem = newCashGrind.collection[i];
                if (oldItem.claimed != newItem.claimed)
                {
                    OnCashGrindMilestoneClaimChangedInternal(i);
                }
            }

            // Levels are compared only when both states are on the same milestone, because
            // otherwise the two level lists belong to different milestones.
            if (newCashGrind.milestone != null && CashGrind.GetCurrentMilestone() == newCashGrind.GetCurrentMilestone())
            {
                for (int i = 0; i < newCashGrind.milestone.Count; i++)
                {
                    CashGrindMilestoneItem oldItem = CashGrind.milestone[i];
                    CashGrindMilestoneItem newItem = newCashGrind.milestone[i];
                    if (oldItem.claimed != newItem.claimed)
                    {
                        OnCashGrindLevelClaimChangedInternal(i);
                    }
                    // A level counts as complete when its old points were below the requirement
                    // and its new points reach it; with a requirement of 100, going from 80 to 120
                    // fires.
                    if (oldItem.points < newItem.points_required && newItem.points >= newItem.points_required)
                    {
                        OnCashGrindLevelComplete(i);
                    }
                }
            }
        }

        // The new state is stored before OnCashGrindChanged runs, so handlers read the new state.
        CashGrind = newCashGrind;
        if (OnCashGrindChanged != null)
        {
            OnCashGrindChanged(CashGrind);
        }
    }

    /// <summary>
    /// level_points[i] updates the points of level i in place. A status that arrives before any
    /// CashGrind is stored is ignored.
    /// </summary>
    public void UpdateCashGrindStatus(string tableGID, CashGrindStatus cashGrindStatus)
    {
        if (CashGrind != null)
        {
            bool levelComplete = false;
            for (int i = 0; i < cashGrindStatus.level_points.Count; i++)
            {
                // The old points are read before the overwrite so the crossing check below can
                // compare old and new values.
                long curPoints = CashGrind.milestone[i].points;
                long newPoints = cashGrindStatus.level_points[i];
                long reqPoints = CashGrind.milestone[i].points_required;
                CashGrind.milestone[i].points = newPoints;
                if (curPoints < reqPoints && newPoints >= reqPoints)
                {
                    OnCashGrindLevelComplete(i);
                    levelComplete = true;
                }
            }

            CashGrind.points_per_stake = cashGrindStatus.points_per_stake;
            
            OnCashGrindPointsAddedInternal(tableGID, cashGrindStatus, levelComplete);
        }
    }

    /// <summary>
    /// Returns the cached object at once, even if it still holds default values. When the entry has
    /// expired, it sends a request and pushes the expiry forward, so repeated calls inside the
    /// window send nothing. The reply fills the same object through UpdateCashGrindBasicInfo. A new
    /// entry starts with expiry 0, so its first lookup always sends a request.
    /// </summary>
    public PlayerCashGrindBasicInfo GetCashGrindBasicInfo(int playerId)
    {
        PlayerCashGrindBasicInfo info = _playersBasicInfo.GetValue(playerId);
        if (info == null)
        {
            info = new PlayerCashGrindBasicInfo();
            _playersBasicInfo.SetValue(playerId, info);
        }

        if (info.CacheExpireTimestamp < TimeUtils.GetTimestampNow())
        {
            string data = JsonConvert.SerializeObject(new
            {
                action = "info",
                other_user = playerId
            });
            SendCashGrindRequest(data);

            info.CacheExpireTimestamp = TimeUtils.GetTimestampNow() + CACHE_TIME;
        }

        return info;
    }

    /// <summary>
    /// Creates the entry if it is missing, so a reply for a player not yet looked up is still
    /// cached. Every reply restarts the expiry window.
    /// </summary>
    public void UpdateCashGrindBasicInfo(CashGrindBasicInfo basicInfo)
    {
        PlayerCashGrindBasicInfo info = _playersBasicInfo.GetValue(basicInfo.playerId);
        if (info == null)
        {
            info = new PlayerCashGrindBasicInfo();
            _playersBasicInfo.SetValue(basicInfo.playerId, info);
        }
        info.MilestonesCompleted.Value = basicInfo.milestone;
        info.ArenaMilestonesCompleted.Value = basicInfo.arena_milestone;
        info.CacheExpireTimestamp = TimeUtils.GetTimestampNow() + CACHE_TIME;
    }

    public void GetGrindInfo()
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = "info"
        });
        SendCashGrindRequest(data);
    }

    public void GetGrindStakesModifies()
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = "stakes_modifiers"
        });
        SendCashGrindRequest(data);
    }

    public void GetArenaGrindStakesModifies()
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = "arena_modifiers"
        });
        SendCashGrindRequest(data);
    }

    private void SendCashGrindRequest(string data)
    {
        // All grind requests share the message name "cash_grind_request"; only the action field in
        // data tells them apart.
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage("cash_grind_request", data);
    }

    /// <summary>
    /// Called before UpdateJackpotArenaGrind replaces the stored state, so the prizes come from the
    /// old state's current milestone.
    /// </summary>
    private void OnArenaGrindMilestoneComplete(int level)
    {
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateGrindCompleteEvent(level, "cup", 
            JackpotArenaGrind.arena_collection[JackpotArenaGrind.GetCurrentMilestone()].prizes, false);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);
    }

    private void OnCashGrindMilestoneComplete(int level)
    {
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateGrindCompleteEvent(level, "ring", CashGrind.collection[CashGrind.GetCurrentMilestone()].prizes, true);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);
    }

    /// <summary>
    /// The label is one-based, matching the claim analytics, and the milestone index comes from
    /// CashGrind.
    /// </summary>
    private void OnCashGrindLevelComplete(int level)
    {
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateGrindCompleteEvent(CashGrind.GetCurrentMilestone(), 
                "card_" + (level + 1), CashGrind.milestone[level].prizes, true);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);
    }

    private void OnCashGrindMilestoneClaimChangedInternal(int level)
    {
        if (OnCashGrindMilestoneClaimChanged != null)
        {
            OnCashGrindMilestoneClaimChanged(level);
        }
    }

    private void OnCashGrindLevelClaimChangedInternal(int level)
    {
        if (OnCashGrindLevelClaimChanged != null)
        {
            OnCashGrindLevelClaimChanged(level);
        }
    }

    private void OnCashGrindPointsAddedInternal(string tableGID, CashGrindStatus cashGrindStatus, bool levelUp)
    {
        if (OnCashGrindPointsAdded != null)
        {
            OnCashGrindPointsAdded(tableGID, cashGrindStatus, levelUp);
        }
    }

}
