// Stand-in for the Pushwoosh SDK's global class Pushwoosh: push registration and local notifications
// without a device. Registering hands back a stand-in token; scheduled local notifications are kept and
// logged, never shown; the device's user can open one that has fallen due on the engine's clock (OpenDueNotification).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class Pushwoosh
{
	public delegate void NotificationHandler(string payload);

	public delegate void RegistrationSuccessHandler(string token);

	public delegate void RegistrationErrorHandler(string error);

	private static Pushwoosh _instance;

	private readonly SortedDictionary<int, KeyValuePair<string, float>> _localNotifications = new SortedDictionary<int, KeyValuePair<string, float>>();
	private int _lastNotificationId;
	private string _token;

	static Pushwoosh()
	{
		EngineLoop.Resetting += () => _instance = null;
	}

	protected Pushwoosh()
	{
	}

	public static string ApplicationCode { get; set; }

	public static string GcmProjectNumber { get; set; }

	public static Pushwoosh Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Pushwoosh();
			}
			return _instance;
		}
	}

	public event RegistrationSuccessHandler OnRegisteredForPushNotifications;

	public event RegistrationErrorHandler OnFailedToRegisteredForPushNotifications;

	public event NotificationHandler OnPushNotificationsReceived;

	public event NotificationHandler OnPushNotificationsOpened;

	/// <summary>Raises OnRegisteredForPushNotifications with this install's stand-in token, or the failure
	/// event when no ApplicationCode was set.</summary>
	public virtual void RegisterForPushNotifications()
	{
		if (string.IsNullOrEmpty(ApplicationCode))
		{
			if (OnFailedToRegisteredForPushNotifications != null)
			{
				OnFailedToRegisteredForPushNotifications("Pushwoosh.ApplicationCode is not set");
			}
			return;
		}
		if (_token == null)
		{
			_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
		}
		Debug.Log("Pushwoosh stand-in: registered " + ApplicationCode + " with token " + _token);
		if (OnRegisteredForPushNotifications != null)
		{
			OnRegisteredForPushNotifications(_token);
		}
	}

	/// <summary>Keeps the notification and returns its id.</summary>
	public virtual int ScheduleLocalNotification(string text, int seconds)
	{
		int id = ++_lastNotificationId;
		_localNotifications[id] = new KeyValuePair<string, float>(text, Time.realtimeSinceStartup + seconds);
		Debug.Log("Pushwoosh stand-in: local notification " + id + " in " + seconds + " s: " + text);
		return id;
	}

	/// <summary>The device's user opens the first scheduled notification that has fallen due: it is removed and
	/// OnPushNotificationsOpened is raised with its text. False when none is due.</summary>
	public bool OpenDueNotification()
	{
		foreach (KeyValuePair<int, KeyValuePair<string, float>> entry in _localNotifications)
		{
			if (entry.Value.Value <= Time.realtimeSinceStartup)
			{
				_localNotifications.Remove(entry.Key);
				if (OnPushNotificationsOpened != null)
				{
					OnPushNotificationsOpened(entry.Value.Key);
				}
				return true;
			}
		}
		return false;
	}

	public virtual void ClearLocalNotifications()
	{
		_localNotifications.Clear();
	}

	/// <summary>No notification is ever shown, so the notification center is already empty.</summary>
	public virtual void ClearNotificationCenter()
	{
	}
}
