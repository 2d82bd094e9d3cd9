// Stand-in for Unity's UnityEngine.UI.LayoutGroup: base of the layout groups, holding alignment and padding
// (no layout is run).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		private RectOffset _padding = new RectOffset();
		private TextAnchor _childAlignment;

		public RectOffset padding
		{
			get { return _padding; }
			set { _padding = value; }
		}

		public TextAnchor childAlignment
		{
			get { return _childAlignment; }
			set { _childAlignment = value; }
		}
	}
}
