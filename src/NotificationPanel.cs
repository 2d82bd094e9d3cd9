/*
 * Mirrors NotificationsManager's list as swipeable slots. On start and on every list change it
 * destroys slots whose notification is gone and creates a slot for each new one. A
 * notification-to-slot map lets existing slots stay in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationPanel : MonoBehaviour 
{
	[SerializeField] private RectTransform _notifications;
	[SerializeField] private SwipeDecisionSlot _slotPrefab;

	private Dictionary<BaseNotification, SwipeDecisionSlot> _notificationsSlots = new Dictionary<BaseNotification, SwipeDecisionSlot>();

	private void Start()
	{
		Singleton<NotificationsManager>.Instance.OnNotificationListChanged += UpdateNotificationsList;
		UpdateNotificationsList();
    }

	private void OnDestroy()
	{
		// Unity's object null check applies here: during teardown the manager may already be
		// destroyed.
		if (Singleton<NotificationsManager>.Instance)
		{
			Singleton<NotificationsManager>.Instance.OnNotificationListChanged -= UpdateNotificationsList;
		}
	}

	private void UpdateNotificationsList()
	{
		List<BaseNotification> allNotifications = Singleton<NotificationsManager>.Instance.GetAllNotifications(true);
		// Stale slots go first, so the map holds only live notifications before missing ones are
		// added.
		RemoveNotifications(allNotifications);
        AddNotificationsView(allNotifications);
    }

    private void AddNotificationsView(List<BaseNotification> notifications)
    {
		foreach (BaseNotification notification in notifications)
		{
			if(_notificationsSlots.ContainsKey(notification))
			{
				continue;
			}

	        CreateNotificationSlot(notification);
		}    	
  	}

	private void CreateNotificationSlot(BaseNotification notification)
	{
		SwipeDecisionSlot slot = Instantiate(_slotPrefab);
        slot.AddContent(notification.transform);
        // Swiping in either direction has the same effect, which is closing the notification.
        slot.SnapRightAction = () => { notification.CloseNotification(); };
        slot.SnapLeftAction = () => { notification.CloseNotification(); };
		slot.transform.SetParent(_notifications);
		// SetParent keeps world placement by default, so the scale is reset to match the
		// container.
		slot.transform.localScale = Vector3.one;
		slot.Show(() =>{});

		_notificationsSlots.Add(notification, slot);
  	}

	private void RemoveNotifications(List<BaseNotification> notifications)
	{
		// Keys are collected first because the dictionary cannot be changed while its keys are
		// being enumerated.
		List<BaseNotification> toRemove = new List<BaseNotification>();
		foreach (BaseNotification slotNotification in _notificationsSlots.Keys)
		{
			if (!notifications.Contains(slotNotification))
			{
				toRemove.Add(slotNotification);
			}
		}

		foreach (BaseNotification notification in toRemove)
		{
			_notificationsSlots[notification].Destroy();
			_notificationsSlots.Remove(notification);
		}
	}
}
