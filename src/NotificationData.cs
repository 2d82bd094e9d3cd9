/// <summary>
/// Pairs a notification with the time it was added.
/// </summary>
public class NotificationData
{
	public BaseNotification Notification;
	public float AddTime;
}
