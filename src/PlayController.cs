/*
 * Handles the lobby play actions. Quick play opens the default stakes table, closes the scroll
 * snap and sends an analytics event; the primary and secondary actions open the stake chooser for
 * Texas and Omaha. RequestJackpotArenaBonusInfo limits how often arena info is requested from the
 * server.
 */
using UnityEngine;

public class PlayController : Controller<PlayModel>
{
    private const long REFRESH_FREQUENCY = 10;
    private long _lastRefreshRequestTimestamp;

    public void QuickPlay()
    {
        StakesUtilities.OpenDefaultStakesTable(GameType.UNDEFINED);
        Singleton<ViewsManager>.Instance.CloseScrollSnapOnTable();
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreatePlayCashEvent(GameType.POKER_TEXAS, "quick_play"));
    }

    public void PlayPrimary()
    {
        StakesUtilities.OpenChooseStake(GameType.POKER_TEXAS);
    }

    public void PlaySecondary()
    { 
        StakesUtilities.OpenChooseStake(GameType.POKER_OMAHA); 
    }

    public void RequestJackpotArenaBonusInfo()
    {
        var currentTimestamp = TimeUtils.GetCurrentServerTime();
        // With the last request at 1000, a call at 1010 is skipped and one at 1011 sends. The
        // stamp starts at 0, so the first call sends.
        if (currentTimestamp > _lastRefreshRequestTimestamp + REFRESH_FREQUENCY)
        {
            Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendJackpotArenaInfoGetUserCommand();
            _lastRefreshRequestTimestamp = currentTimestamp;
        }
    }
}
