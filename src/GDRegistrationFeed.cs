/*
 * Sends a new-account registration request over HTTPS and reports the outcome through one of two
 * string callbacks. RequestAsync builds the query from the supplied credentials plus fixed flags,
 * hands the URL to the shared DataFeedDownloader, and routes the reply to Parse. A failed download
 * goes straight to onError with the generic message. Parse accepts the server's errors field
 * either as an array, reading only its first entry, or as a single object, and treats error code 0
 * as success, passing on the login the server returned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class GDRegistrationFeed : GDAPIDataFeed
{
    public GDRegistrationFeed(string xmlHost, int gameNumber) : base(xmlHost, gameNumber)
    {
    }

    public void RequestAsync(Action<string> onSuccess, Action<string> onError, MobileAuthenticationViewsManager.RegisterData credentials)
    {
        // SortedDictionary orders the parameter names by key, so FormatFeedURL receives them
        // sorted whatever the order of the Add calls; each name may be added only once, since a
        // second Add of the same key throws.
        SortedDictionary<string, List<string>> urlNames = new SortedDictionary<string, List<string>>();

        urlNames.Add("action", GetSingleURLElement("new_account"));
        urlNames.Add("_email", GetSingleURLElement(credentials.Email));
        urlNames.Add("_pass", GetSingleURLElement(credentials.Pass));
        urlNames.Add("_pass_repeat", GetSingleURLElement(credentials.RePass));
        urlNames.Add("no_captcha", GetSingleURLElement("1"));
        urlNames.Add("_login", GetSingleURLElement(credentials.Login));
        urlNames.Add("mode", GetSingleURLElement("json"));
        urlNames.Add("aff", GetSingleURLElement("0"));

        string url = FormatFeedURL(urlNames, useHttps: true);

        Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, (result) =>
        {
            Parse(result, onSuccess, onError);
        }, () =>
        {
            onError("Unknown Error. Try again.");
        }, 0);
    }

    void Parse(string payload, Action<string> onSuccess, Action<string> onError)
    {
        // The result is cast with as, so anything that is not a JObject, including null, becomes
        // null and ends in the generic error.
        JObject feedData = TryParse(payload) as JObject;
        if (feedData == null)
        {
            onError("Unknown Error. Try again.");
            return;
        }
        JToken errors = feedData.GetValue("errors");

        if (errors is JArray)
        {
            JArray array = errors as JArray;

            if (array.Count == 0)
            {
                onError("Unknown Error. Try again.");
            }
            else
            {
                // Only the first entry decides the outcome: [{error:0, login:"abc"}] yields
                // onSuccess("abc"), while [{error:5, msg:"taken"}] yields onError("taken").
                JObject errorMsg = array.GetItem(0) as JObject;

                if (errorMsg.Value<int>("error") == 0)
                {
                    onSuccess(errorMsg.Value<string>("login"));
                }
                else
                {
                    onError(errorMsg.Value<string>("msg"));
                }
            }
        }
        else
        {
            // A reply without errors is read as an empty error object.
            if (errors == null || !errors.HasValues)
            {
                onError("Unknown Error. Try again.");
            }
            else if(errors.Value<int>("error") == 0)
            {
                onSuccess(errors.Value<string>("login"));
            }
            else
            {
                onError(errors.Value<string>("msg"));
            }
        }
    }
}
