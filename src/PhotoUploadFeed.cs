/*
 * Uploads a player's photo to the game API. The action, player id, filename and json mode go in
 * the query and the photo data goes in the POST body. The status field of the JSON reply decides
 * which callback fires.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class PhotoUploadFeed : GDAPIDataFeed
{
	public PhotoUploadFeed(string xmlHost, int gameNumber)
		: base(xmlHost, gameNumber)
	{
	}

	public void PostAsync(Action<string> onSuccess, Action<string> onError, string filename, string postData)
	{
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		SortedDictionary<string, List<string>> postParams = new SortedDictionary<string, List<string>>();
		urlParams.Add("action", GetSingleURLElement("photo_upload_api"));
		urlParams.Add("pid", GetSingleURLElement(Singleton<PlayerManager>.Instance.OurPlayerID.Value.ToString()));
		urlParams.Add("filename", GetSingleURLElement(filename));
		urlParams.Add("mode", GetSingleURLElement("json"));
		postParams.Add("photo_data", GetSingleURLElement(postData));
		// The postData argument is replaced by its formatted body before sending.
		postData = FormatPostData(postParams, true, true);
		string url = FormatFeedURL(urlParams, true);
		Singleton<DataFeedDownloader>.Instance.PostDataAsync(url, delegate(string result)
		{
			Parse(result, onSuccess, onError);
		}, postData);
	}

	private void Parse(string payload, Action<string> onSuccess, Action<string> onError)
	{
		JObject jObject = JObject.Parse(payload);
		JToken jToken = jObject.GetValue("status");
		// Only a status of exactly "ok" succeeds; any other status text is passed to onError as
		// the message.
		if (jToken.Value<string>() == "ok")
		{
			onSuccess("Avatar upload success.");
		}
		else
		{
			onError(jToken.Value<string>());
		}
	}

	protected override string GetBaseURL()
	{
		Uri uri = new Uri(_xmlHost);
		// Unlike the pay2 feeds, the page is appended to the full xmlHost URI, path included.
		return uri.AbsoluteUri + "games_events.html?";
	}
}
