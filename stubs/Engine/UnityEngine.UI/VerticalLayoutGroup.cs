// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup: lays its children out in a column (values held only).
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
