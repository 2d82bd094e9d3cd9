/*
 * Asks the server to suggest a login for a requested one and reports the first suggestion as text,
 * or else a fixed error message. RequestAsync sends the login with fixed action and aff parameters
 * over HTTPS. A download failure and an unusable reply both end in the same onError string.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class LoginProposalFeed : GDAPIDataFeed
{
    public LoginProposalFeed(string xmlHost, int gameNumber) : base(xmlHost, gameNumber)
    {
    }
    public void RequestAsync(Action<string> onSuccess, Action<string> onError, string login)
    {
        SortedDictionary<string, List<string>> urlNames = new SortedDictionary<string, List<string>>();

        urlNames.Add("action", GetSingleURLElement("LoginProposals"));
        urlNames.Add("login", GetSingleURLElement(login));
        urlNames.Add("aff", GetSingleURLElement("0"));

        string url = FormatFeedURL(urlNames, useHttps: true);

        Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, (result) =>
        {
            Parse(result, onSuccess, onError);
        }, () =>
        {
            onError("LoginProposalFeed error");
        }, 0);
    }

    void Parse(string payload, Action<string> onSuccess, Action<string> onError)
    {
        JToken feedToken = TryParse(payload);

        // A reply that is not JSON goes to the default case.
        switch (feedToken?.Type)
        {
            // Any other token type, such as an object carrying an errors field, is not inspected
            // and gets the same generic message.
            case JTokenType.Array when feedToken.HasValues:
                {
                    // Only the first suggestion is passed on; an empty array is an error.
                    onSuccess(feedToken.First.ToString());

                    break;
                }
            default:
                onError("LoginProposalFeed error");
                break;
        }
    }
}
