// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current event system, the drag
// threshold and a raycast that finds nothing (nothing is rendered, so no graphic can be hit).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _systems = new List<EventSystem>();

		/// <summary>The last enabled event system, or null when none is enabled.</summary>
		public static EventSystem current
		{
			get
			{
				_systems.RemoveAll(s => s == null);
				return _systems.Count > 0 ? _systems[_systems.Count - 1] : null;
			}
		}

		private int _pixelDragThreshold = 10;

		/// <summary>Pixels a pointer must move before a drag starts.</summary>
		public int pixelDragThreshold
		{
			get { return _pixelDragThreshold; }
			set { _pixelDragThreshold = value; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_systems.Remove(this);
			_systems.Add(this);
		}

		protected override void OnDisable()
		{
			_systems.Remove(this);
			base.OnDisable();
		}

		/// <summary>Clears the list: the stand-in renders nothing, so a pointer hits no graphic.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}
}
