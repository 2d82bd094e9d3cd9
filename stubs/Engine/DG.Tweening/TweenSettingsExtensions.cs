// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: the chained settings of a tween (delay, target, loops,
// ease, speed-based, callbacks) and the building of sequences (Append, Join, AppendInterval, AppendCallback).
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.active)
			{
				t.delay = delay < 0f ? 0f : delay;
			}
			return t;
		}

		/// <summary>Sets the target that DOKill and DOTween.Kill find the tween by.</summary>
		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null && t.active)
			{
				t.target = target;
			}
			return t;
		}

		/// <summary>Sets the number of loops (-1 for endless) with Restart loops.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			return SetLoops(t, loops, LoopType.Restart);
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && t.active && !t.startupDone)
			{
				t.loops = loops < -1 ? -1 : loops;
				t.loopType = loopType;
			}
			return t;
		}

		/// <summary>Accepted and kept; tweens here always run linearly.</summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active)
			{
				t.easeType = ease;
			}
			return t;
		}

		/// <summary>Accepted and kept; the overshoot is ignored as the ease is.</summary>
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			return SetEase(t, ease);
		}

		/// <summary>The duration given to the tween becomes a speed (units per second).</summary>
		public static T SetSpeedBased<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.startupDone)
			{
				t.isSpeedBased = true;
			}
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onStart = action;
			}
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onUpdate = action;
			}
			return t;
		}

		/// <summary>Called at the end of each loop.</summary>
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onStepComplete = action;
			}
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onComplete = action;
			}
			return t;
		}

		/// <summary>Adds the tween at the end of the sequence.</summary>
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.Append(t);
			}
			return s;
		}

		/// <summary>Adds the tween to run alongside the last tween added.</summary>
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.Join(t);
			}
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null && s.active)
			{
				s.AppendInterval(interval);
			}
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.active && callback != null)
			{
				s.AppendCallback(callback);
			}
			return s;
		}
	}
}
