/*
 * Tells the game API that a player finished logging in; LoginManager fires it once per social
 * login.
 */
using System.Collections.Generic;

public class LoginSuccessFeed : GDAPIDataFeed
{
	public LoginSuccessFeed(string xmlHost, int gameNubmer)
		: base(xmlHost, gameNubmer)
	{
	}

	public void RequestAsync(int playerId)
	{
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		urlParams.Add("action", base.GetSingleURLElement("SuccessLoginFeed"));
		urlParams.Add("player_id", base.GetSingleURLElement(playerId.ToString()));
		urlParams.Add("aff", base.GetSingleURLElement("0"));
		string url = FormatFeedURL(urlParams, true);
		// The reply is ignored and no failure callback is given, so a lost request is not
		// reported.
		Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, delegate(string result)
		{
		});
	}
}
