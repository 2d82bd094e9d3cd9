using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// Requests a password reminder by nick or email; failures carry the server's numeric code.
/// </summary>
public class PasswordRemindFeed : GDAPIDataFeed
{
    public PasswordRemindFeed(string xmlHost, int gameNumber) : base(xmlHost, gameNumber)
    {
    }
    public void RequestAsync(Action<string> onSuccess, Action<int, string> onError, string nickOrEmail)
    {
        SortedDictionary<string, List<string>> urlNames = new SortedDictionary<string, List<string>>();
        
        urlNames.Add("action", GetSingleURLElement("password_forget"));
        urlNames.Add("_nick_or_email", GetSingleURLElement(nickOrEmail));
        urlNames.Add("no_captcha", GetSingleURLElement("1"));
        urlNames.Add("mode", GetSingleURLElement("json"));
        urlNames.Add("aff", GetSingleURLElement("0"));

        string url = FormatFeedURL(urlNames, useHttps: true);

        Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, (result) =>
        {
            Parse(result, onSuccess, onError);
        }, () =>
        {
            onError(-1, "Unknown error");
        }, 0);
    }

    void Parse(string payload, Action<string> onSuccess, Action<int, string> onError)
    {
        JObject outcomes = TryParse(payload) as JObject;
        if (outcomes == null)
        {
            onError(-1, "Unknown error");
            return;
        }
        JToken proceeded = outcomes.GetValue("errors");

        if (proceeded != null && proceeded.Type == JTokenType.Array)
        {
            JArray array = proceeded as JArray;

            if (array.Count == 0)
            {
                // The local codes -1 and -2 tell apart an empty error array (or no readable
                // reply) and an empty or missing error object; server codes are taken as the
                // reply gives them.
                onError(-1, "Unknown error");
            }
            else
            {
                JObject errorMsg = array.GetItem(0) as JObject;

                // An error of 0 in the first entry means the reminder was accepted.
                if (errorMsg.Value<int>("error") == 0)
                {
                    onSuccess("Remind action finished successfully");
                }
                else
                {
                    onError(errorMsg.Value<int>("error"), errorMsg.Value<string>("msg"));
                }
            }
        }
        else
        {
            if (proceeded == null || !proceeded.HasValues)
            {
                onError(-2, "Unknown error");
            }
            else if (proceeded.Value<int>("error") == 0)
            {
                onSuccess("Remind action finished successfully");
            }
            else
            {
                onError(proceeded.Value<int>("error"), proceeded.Value<string>("msg"));
            }
        }
    }
}
