using System;
using System.Collections.Generic;

/// <summary>
//	Класс для работы с уведомлениями.
/// </summary>
public class NotificationsManager : Singleton<NotificationsManager>
{
	public Action OnNotificationListChanged;	   /// <summary>
												   /// Делегат, вызываемый при изменении списка уведомлений.
												   /// </summary>

	const float ANTISPAM_TIME_SECONDS = 5f;		   /// <summary>
                                                   /// Время, в течение которого повторяющиеся уведомления
												   /// не будут добавлены.
                                                   /// </summary>
	List<NotificationData> _notifications = new List<NotificationData>();

	/// <summary>
	/// Создает и добавляет в список новое уведомление.
	/// </summary>
	/// <param name="notification">Инстанциированный префаб уведомления.</param>
	public void AddNotification(BaseNotification notification)
	{
		// The record is built before the spam check because MarkedAsSpam compares its AddTime with
		// the last entry of the same name.
		NotificationData data = new NotificationData();
		data.Notification = notification;
		data.AddTime = UnityEngine.Time.time;

		//Если уведомление повтоярется слишком быстро
		if (MarkedAsSpam(data))
		{
			// A rejected notification is destroyed here and never enters the list, so the caller
			// must not go on using it after this call.
			notification.Destroy();
			return;
		}

		// The raw list keeps duplicates in order of arrival; they are folded only when read
		// through GetAllNotificationsData.
		_notifications.Add(data);

		//Если открыто окно уведомлений - обновляем его
		if (OnNotificationListChanged != null)		   
			OnNotificationListChanged();

		//Добавляем уведомление в аналитику
		SendAnalytics(notification, "show");
	}

	/// <summary>
	/// Возвращает список уведомлений без дубликатов.
	/// </summary>
	/// <returns>Список уведомлений без дубликатов.</returns>
	public List<BaseNotification> GetAllNotifications(bool removeNewNotifications)
	{
		// The removeNewNotifications flag is not read here; the result depends only on the
		// deduplicated data.
		List<BaseNotification> notifications = new List<BaseNotification>();

		foreach (NotificationData notificationData in GetAllNotificationsData())
		{
			notifications.Add(notificationData.Notification);
        }

		return notifications;
	}


	/// <summary>
	/// Listeners are told only when something was actually removed; passing a record that is not in
	/// the list does nothing.
	/// </summary>
	public void RemoveNotification(NotificationData notificationData)
	{
        if (_notifications.Contains(notificationData))
        {
			_notifications.Remove(notificationData);
			if (OnNotificationListChanged != null)
				OnNotificationListChanged();
		}
	}

	/// <summary>
	/// Функция, вызываемая при использовании игроком одного из уведомлений.
	/// </summary>
	/// <param name="notification">Используемое игроком уведомление.</param>
	public void NotificationOnAction(BaseNotification notification)
	{
		SendAnalytics(notification, "use");
	}

	/// <summary>
	/// Закрывает указанное уведомление и отсылает аналитику.
	/// </summary>
	/// <param name="notification">Уведомление, закрытое пользователем.</param>
	public void CloseNotification(BaseNotification notification)
	{
		// Matching is by reference to the notification object, not by name, so it closes only this
		// exact instance.
		NotificationData data = _notifications.Find(x => x.Notification == notification);
		if (data != null)
		{
			RemoveNotification(data);
			// Analytics is sent after removal and still uses data.Notification, which the removed
			// record keeps pointing to.
			SendAnalytics(data.Notification, "close");
		}
	}

	/// <summary>
	/// Создает список уведомлений, без дубликатов
	/// </summary>
	List<NotificationData> GetAllNotificationsData()
	{
		List<NotificationData> notifications = new List<NotificationData>();

		//Необходимо читать список уведомлений через запись с конца, чтобы старые одинаковые уведомления
		//удалялись автоматически.
		for (int i = _notifications.Count - 1; i >= 0; i--)
		{
			NotificationData notificationData = _notifications[i];
			// Going from the end, the newest entry of each NotificationName is kept and older ones
			// are skipped. For example, A1, B, A2 gives A2, B, and the reverse below turns that
			// into B, A2.
			if (notifications.FindIndex(x => x.Notification.NotificationName == notificationData.Notification.NotificationName) == -1)
				notifications.Add(notificationData);
		}
		// This restores oldest-first order among the entries that were kept.
		notifications.Reverse();

		return notifications;
	}

	/// <summary>
	/// Делает проверку входящего нового уведомления - является ли оно спамом (повторением уже действующего уведомления,
	/// которое появилось не более 5 сек. назад) или нет.
	/// </summary>
	/// <param name="notificationData">Новое уведомление.</param>
	/// <returns>true - уведомление спам, false - нет.</returns>
	bool MarkedAsSpam(NotificationData notificationData)
	{
		// Only the newest entry with the same name counts, so for each name only the latest
		// accepted notification decides the 5-second window.
		NotificationData lastDuplicate = _notifications.FindLast(x => x.Notification.NotificationName == notificationData.Notification.NotificationName);

		if (lastDuplicate != null)
		{
			// The bound is inclusive: a repeat exactly 5 seconds later is still treated as spam.
			// Only accepted notifications move the window, so a steady stream of repeats lets one
			// through roughly every 5 seconds.
			return notificationData.AddTime - lastDuplicate.AddTime <= ANTISPAM_TIME_SECONDS;
		}
		else
			return false;
	}	

	/// <summary>
	/// Функция, отосылающая аналитику по работе с уведомлениями.
	/// </summary>
	/// <param name="notification">Уведомление, для которого отсылается аналитика.</param>
	/// <param name="action">Действие с уведомлением (например, "show", "close" или "use").</param>
	void SendAnalytics(BaseNotification notification, string action)
	{
		// Any context other than the dashboard is reported as "table".
		string context = Singleton<WindowsManager>.Instance.GetCurrentContextID() == "CONTEXT_DASHBOARD" ? "dashboard" : "table";

		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFView>.Instance.CreateNotificationEvent(notification.NotificationName, action, context));
	}
}
