// Stand-in for Unity's UnityEngine.UI.SpriteState: the sprites a selectable swaps to in each state, which src only
// copies whole (none of them is read or set).
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
	}
}
