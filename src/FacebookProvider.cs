/*
 * Gets a Facebook access token for LoginManager through the Facebook SDK. GetAccessToken stores
 * the callbacks, sets up the SDK if it is not ready, then logs in. The token string goes to the
 * success callback. Every failure resets LastLoginType to None and reports an SDK error code with
 * a message.
 */
using System;
using System.Collections.Generic;
using Facebook;
using Facebook.Unity;

public class FacebookProvider : ISocialProvider
{
    private Action<string> _onSuccess;
    private Action<int, string> _onError;

    public string GetAffiliateName()
    {
        return "fb";
    }

    public void GetAccessToken(Action<string> onSuccess, Action<int, string> onError)
    {
        // Set before any SDK call, so the choice is recorded even if login later fails. The
        // failure paths set it back to None.
        Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.Facebook;

        _onSuccess = onSuccess;
        _onError = onError;

        // Init finishes through a callback, so login continues from InitCallback. An SDK that is
        // already initialized goes straight to LogIn.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
            LogIn();
        }
    }

    public void LogOut()
    {
        FB.LogOut();
    }

    private void LogIn()
    {
        // An existing SDK session is reused without asking the user. Otherwise the user is asked
        // for profile, email and friends read permissions.
        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            if (_onSuccess != null)
            {
                _onSuccess.Invoke(token.TokenString);
            }
        }
        else
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, AuthCallback);
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            LogIn();
        }
        else
        {
            Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.None;
            if (_onError != null)
            {
                _onError.Invoke((int)ErrorCode.INTERNAL_ERROR, "Failed to Initialize the Facebook SDK");
            }
        }
    }

    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            if (_onSuccess != null)
            {
                _onSuccess.Invoke(token.TokenString);
            }
        }
        else
        {
            Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.None;
            if (_onError != null)
            {
                // A cancelled dialog gets its own code. Any other failure reports the SDK error
                // text, or a fixed message when that text is empty.
                if (result.Cancelled)
                {
                    _onError.Invoke((int)ErrorCode.USER_CANCELED, "User cancelled login");
                }
                else
                {
                    _onError.Invoke((int)ErrorCode.INTERNAL_ERROR, string.IsNullOrEmpty(result.Error) ? "Unknown error" : result.Error);
                }
            }
        }
    }

    private void OnHideUnity(bool isGameShown)
    { }
}
