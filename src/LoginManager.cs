/*
 * Runs the client's login flows and hands the resulting credentials to listeners on
 * onCredentialsReady. Typed or stored passwords go straight to that event. Social logins fetch a
 * token from an ISocialProvider and exchange it through SocialLoginFeed, then start a keep-alive
 * loop and a login-success ping. After a logout from a guest account, the next login goes through
 * TransferGuest, which links the guest to the new account. Initialize must run first, since the
 * feeds use its host and game number.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoginManager : Singleton<LoginManager>
{
	public enum Stage
	{
		Token,
		Session,
		Transfer
	}

	/// <summary>
	/// Account type a guest should be linked to; None means no link is pending, so
	/// ChooseLoginOptions resumes the last login.
	/// </summary>
	public static LoginType GuestTransferTargetLoginType;

	public Action<bool> onLoggedOut;

	public Action<string, string> onCredentialsReady;

	public Action<Stage, int, string> onError;

	private const int KEEP_ALIVE_INTERVAL = 600;

	private string _xmlHost;

	private int _gameNumber;

	private string _localeChain;

	private ISocialProvider _socialProvider;

	private Coroutine _keepAliveCoroutine;

	private int _playerId;

	private string _sid;

	/// <summary>
	/// Static, so it persists for the process; set on every LogOut and cleared only by a successful
	/// transfer.
	/// </summary>
	private static bool _logoutFromGuest;

	public void Initialize(string xmlHost, int gameNumber, string localeChain)
	{
		_xmlHost = xmlHost;
		_gameNumber = gameNumber;
		_localeChain = localeChain;
	}

	public void LogOut()
	{
		if (Singleton<MobileNotificationsManager>.Instance != null)
		{
			Singleton<MobileNotificationsManager>.Instance.ClearLocalNotifications();
		}
		// Read before anything is torn down, since the flag decides both the analytics event and
		// which path the next LogIn takes.
		_logoutFromGuest = Singleton<LocalClientSettingsService>.Instance.LastLoginType == LoginType.Guest;
		if (_logoutFromGuest)
		{
			// Facebook is the default link target; SetGuestTransferTargetLoginType can change it
			// until the transfer succeeds.
			GuestTransferTargetLoginType = LoginType.Facebook;
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLinkLobbyEvent());
		}
		if (_keepAliveCoroutine != null)
		{
			StopCoroutine(_keepAliveCoroutine);
			_keepAliveCoroutine = null;
		}
		if (_socialProvider != null)
		{
			_socialProvider.LogOut();
			// Clearing the provider is what lets the next LogIn(ISocialProvider) proceed.
			_socialProvider = null;
		}
		if (onLoggedOut != null)
		{
			onLoggedOut(_logoutFromGuest);
		}
	}

	public void SetGuestTransferTargetLoginType(LoginType type)
	{
		if (_logoutFromGuest)
		{
			GuestTransferTargetLoginType = type;
		}
	}

	public void LogIn(ISocialProvider socialProvider)
	{
		// A non-null provider means a social login is in progress or active, so further calls are
		// ignored until logout or an error clears it.
		if (_socialProvider != null)
		{
			return;
		}
		_socialProvider = socialProvider;
		if (_logoutFromGuest)
		{
			_socialProvider.GetAccessToken(delegate(string value)
			{
				TransferGuest(value);
			}, GuestTransferFailed);
		}
		else
		{
			_socialProvider.GetAccessToken(AccessTokenResult, AccessTokenError);
		}
	}

	public void LogIn(string login, string password, bool passIsHashed)
	{
		if (onCredentialsReady != null)
		{
			// Unhashed passwords go through Crypto.GetMD5String first; saved guest and Garvotia
			// passwords are passed as already hashed.
			onCredentialsReady(login, passIsHashed ? password : Crypto.GetMD5String(password));
		}
	}

	public void ChooseLoginOptions()
	{
		// A first run always shows the chooser, and so does a pending guest link, so the user can
		// pick the target account.
		if (Singleton<LocalClientSettingsService>.Instance.IsFirstRun)
		{
			Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(string.Empty, false);
			return;
		}
		if (GuestTransferTargetLoginType == LoginType.None)
		{
			switch (Singleton<LocalClientSettingsService>.Instance.LastLoginType)
			{
			case LoginType.Guest:
				SendAnalytic("guest");
				LogIn(Singleton<LocalClientSettingsService>.Instance.GuestLogin, Singleton<LocalClientSettingsService>.Instance.GuestPass, true);
				break;
			case LoginType.GarvoTia:
				LogIn(Singleton<LocalClientSettingsService>.Instance.GarvotiaLogin, Singleton<LocalClientSettingsService>.Instance.GarvotiaPass, true);
				break;
			case LoginType.Facebook:
				SendAnalytic("facebook");
				LogIn(new FacebookProvider());
				break;
			default:
				Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(string.Empty, false);
				break;
			}
		}
		else
		{
			Singleton<MobileAuthenticationViewsManager>.Instance.ShowChooseLoginView(string.Empty, false);
		}
	}

	private void SendAnalytic(string type)
	{
		if (_logoutFromGuest)
		{
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLinkOptionChoseEvent(type));
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLoginEvent(type));
		}
	}

	public void GetNewGuestAccount()
	{
		// Set before the request, so a later ChooseLoginOptions treats this device as a guest even
		// if the request fails.
		Singleton<LocalClientSettingsService>.Instance.LastLoginType = LoginType.Guest;
		NewGuestAccountFeed newGuestAccountFeed = new NewGuestAccountFeed(_xmlHost, _gameNumber);
		newGuestAccountFeed.RequestAsync(LogIn, OnLoginError);
	}

	public void TransferGuest(string token, string email = "", string login = "", string pass = "")
	{
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLinkStartEvent());
		MobileSessionParams sessionParams = Singleton<MobileAppParams>.Instance.GetSessionParams();
		GuestTransferData data = default(GuestTransferData);
		data.LoginType = GuestTransferTargetLoginType;
		// The current guest session's SID and PlayerID identify which guest account is being
		// linked.
		data.SessionID = sessionParams.SID;
		data.PlayerID = sessionParams.PlayerID;
		if (GuestTransferTargetLoginType == LoginType.GarvoTia)
		{
			data.Email = email;
			data.Login = login;
			data.Password = pass;
		}
		else
		{
			// For social targets, the provider's access token is sent as SocialData.
			data.SocialData = token;
		}
		MobileStartParams startParams = Singleton<MobileAppParams>.Instance.GetStartParams();
		GuestTransferFeed guestTransferFeed = new GuestTransferFeed(startParams.XmlHost, startParams.GameNumber, startParams.LocaleChain);
		guestTransferFeed.RequestAsync(GuestTransferSuccess, GuestTransferFailed, data);
	}

	private void AccessTokenResult(string accessToken)
	{
		SocialLoginFeed socialLoginFeed = new SocialLoginFeed(_xmlHost, _gameNumber, _localeChain);
		socialLoginFeed.RequestFeedDataAsync(_socialProvider.GetAffiliateName(), accessToken, SocialLoginReady, SocialLoginError);
	}

	private void AccessTokenError(int errorCode, string errorMessage)
	{
		_socialProvider = null;
		OnLoginError(Stage.Token, errorCode, errorMessage);
	}

	private void SocialLoginReady(int playerId, string login, string sid)
	{
		_playerId = playerId;
		_sid = sid;
		if (onCredentialsReady != null)
		{
			onCredentialsReady(login, sid);
		}
		// The keep-alive loop reads the _playerId and _sid stored just above.
		_keepAliveCoroutine = StartCoroutine(KeepAlive());
		LoginSuccessFeed loginSuccessFeed = new LoginSuccessFeed(_xmlHost, _gameNumber);
		loginSuccessFeed.RequestAsync(_playerId);
	}

	private void SocialLoginError(int errorCode, string errorMessage)
	{
		if (_socialProvider != null)
		{
			_socialProvider.LogOut();
		}
		_socialProvider = null;
		OnLoginError(Stage.Session, errorCode, errorMessage);
	}

	private void OnLoginError(Stage stage, int errorCode, string errorMessage)
	{
		if (onError != null)
		{
			onError(stage, errorCode, errorMessage);
		}
	}

	private IEnumerator KeepAlive()
	{
		while (true)
		{
			// The first ping goes out 600 seconds after login, then one every 600 seconds until
			// LogOut stops the coroutine.
			yield return new WaitForSeconds(KEEP_ALIVE_INTERVAL);
			KeepAliveSessionFeed keepAliveFeed = new KeepAliveSessionFeed(_xmlHost, _gameNumber);
			keepAliveFeed.RequestAsync(_playerId, _sid);
		}
	}

	private void GuestTransferSuccess(GuestTransferData data)
	{
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLinkSuccessEvent());
		// Guest credentials are wiped and the link state reset, so later launches log in with the
		// new account type.
		Singleton<LocalClientSettingsService>.Instance.LastLoginType = data.LoginType;
		GuestTransferTargetLoginType = LoginType.None;
		_logoutFromGuest = false;
		Singleton<LocalClientSettingsService>.Instance.GuestLogin = string.Empty;
		Singleton<LocalClientSettingsService>.Instance.GuestPass = string.Empty;
		if (data.LoginType == LoginType.GarvoTia)
		{
			Singleton<LocalClientSettingsService>.Instance.GarvotiaLogin = data.Login;
			Singleton<LocalClientSettingsService>.Instance.GarvotiaPass = Crypto.GetMD5String(data.Password);
			// The plain password is passed with passIsHashed false, so LogIn hashes it the same
			// way as the stored copy.
			LogIn(data.Login, data.Password, false);
		}
		else
		{
			// The token used for the transfer is then exchanged for a session, as in a normal
			// social login.
			AccessTokenResult(data.SocialData);
		}
	}

	private void GuestTransferFailed(int errorCode, string errorMessage)
	{
		_socialProvider = null;
		onError(Stage.Transfer, errorCode, errorMessage);
	}
}
