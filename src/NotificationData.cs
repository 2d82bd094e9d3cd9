/// <summary>
//	Вспомогательный класс для хранения информации об уведомлениях.
/// </summary>
public class NotificationData
{
	/// <summary>
	/// Either field may be read only after AddNotification has set both; AddTime comes from Unity's
	/// Time.time, so it counts seconds since startup, not wall-clock time.
	/// </summary>
	public BaseNotification Notification;	/// <summary>
											/// Ссылка на уведомление.
											/// </summary>
	public float AddTime;					/// <summary>
											/// Время, когда уведомление было добавлено.
											/// </summary>
}
