/*
 * Pings the game API with the player's id and session id to keep the session alive; LoginManager
 * calls it on a fixed interval.
 */
using System.Collections.Generic;

public class KeepAliveSessionFeed : GDAPIDataFeed
{
	public KeepAliveSessionFeed(string xmlHost, int gameNumber)
		: base(xmlHost, gameNumber)
	{
	}

	public void RequestAsync(int playerId, string sid)
	{
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		urlParams.Add("action", base.GetSingleURLElement("api_account_keeper"));
		urlParams.Add("player_id", base.GetSingleURLElement(playerId.ToString()));
		urlParams.Add("sid", base.GetSingleURLElement(sid));
		urlParams.Add("aff", base.GetSingleURLElement("0"));
		string url = FormatFeedURL(urlParams, true);
		// The reply is ignored and no failure callback is passed, so a lost ping goes unnoticed.
		Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, delegate(string result)
		{
		});
	}
}
