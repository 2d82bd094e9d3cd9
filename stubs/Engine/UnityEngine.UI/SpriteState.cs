// Stand-in for Unity's UnityEngine.UI.SpriteState: the sprites a selectable swaps to in each state.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }

		public Sprite pressedSprite { get; set; }

		public Sprite disabledSprite { get; set; }
	}
}
