// Stand-in for DOTween's DG.Tweening.DOVirtual: tweens that animate no object (a delayed call, a float value
// handed to a callback).
namespace DG.Tweening
{
	public static class DOVirtual
	{
		/// <summary>Calls the callback once, after the delay (a sequence holding just an interval).</summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.AppendInterval(delay);
			sequence.onStepComplete = callback;
			return sequence;
		}

		/// <summary>Tweens a float from one value to another, calling onVirtualUpdate with each new value.</summary>
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			float value = from;
			Tweener tweener = DOTween.To(() => value, x => value = x, to, duration);
			tweener.onUpdate = () => onVirtualUpdate(value);
			return tweener;
		}
	}
}
