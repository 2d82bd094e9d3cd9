// Stand-in for Unity's UnityEngine.UI.CanvasScaler: holds the reference resolution the UI was designed for.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		private Vector2 _referenceResolution = new Vector2(800f, 600f);

		public Vector2 referenceResolution
		{
			get { return _referenceResolution; }
			set { _referenceResolution = value; }
		}
	}
}
