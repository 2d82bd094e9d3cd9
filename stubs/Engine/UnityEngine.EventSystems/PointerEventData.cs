// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: where a pointer is, how it moved and which button.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 scrollDelta { get; set; }

		public InputButton button { get; set; }
	}
}
