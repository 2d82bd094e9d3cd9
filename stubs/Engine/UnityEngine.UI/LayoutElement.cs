// Stand-in for Unity's UnityEngine.UI.LayoutElement: size hints for a layout group (-1 means not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		private float _minWidth = -1f;
		private float _preferredHeight = -1f;

		public virtual float minWidth
		{
			get { return _minWidth; }
			set { _minWidth = value; }
		}

		public virtual float preferredHeight
		{
			get { return _preferredHeight; }
			set { _preferredHeight = value; }
		}
	}
}
