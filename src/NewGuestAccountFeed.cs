/*
 * Creates a new guest account on the server and returns its generated login and password.
 * RequestAsync sends a fixed create request over HTTPS. Parse decodes the reply with Unity's
 * JsonUtility into the private GuestLoginData shape and reports every failure at stage Token. A
 * server error string comes back with code -1, while a parsing exception or a missing credential
 * uses ErrorCode.INVALID_DATA.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class NewGuestAccountFeed : GDAPIDataFeed
{
    public NewGuestAccountFeed(string xmlHost, int gameNumber) : base(xmlHost, gameNumber)
    {
    }

    public void RequestAsync(Action<string, string, bool> onSuccess, Action<LoginManager.Stage, int, string> onError)
    {
        SortedDictionary<string, List<string>> urlNames = new SortedDictionary<string, List<string>>();

        urlNames.Add("action", GetSingleURLElement("ApiGuest"));
        urlNames.Add("method", GetSingleURLElement("create"));
        urlNames.Add("aff", GetSingleURLElement("0"));

        string url = FormatFeedURL(urlNames, useHttps: true);

        Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, (result) =>
        {
            Parse(result, onSuccess, onError);
        });
    }

    void Parse(string payload, Action<string, string, bool> onSuccess, Action<LoginManager.Stage, int, string> onError)
    {
        GuestLoginData result;

        try
        {
            // JsonUtility matches fields to JSON keys by name, so the reply must use the keys
            // login, password and error for them to be filled.
            result = JsonUtility.FromJson<GuestLoginData>(payload);
        }
        catch (Exception)
        {
            onError?.Invoke(LoginManager.Stage.Token, (int)ErrorCode.INVALID_DATA, $"Exception during parsing");
            return;
        }

        if (!string.IsNullOrEmpty(result.error))
        {
            onError?.Invoke(LoginManager.Stage.Token, -1, result.error);
            return;
        }

        if (string.IsNullOrEmpty(result.login) || string.IsNullOrEmpty(result.password))
        {
            onError?.Invoke(LoginManager.Stage.Token, (int)ErrorCode.INVALID_DATA, $"Required parameters not found: login, password");
        }
        else
        {
            // The bool passed to onSuccess is false on this path.
            onSuccess?.Invoke(result.login, result.password, false);
        }
    }

    [Serializable]
    class GuestLoginData
    {
        public string login;
        public string password;
        public string error;
    }
}
