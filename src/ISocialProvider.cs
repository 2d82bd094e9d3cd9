/*
 * A social login source: affiliate name, a callback-based access token fetch, and logout.
 */
using System;

public interface ISocialProvider
{
    string GetAffiliateName();
    void GetAccessToken(Action<string> onSuccess, Action<int, string> onError);
    void LogOut();
}
