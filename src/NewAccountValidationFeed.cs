/*
 * Checks whether an email and password pair would be accepted for a new account. On success it
 * hands back the email the caller passed in, not anything from the reply. RequestAsync sends the
 * two values over HTTPS, and Parse reads the errors field either as an array, using its first
 * entry, or as a single object. Error code 0 means the pair is valid. Download failures,
 * unreadable replies and empty or missing errors all give the same generic message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class NewAccountValidationFeed : GDAPIDataFeed
{
    public NewAccountValidationFeed(string xmlHost, int gameNumber) : base(xmlHost, gameNumber)
    {
    }

    public void RequestAsync(Action<string> onSuccess, Action<string> onError, string email, string pass)
    {
        SortedDictionary<string, List<string>> urlNames = new SortedDictionary<string, List<string>>();

        urlNames.Add("action", GetSingleURLElement("AccountValidation"));
        urlNames.Add("_email", GetSingleURLElement(email));
        urlNames.Add("_pass", GetSingleURLElement(pass));
        urlNames.Add("aff", GetSingleURLElement("0"));

        string url = FormatFeedURL(urlNames, useHttps: true);

        Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, (result) =>
        {
            Parse(result, onSuccess, onError, email);
        }, () =>
        {
            onError("Unknown Error. Try again.");
        }, 0);
    }

    void Parse(string payload, Action<string> onSuccess, Action<string> onError, string email)
    {
        JObject feedData = TryParse(payload) as JObject;
        if (feedData == null)
        {
            onError("Unknown Error. Try again.");
            return;
        }

        JToken errors = feedData.GetValue("errors");

        // A reply without errors is read as an empty error object.
        if (errors != null && errors.Type == JTokenType.Array)
        {
            JArray array = errors as JArray;

            if (array.Count == 0)
            {
                onError("Unknown Error. Try again.");
            }
            else
            {
                // Entries after the first are ignored, so errors [{error:0},{error:7,msg:"taken"}]
                // still counts as valid.
                JObject errorMsg = array.GetItem(0) as JObject;

                if (errorMsg.Value<int>("error") == 0)
                {
                    onSuccess(email);
                }
                else
                {
                    onError(errorMsg.Value<string>("msg"));
                }
            }
        }
        else
        {
            // HasValues is false for an empty object and for a plain value such as a number, so
            // either one gives the generic error instead of being read as a code.
            if (errors == null || !errors.HasValues)
            {
                onError("Unknown Error. Try again.");
            }
            else
            {
                if (errors.Value<int>("error") == 0)
                {
                    onSuccess(email);
                }
                else
                {
                    onError(errors.Value<string>("msg"));
                }
            }
        }
    }    
}
