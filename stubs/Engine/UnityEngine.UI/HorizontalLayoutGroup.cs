// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: lays its children out in a row (values held only).
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
