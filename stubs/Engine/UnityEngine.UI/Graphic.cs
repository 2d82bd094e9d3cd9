// Stand-in for Unity's UnityEngine.UI.Graphic: base of the drawable UI components (colour, raycast flag).
// Nothing is drawn; the values are kept for the code that reads them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color _color = Color.white;
		private bool _raycastTarget = true;

		public virtual Color color
		{
			get { return _color; }
			set
			{
				if (_color.Equals(value))
				{
					return;
				}
				_color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return _raycastTarget; }
			set { _raycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>Sizes the rect to the graphic's own content; a plain graphic has none.</summary>
		public virtual void SetNativeSize()
		{
		}

		/// <summary>Marks the mesh for a rebuild; nothing is drawn here, so there is no mesh to rebuild.</summary>
		public virtual void SetVerticesDirty()
		{
		}
	}
}
