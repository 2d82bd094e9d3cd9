// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (one-argument event with code-added listeners).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		/// <summary>
		/// Only listeners added in code are called. Unity also calls the persistent listeners set
		/// in the Inspector.
		/// </summary>
		public void Invoke(T0 arg0)
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction<T0>)listener)(arg0);
			}
		}
	}
}
