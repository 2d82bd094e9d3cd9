// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: the data of an event sent by an event system.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem _eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			_eventSystem = eventSystem;
		}
	}
}
