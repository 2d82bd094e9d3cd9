/*
 * Asks the game API whether maintenance is scheduled or running and turns the reply into a
 * MaintenanceInfo for onComplete.
 */
using System;
using System.Collections.Generic;

public class MaintenanceFeed : GDAPIDataFeed
{
	public MaintenanceFeed(string xmlHost, int gameNumber)
		: base(xmlHost, gameNumber)
	{
	}

	public void RequestFeedDataAsync(Action<MaintenanceInfo> onComplete)
	{
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		urlParams.Add("action", base.GetSingleURLElement("games_down"));
		string url = FormatFeedURL(urlParams, true);
		Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, delegate(string result)
		{
			onComplete(Parse(result));
		}, delegate
		{
			// If the request fails, the game is treated as under maintenance for one hour from
			// now.
			MaintenanceInfo maintenanceInfo = new MaintenanceInfo();
			maintenanceInfo.InProgress = true;
			maintenanceInfo.End = TimeUtils.GetTimestampNow() + TimeUtils.SECOND_PER_HOUR;
			onComplete(maintenanceInfo);
		}, 1);
	}

	private MaintenanceInfo Parse(string result)
	{
		int seconds = 0;
		MaintenanceInfo maintenanceInfo = new MaintenanceInfo();
		// The reply is a signed count of seconds: -300 means maintenance starts in 300 seconds,
		// 300 means it is running and ends in 300 seconds, and 0 means none.
		if (int.TryParse(result, out seconds))
		{
			if (seconds < 0)
			{
				maintenanceInfo.Start = TimeUtils.GetTimestampNow() + Math.Abs(seconds);
			}
			else if (seconds > 0)
			{
				maintenanceInfo.InProgress = true;
				maintenanceInfo.End = TimeUtils.GetTimestampNow() + seconds;
			}
		}
		else
		{
			// Any non-integer reply is kept verbatim as the error text.
			maintenanceInfo.Error = result;
		}
		return maintenanceInfo;
	}
}
