// Stand-in for Unity's UnityEngine.UI.Selectable: base of the interactive controls (interactable flag,
// tint colours, target image, navigation, state sprites).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		private bool _interactable = true;
		private ColorBlock _colors = ColorBlock.defaultColorBlock;
		private Navigation _navigation = new Navigation { mode = Navigation.Mode.Automatic };
		private SpriteState _spriteState;
		private Image _image;

		public bool interactable
		{
			get { return _interactable; }
			set { _interactable = value; }
		}

		public ColorBlock colors
		{
			get { return _colors; }
			set { _colors = value; }
		}

		public Navigation navigation
		{
			get { return _navigation; }
			set { _navigation = value; }
		}

		public SpriteState spriteState
		{
			get { return _spriteState; }
			set { _spriteState = value; }
		}

		/// <summary>The image the control tints; as on a prefab, the Image on the control's own object.</summary>
		public Image image
		{
			get
			{
				if (_image == null)
				{
					_image = GetComponent<Image>();
					if (_image == null)
					{
						_image = gameObject.AddComponent<Image>();
					}
				}
				return _image;
			}
			set { _image = value; }
		}

		/// <summary>True when the control is enabled, active and interactable.</summary>
		internal bool IsInteractableNow()
		{
			return _interactable && enabled && gameObject.activeInHierarchy;
		}
	}
}
