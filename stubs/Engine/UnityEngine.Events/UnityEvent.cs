// Stand-in for Unity's UnityEngine.Events.UnityEvent (no-argument event with code-added listeners).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction)listener)();
			}
		}
	}
}
