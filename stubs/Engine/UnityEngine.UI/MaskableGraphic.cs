// Stand-in for Unity's UnityEngine.UI.MaskableGraphic: a graphic that a mask could clip (no masking here).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
