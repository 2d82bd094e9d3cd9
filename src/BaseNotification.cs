/*
 * Base for in-game notification views. A button click is routed to Action, which reports to
 * NotificationsManager. An optional lifetime subscribes UpdateTimer to TimerService, so the
 * notification asks the manager to close it once server time reaches its deadline. OnDestroy
 * undoes both hookups.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseNotification : MonoBehaviour
{
	[HideInInspector]
	public string NotificationName;

	[SerializeField] protected Button _actionButton;

	protected long _lifeTimestamp;

	public void SetParent(Transform parent)
	{
		transform.SetParent(parent, false);
	}

	public virtual void Destroy()
	{
		Destroy(gameObject);
	}

	public virtual void SetLifeTime(uint lifeTime)
	{
		_lifeTimestamp = TimeUtils.GetCurrentServerTime() + lifeTime;
		Singleton<TimerService>.Instance.Subscribe(UpdateTimer, true);
	}

	protected virtual void Awake()
	{
		if (_actionButton != null)
		{
			_actionButton.onClick.AddListener(Action);
		}
	}

	protected virtual void OnDestroy()
	{
		if (_actionButton != null)
		{
			_actionButton.onClick.RemoveAllListeners();
		}

		if (Singleton<TimerService>.Instance != null)
		{
			Singleton<TimerService>.Instance.Unsubscribe(UpdateTimer);
		}
	}
	
	public virtual void CloseNotification()
	{
		Singleton<NotificationsManager>.Instance.CloseNotification(this);
	}

	public virtual void Action()
	{
		Singleton<NotificationsManager>.Instance.NotificationOnAction(this);
	}

	protected virtual void UpdateTimer(long serverTime)
	{
		long secondsLeft = _lifeTimestamp - serverTime;
		// Example: a lifetime of 30 set at server time 1000 gives a deadline of 1030; at 1030 the
		// difference is 0, so the notification closes.
		if (secondsLeft <= 0)
		{
			CloseNotification();
			return;
		}
	}
}
