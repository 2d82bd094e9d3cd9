// Stand-in for Unity's UnityEngine.UI.ColorBlock: the tint colours of a selectable in each state.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }

		public Color highlightedColor { get; set; }

		public Color pressedColor { get; set; }

		public Color disabledColor { get; set; }

		/// <summary>Unity's default tints: white, light grey, darker grey, half-transparent grey.</summary>
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
					pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
					disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f)
				};
			}
		}
	}
}
