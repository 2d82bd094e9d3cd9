// Stand-in for the game's portal: a player's public profile, games_api.php?action=PlayerBasicInfo&player_id=N&mode=json,
// computed from the account: {"nick","avatar_url","best_hand"} (the best hand's cards as "AhKhQhJhTh"; empty, as the
// stand-in keeps no hand records), or {"errors":[...]} for an unknown player.
using System.Collections.Generic;

public static class PortalProfile
{
	public static object BasicInfo(FormData query)
	{
		Account account = AccountStore.FindById(query.GetInt("player_id"));
		if (account == null)
		{
			return new Dictionary<string, object> { { "errors", new List<object> { new Dictionary<string, object> { { "error", 1 }, { "msg", "Unknown player" } } } } };
		}
		lock (AccountStore.SyncRoot)
		{
			return new Dictionary<string, object> { { "nick", account.Nick }, { "avatar_url", account.AvatarUrl }, { "best_hand", string.Empty } };
		}
	}
}
