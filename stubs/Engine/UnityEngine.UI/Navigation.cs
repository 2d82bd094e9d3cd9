// Stand-in for Unity's UnityEngine.UI.Navigation: how keyboard/gamepad navigation leaves a selectable.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode { get; set; }
	}
}
