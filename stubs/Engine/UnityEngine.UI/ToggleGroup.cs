// Stand-in for Unity's UnityEngine.UI.ToggleGroup: keeps at most one of its toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		// The toggles register themselves when enabled (a copy of the group starts with none).
		private readonly HashSet<Toggle> _toggles = new HashSet<Toggle>();

		internal void RegisterToggle(Toggle toggle)
		{
			_toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		/// <summary>Turns every other toggle of the group off (each invokes its onValueChanged).</summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in new List<Toggle>(_toggles))
			{
				if (other != toggle)
				{
					other.isOn = false;
				}
			}
		}

		public void SetAllTogglesOff()
		{
			foreach (Toggle toggle in new List<Toggle>(_toggles))
			{
				toggle.isOn = false;
			}
		}
	}
}
