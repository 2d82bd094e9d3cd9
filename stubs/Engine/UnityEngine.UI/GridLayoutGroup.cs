// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup: lays its children out in cells of cellSize (value held only).
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		private Vector2 _cellSize = new Vector2(100f, 100f);

		public Vector2 cellSize
		{
			get { return _cellSize; }
			set { _cellSize = value; }
		}
	}
}
