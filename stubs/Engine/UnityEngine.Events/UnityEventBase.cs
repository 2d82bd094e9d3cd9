// Stand-in for Unity's UnityEngine.Events.UnityEventBase: the listener list shared by all UnityEvents.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> _listeners = new List<Delegate>();

		/// <summary>Removes every listener added from code.</summary>
		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		internal void AddDelegate(Delegate listener)
		{
			if (listener != null)
			{
				_listeners.Add(listener);
			}
		}

		internal void RemoveDelegate(Delegate listener)
		{
			// Removes every registration of the same target and method, as Unity does.
			_listeners.RemoveAll(d => d.Equals(listener));
		}

		/// <summary>A copy of the listeners, so listeners may add or remove listeners while the event is invoked.</summary>
		internal Delegate[] Snapshot()
		{
			return _listeners.ToArray();
		}
	}
}
