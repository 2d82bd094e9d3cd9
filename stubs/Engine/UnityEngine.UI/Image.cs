// Stand-in for Unity's UnityEngine.UI.Image: shows a sprite, with a fill amount and a hit-test threshold.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private Sprite _sprite;
		private float _fillAmount = 1f;
		private float _alphaHitTestMinimumThreshold;

		public Sprite sprite
		{
			get { return _sprite; }
			set
			{
				if (ReferenceEquals(_sprite, value))
				{
					return;
				}
				_sprite = value;
				SetVerticesDirty();
			}
		}

		/// <summary>How much of the image is shown, clamped to 0..1.</summary>
		public float fillAmount
		{
			get { return _fillAmount; }
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (_fillAmount == clamped)
				{
					return;
				}
				_fillAmount = clamped;
				SetVerticesDirty();
			}
		}

		public float alphaHitTestMinimumThreshold
		{
			get { return _alphaHitTestMinimumThreshold; }
			set { _alphaHitTestMinimumThreshold = value; }
		}

		/// <summary>The sprite's height in pixels, or 0 without a sprite.</summary>
		public virtual float preferredHeight
		{
			get { return _sprite != null ? _sprite.rect.height : 0f; }
		}

		/// <summary>Sizes the rect to the sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (_sprite == null || rt == null)
			{
				return;
			}
			Rect spriteRect = _sprite.rect;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(spriteRect.width, spriteRect.height);
			SetVerticesDirty();
		}
	}
}
