// Stand-in for Unity's UnityEngine.UI.HorizontalOrVerticalLayoutGroup: spacing and expand flags of a row or column.
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		private float _spacing;
		private bool _childForceExpandWidth = true;
		private bool _childForceExpandHeight = true;

		public float spacing
		{
			get { return _spacing; }
			set { _spacing = value; }
		}

		public bool childForceExpandWidth
		{
			get { return _childForceExpandWidth; }
			set { _childForceExpandWidth = value; }
		}

		public bool childForceExpandHeight
		{
			get { return _childForceExpandHeight; }
			set { _childForceExpandHeight = value; }
		}
	}
}
