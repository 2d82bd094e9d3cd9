/*
 * Requests a password reminder for a nickname or email and reports either a fixed success message
 * or an error code with text. RequestAsync sends the value over HTTPS with fixed mode and captcha
 * flags. Parse reads the errors field either as an array, using only its first entry, or as a
 * single object. Code 0 means success, and any other server code is passed on with its msg, while
 * negative local codes cover replies that cannot be read.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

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
            // A failed download reports -1, the same code as an unreadable reply or an empty error
            // array, so the caller cannot tell these cases apart.
            onError(-1, "Unknown error");
        }, 0);
    }

    void Parse(string payload, Action<string> onSuccess, Action<int, string> onError)
    {
        JObject feedData = TryParse(payload) as JObject;
        if (feedData == null)
        {
            onError(-1, "Unknown error");
            return;
        }
        JToken errors = feedData.GetValue("errors");

        if (errors != null && errors.Type == JTokenType.Array)
        {
            JArray array = errors as JArray;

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

                if (errorMsg.Value<int>("error") == 0)
                {
                    onSuccess("Remind action finished successfully");
                }
                else
                {
                    // The error field is read again here so the caller gets the server's own code;
                    // {error:12, msg:"x"} gives onError(12, "x").
                    onError(errorMsg.Value<int>("error"), errorMsg.Value<string>("msg"));
                }
            }
        }
        else
        {
            if (errors == null || !errors.HasValues)
            {
                onError(-2, "Unknown error");
            }
            else if (errors.Value<int>("error") == 0)
            {
                onSuccess("Remind action finished successfully");
            }
            else
            {
                onError(errors.Value<int>("error"), errors.Value<string>("msg"));
            }
        }
    }
}
