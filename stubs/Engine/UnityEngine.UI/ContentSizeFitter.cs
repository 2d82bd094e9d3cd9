// Stand-in for Unity's UnityEngine.UI.ContentSizeFitter: holds how its rect follows the content size (no layout is run).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		private FitMode _horizontalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return _horizontalFit; }
			set { _horizontalFit = value; }
		}
	}
}
