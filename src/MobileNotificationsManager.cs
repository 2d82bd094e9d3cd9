using UnityEngine;
using System.Collections.Generic;

public class MobileNotificationsManager : Singleton<MobileNotificationsManager> 
{
	public const long MISSION_REWARD_REMINDER_1H = 3600;
	public const long FREE_ARENA_REMINDER_8H = 8 * 60 * 60;
	public const long FREE_ARENA_REMINDER_16H = 16 * 60 * 60;
	public const long DAILY_BONUS_REMINDER_24H = 24 * 60 * 60;
	public const long DAILY_BONUS_REMINDER_72H = 72 * 60 * 60;
	public const long DAILY_BONUS_REMINDER_168H = 7 * 24 * 60 * 60;

	public class LocalNotification
	{
		public string Message;
		public long Timestamp;
		public LocalNotificationType Type;
	}

	private Dictionary<string, LocalNotification> _notificationsToSchedule = new Dictionary<string, LocalNotification>();
	private Dictionary<LocalNotificationType, bool> _settings = new Dictionary<LocalNotificationType, bool>();

	public void ScheduleLocalNotification(string id, string text, long timestamp, LocalNotificationType type)
	{
		if (!_notificationsToSchedule.ContainsKey(id))
		{
			_notificationsToSchedule.Add(id, new LocalNotification());
		}

		LocalNotification notification = _notificationsToSchedule[id];
		notification.Message = text;
		notification.Timestamp = timestamp;
		notification.Type = type;
	}

	public void RemoveLocalNotification(string id)
	{
		_notificationsToSchedule.Remove(id);
	}

	public LocalNotification GetLocalNotification(string id)
	{
		if (_notificationsToSchedule.ContainsKey(id))
		{
			return _notificationsToSchedule[id];
		}

		return null;
	}

	public long? GetLocalNotificationTimestamp(string id)
	{
		if (_notificationsToSchedule.ContainsKey(id))
		{
			return _notificationsToSchedule[id].Timestamp;
		}

		return null;
	}

	public void ClearLocalNotifications()
	{
		Pushwoosh.Instance.ClearNotificationCenter();
		Pushwoosh.Instance.ClearLocalNotifications();
	}

	public void ScheduleLocalNotifications()
	{
		long currentTimestamp = TimeUtils.GetTimestampNow();

		foreach (var local in _notificationsToSchedule)
		{
			if (!IsNotificationTurnedOn(local.Value.Type))
				continue;
			long secondToNotify = local.Value.Timestamp - currentTimestamp;
			if (secondToNotify > 0 && Pushwoosh.Instance != null)
			{
				Pushwoosh.Instance.ScheduleLocalNotification(local.Value.Message, (int)secondToNotify);
			}
		}
	}

	private void Start()
	{
		Singleton<ClientSettingsService>.Instance.LocalNotificationBonus.AddListener(OnLocalNotificationBonusChanged, true);
		Singleton<ClientSettingsService>.Instance.LocalNotificationJackpotArena.AddListener(OnLocalNotificationJackpotArenaChanged, true);
		Singleton<ClientSettingsService>.Instance.LocalNotificationMission.AddListener(OnLocalNotificationMissionChanged, true);
		Singleton<ClientSettingsService>.Instance.LocalNotificationTournament.AddListener(OnLocalNotificationTournamentChanged, true);

		if (Singleton<MobileAppParams>.Instance.IsTexas)
		{
#if UNITY_STANDALONE

#elif UNITY_IOS
			Pushwoosh.ApplicationCode = "PUSHWOOSH_APP_CODE_TEXAS";
			Pushwoosh.AppleAppID = "APPLE_APP_ID_TEXAS";
#else
			Pushwoosh.ApplicationCode = "PUSHWOOSH_APP_CODE_TEXAS";
			Pushwoosh.GcmProjectNumber = "GCM_PROJECT_NUMBER_TEXAS";
#endif

		}
		else
		{
#if UNITY_STANDALONE

#elif UNITY_IOS
			Pushwoosh.ApplicationCode = "PUSHWOOSH_APP_CODE_DEFAULT";
			Pushwoosh.AppleAppID = "APPLE_APP_ID_DEFAULT";
#else
			Pushwoosh.ApplicationCode = "PUSHWOOSH_APP_CODE_DEFAULT";
			Pushwoosh.GcmProjectNumber = "GCM_PROJECT_NUMBER_DEFAULT";
#endif
		}

		Pushwoosh.Instance.OnRegisteredForPushNotifications += OnRegisteredForPushNotifications;
		Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += OnFailedToRegisteredForPushNotifications;
		Pushwoosh.Instance.OnPushNotificationsReceived += OnPushNotificationsReceived;
		Pushwoosh.Instance.OnPushNotificationsOpened += OnPushNotificationsOpened;

		Pushwoosh.Instance.RegisterForPushNotifications();
		ClearLocalNotifications();
	}

	public void OnApplicationQuit()
	{
		if (Singleton<ClientSettingsService>.Instance != null)
		{
			Singleton<ClientSettingsService>.Instance.LocalNotificationBonus.RemoveListener(OnLocalNotificationBonusChanged);
			Singleton<ClientSettingsService>.Instance.LocalNotificationJackpotArena.RemoveListener(OnLocalNotificationJackpotArenaChanged);
			Singleton<ClientSettingsService>.Instance.LocalNotificationMission.RemoveListener(OnLocalNotificationMissionChanged);
			Singleton<ClientSettingsService>.Instance.LocalNotificationTournament.RemoveListener(OnLocalNotificationTournamentChanged);
		}

		ScheduleLocalNotifications();

		if (Pushwoosh.Instance != null)
		{
			Pushwoosh.Instance.OnRegisteredForPushNotifications -= OnRegisteredForPushNotifications;
			Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications -= OnFailedToRegisteredForPushNotifications;
			Pushwoosh.Instance.OnPushNotificationsReceived -= OnPushNotificationsReceived;
			Pushwoosh.Instance.OnPushNotificationsOpened -= OnPushNotificationsOpened;
		}
	}

	private void OnLocalNotificationBonusChanged(bool value)
	{
		SetSetting(LocalNotificationType.BONUS, value);
	}

	private void OnLocalNotificationJackpotArenaChanged(bool value)
	{
		SetSetting(LocalNotificationType.JACKPOT_ARENA, value);
	}

	private void OnLocalNotificationMissionChanged(bool value)
	{
		SetSetting(LocalNotificationType.MISSION, value);
	}

	private void OnLocalNotificationTournamentChanged(bool value)
	{
		SetSetting(LocalNotificationType.TOURNAMENT, value);
	}

	private void SetSetting(LocalNotificationType type, bool value)
	{
		if (_settings.ContainsKey(type))
		{
			_settings[type] = value;
		}
		else
		{
			_settings.Add(type, value);
		}
	}

	private void OnRegisteredForPushNotifications(string token)
	{
		Debug.Log("OnRegisteredForPushNotifications " + token);
	}

	private void OnFailedToRegisteredForPushNotifications(string error)
	{
		Singleton<WindowsManager>.Instance.ShowWindow(Singleton<WindowViewFactory>.Instance.CreateMessageDialogWindow("OnFailedToRegisteredForPushNotifications", DialogType.DLG_INFO, false, "CONTEXT_DASHBOARD"));
	}

	private void OnPushNotificationsReceived(string payload)
	{
		Debug.Log("OnPushNotificationsReceived " + payload);
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLocalNotificationEnterEvent(payload, "Received"));
		Singleton<AppsFlyerManager>.Instance.TrackPushNotification();
	}

	private void OnPushNotificationsOpened(string payload)
	{
		Debug.Log("OnPushNotificationsOpened " + payload);
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance.CreateLocalNotificationEnterEvent(payload, "Opened"));
		Singleton<AppsFlyerManager>.Instance.TrackPushNotification();
	}

	void OnApplicationPause(bool pauseStatus) 
	{
		if (pauseStatus)
		{
			ScheduleLocalNotifications();
		}
		else
		{
			ClearLocalNotifications();
		}
	}
	
	private bool IsNotificationTurnedOn(LocalNotificationType type)
	{
		return _settings.ContainsKey(type) ? _settings[type] : true;
	}
}
