// Stand-in for DOTween's DG.Tweening.TweenExtensions: control of a created tween (Kill, Pause, Play,
// Restart, Rewind).
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>Kills the tween; with complete it first jumps to its end and calls OnComplete.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.sequenceParent != null)
			{
				return;
			}
			t.Kill(complete);
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active)
			{
				t.isPlaying = false;
			}
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isComplete)
			{
				t.isPlaying = true;
			}
			return t;
		}

		/// <summary>Goes back to the start and plays again; changeDelayTo >= 0 sets a new delay.</summary>
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (t == null || t.sequenceParent != null)
			{
				return;
			}
			t.Restart(includeDelay, changeDelayTo);
		}

		/// <summary>Goes back to the start values and pauses.</summary>
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t == null || t.sequenceParent != null)
			{
				return;
			}
			t.Rewind(includeDelay);
		}
	}
}
