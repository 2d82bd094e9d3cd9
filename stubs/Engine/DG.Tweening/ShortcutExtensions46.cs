// Stand-in for DOTween's DG.Tweening.ShortcutExtensions46: tweens of UI values (anchored position, alpha of
// a CanvasGroup or Graphic, image fill, image colour along a gradient, scroll position).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions46
	{
		/// <summary>Moves only the anchored x; y keeps its current value.</summary>
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<Vector2, Vector2, VectorOptions>(target,
				() => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(endValue, 0f), duration,
				v => v, null,
				(s, e, f) => new Vector2(ShortcutExtensions.Snap(s.x + (e.x - s.x) * f, snapping), target.anchoredPosition.y),
				(s, e) => System.Math.Abs(e.x - s.x));
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new TweenerCore<float, float, FloatOptions>(target,
				() => target.alpha, a => target.alpha = a, endValue, duration,
				v => v, null, (s, e, f) => s + (e - s) * f, (s, e) => System.Math.Abs(e - s));
		}

		/// <summary>Fades the image's alpha; its RGB keep their current values.</summary>
		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
		{
			return FadeGraphic(target, endValue, duration);
		}

		/// <summary>Fades the text's alpha; its RGB keep their current values.</summary>
		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
		{
			return FadeGraphic(target, endValue, duration);
		}

		/// <summary>Tweens the fill amount to endValue (kept within 0..1).</summary>
		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
		{
			float end = Mathf.Clamp01(endValue);
			return new TweenerCore<float, float, FloatOptions>(target,
				() => target.fillAmount, v => target.fillAmount = v, end, duration,
				v => v, null, (s, e, f) => s + (e - s) * f, (s, e) => System.Math.Abs(e - s));
		}

		/// <summary>Colours the image along the gradient over the duration; the sequence targets the image.</summary>
		public static Sequence DOGradientColor(this Image target, Gradient gradient, float duration)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.target = target;
			TweenerCore<Color, Color, ColorOptions> colorTween = new TweenerCore<Color, Color, ColorOptions>(target,
				() => target.color, c => target.color = c, default(Color), duration,
				c => c, null, (s, e, f) => gradient.Evaluate(f), null);
			sequence.Append(colorTween);
			return sequence;
		}

		/// <summary>Scrolls the ScrollRect to the normalized position.</summary>
		public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<Vector2, Vector2, VectorOptions>(target,
				() => target.normalizedPosition, v => target.normalizedPosition = v, endValue, duration,
				v => v, null,
				(s, e, f) => new Vector2(ShortcutExtensions.Snap(s.x + (e.x - s.x) * f, snapping), ShortcutExtensions.Snap(s.y + (e.y - s.y) * f, snapping)),
				(s, e) => (e - s).magnitude);
		}

		private static TweenerCore<Color, Color, ColorOptions> FadeGraphic(Graphic target, float endValue, float duration)
		{
			return new TweenerCore<Color, Color, ColorOptions>(target,
				() => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), duration,
				c => c, null,
				(s, e, f) =>
				{
					Color current = target.color;
					current.a = s.a + (e.a - s.a) * f;
					return current;
				},
				(s, e) => System.Math.Abs(e.a - s.a));
		}
	}
}
