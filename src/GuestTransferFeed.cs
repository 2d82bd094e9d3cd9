/*
 * Converts a guest account into a permanent one, using either email credentials or social login
 * data, and reports success with the same transfer data or failure with a numeric code and
 * message. RequestAsync stores the data in TransferData, validates it with
 * AllCustomParamsAreValid, then builds the HTTPS query. Parse reads TransferData again when the
 * reply arrives, so a second RequestAsync before then would make Parse see the newer data. Local
 * code 0 marks invalid input, 1 a rejected transfer and 2 a reply with neither errors nor
 * playerId; the server's 1003 and, for GarvoTia, its codes under 1000 are passed through.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class GuestTransferFeed : GDAPIDataFeed
{
    public GuestTransferData TransferData;

    string _localeChain;

    public GuestTransferFeed(string xmlHost, int gameNumber, string localeChain) : base(xmlHost, gameNumber)
    {
        _localeChain = localeChain;
    }

    public void RequestAsync(Action<GuestTransferData> onSuccess, Action<int, string> onError, GuestTransferData data)
    {
        TransferData = data;

        if (!AllCustomParamsAreValid())
        {
            // Invalid input is reported synchronously with code 0, before any network call is
            // made.
            onError(0, "Transfer params are not valid");
        }
        else
        {
            SortedDictionary<string, List<string>> urlNames = new SortedDictionary<string, List<string>>();

            urlNames.Add("action", GetSingleURLElement("ApiGuest"));
            urlNames.Add("method", GetSingleURLElement(MethodFromLoginType(TransferData.LoginType)));
            urlNames.Add("playerId", GetSingleURLElement(TransferData.PlayerID.ToString()));
            urlNames.Add("la", GetSingleURLElement(_localeChain));
            urlNames.Add("sid", GetSingleURLElement(TransferData.SessionID));
            urlNames.Add("aff", GetSingleURLElement("0"));
            urlNames.Add("clientId", GetSingleURLElement(Utilities.GameNumberToClientId(_gameNumber)));
            
            // Only SocialData decides which request form is sent, not the login type; the login,
            // email and password go out only when SocialData is null.
            if (TransferData.SocialData != null)
            {
                urlNames.Add("data", GetSingleURLElement(TransferData.SocialData));
            }
            else
            {
                urlNames.Add("_login", GetSingleURLElement(TransferData.Login));
                urlNames.Add("_email", GetSingleURLElement(TransferData.Email));
                urlNames.Add("_pass", GetSingleURLElement(TransferData.Password));
            }

            string url = FormatFeedURL(urlNames, useHttps: true);

            Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, (result) =>
            {
                Parse(result, onSuccess, onError);
            });
        }
    }

    void Parse(string payload, Action<GuestTransferData> onSuccess, Action<int, string> onError)
    {
        JObject feedData = JObject.Parse(payload);

        if (feedData.TryGetValue("errors", out JToken errors))
        {
            JArray array = errors as JArray;

            // The loop returns at the first entry whose code is 1003 or, for GarvoTia, below 1000.
            // For example, errors [{error:1200},{error:42}] under GarvoTia reports 42 with its
            // msg, while the same list under Facebook falls through to code 1.
            for (int i = 0; i < array.Count; i++)
            {
                JObject errorMsg = array.GetItem(i) as JObject;

                int errorID = errorMsg.Value<int>("error");

                if (errorID == 1003) // Account already exists for that social login type
                {
                    onError(errorID, "Account already exists for that social login type");
                    return;
                }
                else if (TransferData.LoginType == LoginType.GarvoTia &&
                         errorID < 1000) // 1000 - boundary between custom and internal errors
                {
                    onError(errorID, "Transfer failed - Garvotia error: " + errorMsg.Value<string>("msg"));
                    return;
                }
            }

            onError(1, "Transfer failed");
        }
        else if (feedData.TryGetValue("playerId", out JToken playerId))
        {
            onSuccess(TransferData);
        }
        else
        {
            onError(2, "Guest Transfer Feed unknown error");
        }
    }

    /// <summary>
    /// Login types other than GarvoTia and Facebook map to an empty method.
    /// </summary>
    string MethodFromLoginType(LoginType type)
    {
        switch (type)
        {
            case LoginType.GarvoTia:
                return "email";
            case LoginType.Facebook:
                return "facebook";
            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Every login type except Google, GarvoTia and Guest counts as social.
    /// </summary>
    bool IsLoginTypeSocial(LoginType type)
    {
        return type != LoginType.Google && 
               type != LoginType.GarvoTia &&
               type != LoginType.Guest;
    }

    bool AllCustomParamsAreValid()
    {
        // Google is rejected outright, as is a missing session id or a zero player id, before the
        // social check.
        if (TransferData.LoginType == LoginType.Google ||
            string.IsNullOrEmpty(TransferData.SessionID) ||
            TransferData.PlayerID == 0)
        {
            return false;
        }

        // GarvoTia and Guest skip this branch and need all three credentials below.
        if (IsLoginTypeSocial(TransferData.LoginType))
        {
            return !string.IsNullOrEmpty(TransferData.SocialData);
        }

        return !string.IsNullOrEmpty(TransferData.Password) &&
               !string.IsNullOrEmpty(TransferData.Email) &&
               !string.IsNullOrEmpty(TransferData.Login);
    }
}
