using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// A feed of the portal's games API (games_api.php on xmlHost), chosen by its "action" parameter.
/// </summary>
public class GDAPIDataFeed : DataFeedBase
{
	protected int _gameNumber;

	public GDAPIDataFeed(string xmlHost, int gameNumber)
		: base(xmlHost)
	{
		_gameNumber = gameNumber;
	}

	protected override string GetBaseURL()
	{
		Uri uri = new Uri(_xmlHost);
		return uri.AbsoluteUri + "games_api.php?";
	}

	/// <summary>
	/// The reply as JSON, or null when it is not JSON.
	/// </summary>
	protected static JToken TryParse(string payload)
	{
		try
		{
			return JToken.Parse(payload);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
