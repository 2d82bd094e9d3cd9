/*
 * Exchanges a social login token for a game session through the api_account action in XML mode.
 * The reply's playerId, login and sid reach onSuccess. Network, parse and server errors reach
 * onError, each with a code. LoginManager uses this feed after a provider returns an access token.
 */
using Mono.Xml;
using System;
using System.Collections.Generic;
using System.Security;

public class SocialLoginFeed : GDAPIDataFeed
{
	private string _localeChain;

	public SocialLoginFeed(string xmlHost, int gameNumber, string localeChain)
		: base(xmlHost, gameNumber)
	{
		_localeChain = localeChain;
	}

	public void RequestFeedDataAsync(string loginType, string accessToken, Action<int, string, string> onSuccess, Action<int, string> onError)
	{
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		urlParams.Add("action", base.GetSingleURLElement("api_account"));
		// loginType carries the provider's affiliate name, and data carries the access token.
		urlParams.Add("login_type", base.GetSingleURLElement(loginType));
		urlParams.Add("data", base.GetSingleURLElement(accessToken));
		urlParams.Add("mode", base.GetSingleURLElement("xml"));
		urlParams.Add("aff", base.GetSingleURLElement("0"));
		urlParams.Add("clientId", base.GetSingleURLElement(Utilities.GameNumberToClientId(_gameNumber)));
		urlParams.Add("game_number", base.GetSingleURLElement(_gameNumber.ToString()));
		urlParams.Add("la", base.GetSingleURLElement(_localeChain));
		string url = FormatFeedURL(urlParams, true);
		Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, delegate(string result)
		{
			Parse(result, onSuccess, onError);
		}, delegate
		{
			// A network failure is reported as CONNECTION_FAILED rather than passed on raw.
			if (onError != null)
			{
				onError((int)ErrorCode.CONNECTION_FAILED, "Connection failed");
			}
		}, 1);
	}

	private void Parse(string payload, Action<int, string, string> onSuccess, Action<int, string> onError)
	{
		SecurityElement securityElement;
		try
		{
			SecurityParser securityParser = new SecurityParser();
			securityParser.LoadXml(payload);
			securityElement = securityParser.ToXml();
		}
		catch (Exception)
		{
			// A reply that is not well-formed XML is reported as INVALID_DATA.
			if (onError != null)
			{
				onError((int)ErrorCode.INVALID_DATA, "Exception during parsing");
			}
			return;
		}
		string errorText = securityElement.SearchForTextOfTag("error");
		string message = securityElement.SearchForTextOfTag("msg");
		// An error or msg tag anywhere in the reply wins over any session data; a msg without a
		// numeric error gives code -1.
		if (!string.IsNullOrEmpty(errorText) || !string.IsNullOrEmpty(message))
		{
			if (onError != null)
			{
				int errorCode;
				if (!int.TryParse(errorText, out errorCode))
				{
					errorCode = -1;
				}
				onError(errorCode, message);
			}
			return;
		}
		string playerIdText = securityElement.SearchForTextOfTag("playerId");
		string login = securityElement.SearchForTextOfTag("login");
		string sid = securityElement.SearchForTextOfTag("sid");
		// Login, playerId and sid must all be present; a non-numeric playerId still succeeds but
		// arrives as 0.
		if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(playerIdText) && !string.IsNullOrEmpty(sid))
		{
			if (onSuccess != null)
			{
				int playerId = 0;
				int.TryParse(playerIdText, out playerId);
				onSuccess(playerId, login, sid);
			}
		}
		else if (onError != null)
		{
			onError((int)ErrorCode.INVALID_DATA, "Required parameters not found: playerId, login, sid");
		}
	}
}
