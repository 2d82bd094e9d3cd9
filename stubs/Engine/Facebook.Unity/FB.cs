// Stand-in for the Facebook SDK's Facebook.Unity.FB: a sign-in stand-in without network. Init calls back at
// once; a login always succeeds with the token of the device's Facebook user (made at the first login and kept
// in the device's data folder, so the same user logs in again after a log-out or a restart; the game server
// stand-in accepts any token and maps it to a player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		static FB()
		{
			EngineLoop.Resetting += () =>
			{
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
			};
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			if (!IsInitialized)
			{
				Debug.LogError("FB.ActivateApp called before FB.Init");
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LoginResult result;
			if (!IsInitialized)
			{
				result = new LoginResult(null, "FB.Init has not been called");
			}
			else
			{
				string file = Path.Combine(Application.persistentDataPath, "facebook_user_token");
				if (!File.Exists(file))
				{
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(file, Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant());
				}
				AccessToken token = new AccessToken(File.ReadAllText(file));
				AccessToken.CurrentAccessToken = token;
				result = new LoginResult(token, null);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		private sealed class LoginResult : ILoginResult
		{
			public LoginResult(AccessToken token, string error)
			{
				AccessToken = token;
				Error = error;
			}

			public AccessToken AccessToken { get; private set; }

			public bool Cancelled
			{
				get { return false; }
			}

			public string Error { get; private set; }
		}
	}
}
