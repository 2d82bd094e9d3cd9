// Stand-in for DOTween's static DG.Tweening.DOTween: kill by target, make a sequence, tween any int value.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public static class DOTween
	{
		/// <summary>Kills the tweens whose target is the given object; with complete they first jump to their end.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			return TweenManager.KillByTarget(targetOrId, complete);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>Tweens an int value read by getter and written by setter (rounded to whole numbers).</summary>
		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new TweenerCore<int, int, NoOptions>(null, getter, setter, endValue, duration,
				v => v, null, (s, e, f) => (int)System.Math.Round(s + (e - s) * (double)f),
				(s, e) => System.Math.Abs(e - s));
		}

		/// <summary>Tweens a float value read by getter and written by setter.</summary>
		internal static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration,
				v => v, null, (s, e, f) => s + (e - s) * f, (s, e) => System.Math.Abs(e - s));
		}
	}
}
