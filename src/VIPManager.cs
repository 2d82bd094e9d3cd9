/*
 * Keeps the player's VIP program status and configuration. Requests go out as a JSON object with
 * an action field under the message name "vip_program_request". InitVIP asks for the config and
 * the current info. UpdateVIPStatus stores each pushed status, marks the bankroll event data as
 * VIP-ready and notifies listeners. When the level has risen, it also asks for jackpot arena and
 * daily bonus info again and tracks the new level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class VIPManager : Singleton<VIPManager>
{
    public Action<VIPProgramInfo> OnVIPStatusUpdate;
    public List<VIPProgramConfig> Configs;
    public VIPProgramInfo VipStatus;
    
    public bool IsCompleted()
    {
        if (VipStatus != null && Configs != null)
        {
            // The program counts as completed at the last config index: with 5 configs, level 4.
            return VipStatus.CurrentLevel >= Configs.Count - 1;
        }
        else
        {
            return false;
        }
    }

    public int GetPrizesToClaim()
    {
        // Returns at most 1, however many prizes are waiting.
        if (VipStatus != null && VipStatus.Prizes != null && VipStatus.Prizes.Count > 0)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public void InitVIP()
    {
        GetVIPConfig();
        GetVIPInfo();
    }
    
    public void UpdateVIPStatus(VIPProgramInfo status)
    {
        // Fires only when the level rises compared with a previously stored status, so the first
        // status received never fires. The tracked level is one-based.
        if (VipStatus != null && status != null && VipStatus.CurrentLevel < status.CurrentLevel)
        {
            SendRequests();
            Singleton<AppsFlyerManager>.Instance.TrackVipAchievedEvent(status.CurrentLevel + 1);
        }
        
        VipStatus = status;
        Singleton<EFGamePreparation>.Instance.BankrollEventData.VipReady = true;
        if (OnVIPStatusUpdate != null)
        {
            OnVIPStatusUpdate(status);
        }
    }

    public void ClaimVIP()
    {
        VIPProgramRequest("claim");
        
        // Prize values are summed by type. The analytics use the level stored before the claim
        // response arrives, counted one-based.
        int gcPrize = VipStatus.Prizes.FindAll(x => x.Type == "gc").Sum(x => x.Value);
        int goldPrize = VipStatus.Prizes.FindAll(x => x.Type == "gift_points").Sum(x => x.Value);
        AnalyticsEvent analyticsEvent = Singleton<EFBonus>.Instance.CreateVIPClaimEvent(VipStatus.CurrentLevel + 1, gcPrize, goldPrize);
        Singleton<AnalyticsManager>.Instance.Send(analyticsEvent);
    }
    
    private void SendRequests()
    {
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendJackpotArenaInfoGetUserCommand();
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendProgressiveDailyBonusInfoGetUserCommand();
    }

    private void GetVIPConfig()
    {
        VIPProgramRequest("config");
    }

    private void GetVIPInfo()
    {
        VIPProgramRequest("info");
    }

    private void VIPProgramRequest(string action)
    {
        string data = JsonConvert.SerializeObject(new
        {
            action = action
        });
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage("vip_program_request", data);
    }
}
