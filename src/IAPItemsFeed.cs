/*
 * Fetches the in-app purchase items for the current platform from the payment host and parses the
 * XML reply into IAPItem objects. The constructor fixes the platform page and name once.
 * RequestFeedDataAsync builds the query from those fields and hands it to the shared
 * DataFeedDownloader. The downloader's result is parsed and the list passed to onComplete.
 * GetBaseURL supplies the payment address that the query is appended to.
 */
using Mono.Xml;
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPItemsFeed : DataFeedBase
{
	private int _playerId;

	private int _gameNumber;

	private int _affiliateId;

	private string _localeChain;

	private string _siteUrl;

	private string _platformName;

	private const string ANDROID_PAYMENT_API_VERSION = "7.0";

	private const string IOS_PAYMENT_API_VERSION = "8.0";

	public IAPItemsFeed(string xmlHost, int gameNumber, int affiliateId, int playerId, string localeChain)
		: base(xmlHost)
	{
		_playerId = playerId;
		_gameNumber = gameNumber;
		_affiliateId = affiliateId;
		_localeChain = localeChain;
		// Only iOS and Android get a page and platform name; elsewhere both stay empty, so the URL
		// names no page and platform is blank.
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			_siteUrl = "iphone_def.php";
			// Any device model containing "iPad" reports as ipad, and every other iOS device as
			// iphone.
			_platformName = ((!SystemInfo.deviceModel.Contains("iPad")) ? "iphone" : "ipad");
			break;
		case RuntimePlatform.Android:
			_siteUrl = "android_def.php";
			_platformName = "android";
			break;
		default:
			_siteUrl = string.Empty;
			_platformName = string.Empty;
			break;
		}
	}

	public void RequestFeedDataAsync(Action<List<IAPItem>> onComplete, Action onRetryCountReached)
	{
		// A sorted dictionary enumerates the parameters by key, so the same inputs always yield
		// them in the same order.
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		urlParams.Add("app_name", GetSingleURLElement(Application.identifier));
		urlParams.Add("app_ver", GetSingleURLElement(Application.version));
		urlParams.Add("pid", GetSingleURLElement(_playerId.ToString()));
		urlParams.Add("platform", GetSingleURLElement(_platformName));
		urlParams.Add("gg", GetSingleURLElement(Utilities.GameNumberToGG(_gameNumber).ToString()));
		urlParams.Add("lng", GetSingleURLElement(_localeChain));
		urlParams.Add("aff", GetSingleURLElement(_affiliateId.ToString()));
		// api_ver is sent only on iOS (8.0) and Android (7.0); other platforms omit it.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			urlParams.Add("api_ver", GetSingleURLElement("8.0"));
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			urlParams.Add("api_ver", GetSingleURLElement("7.0"));
		}
		string url = FormatFeedURL(urlParams, true);
		Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, delegate(string result)
		{
			onComplete(Parse(result));
		}, onRetryCountReached, 5);
	}

	protected override string GetBaseURL()
	{
		Uri uri = new Uri(_xmlHost);
		return uri.Scheme + "://pay2." + uri.Host.Replace("www.", string.Empty) + "/" + _siteUrl + "?";
	}

	private List<IAPItem> Parse(string result)
	{
		// iOS replies carry the price in value and the product id in APPLE_ID; other platforms use
		// amount and id.
		string valueAttribute = "amount";
		string idAttribute = "id";
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			valueAttribute = "value";
			idAttribute = "APPLE_ID";
		}
		SecurityParser securityParser = new SecurityParser();
		securityParser.LoadXml(result);
		List<IAPItem> list = new List<IAPItem>();
		// A reply whose root has no children yields an empty list rather than null.
		if (securityParser.ToXml().Children == null)
		{
			return list;
		}
		for (int i = 0; i < securityParser.ToXml().Children.Count; i++)
		{
			SecurityElement securityElement = securityParser.ToXml().Children[i] as SecurityElement;
			IAPItem item = new IAPItem();
			item.ID = securityElement.Attribute(idAttribute);
			item.Service = IAPItem.ParseService(securityElement.Attribute("service"), securityElement.Attribute("in_app_type"));
			item.Type = IAPItem.ParseType(securityElement.Attribute("in_app_type"), securityElement.Attribute("promotion_type"));
			string valueText = securityElement.Attribute(valueAttribute);
			string bonusText = securityElement.Attribute("bonus_percent");
			string startText = securityElement.Attribute("timestamp_start_next");
			string endText = securityElement.Attribute("timestamp_end_current");
			// Missing or empty numeric attributes default to 0, while present but non-numeric ones
			// make Parse throw.
			item.Value = ((!string.IsNullOrEmpty(valueText)) ? long.Parse(valueText) : 0);
			item.BonusPercent = ((!string.IsNullOrEmpty(bonusText)) ? int.Parse(bonusText) : 0);
			item.TimestampStartBonus = ((!string.IsNullOrEmpty(startText)) ? long.Parse(startText) : 0);
			item.TimestampEndBonus = ((!string.IsNullOrEmpty(endText)) ? long.Parse(endText) : 0);
			list.Add(item);
		}
		return list;
	}
}
