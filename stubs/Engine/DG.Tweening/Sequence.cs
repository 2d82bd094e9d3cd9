// Stand-in for DOTween's DG.Tweening.Sequence: a timeline of tweens. Appended parts run one after the
// other, joined parts alongside the part before them, intervals wait and callbacks are called when the
// timeline reaches them. A looping sequence starts each loop from its beginning (Yoyo is run as Restart).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private sealed class Part
		{
			internal Tween tween;
			internal double start;
			internal double localTime;
			internal bool touched;
		}

		private readonly List<Part> _parts = new List<Part>();
		private double _duration;
		private double _lastStart;

		internal Sequence()
		{
			TweenManager.Add(this);
		}

		internal override double LoopDuration
		{
			get { return _duration; }
		}

		internal override void Startup()
		{
		}

		internal void Insert(double at, Tween tween)
		{
			if (tween == null || !tween.active || tween.sequenceParent != null || tween == this)
			{
				return;
			}
			// The part is now run by this sequence, no longer on its own.
			tween.sequenceParent = this;
			tween.isPlaying = true;
			_parts.Add(new Part { tween = tween, start = at });
			_lastStart = at;
			_duration = Math.Max(_duration, at + tween.FullDuration);
		}

		internal void Append(Tween tween)
		{
			Insert(_duration, tween);
		}

		internal void Join(Tween tween)
		{
			Insert(_lastStart, tween);
		}

		internal void AppendInterval(float interval)
		{
			_duration += Math.Max(0f, interval);
		}

		internal void AppendCallback(TweenCallback callback)
		{
			CallbackTween part = new CallbackTween(callback);
			part.sequenceParent = this;
			_parts.Add(new Part { tween = part, start = _duration });
		}

		/// <summary>Advances every part that the timeline has reached, in the order they were added.</summary>
		internal override void Render(double loopPosition, int loopIndex)
		{
			bool atEnd = loopPosition >= _duration;
			foreach (Part part in _parts.ToArray())
			{
				Tween tween = part.tween;
				if (!active)
				{
					return;
				}
				if (!tween.active || tween.isComplete)
				{
					continue;
				}
				double local = loopPosition - part.start;
				if (atEnd)
				{
					part.touched = true;
					part.localTime = Math.Max(part.localTime, local);
					tween.Step(double.PositiveInfinity);
					continue;
				}
				if (local < 0)
				{
					continue;
				}
				double advance = local - part.localTime;
				if (advance > 0 || !part.touched)
				{
					part.touched = true;
					part.localTime = local;
					tween.Step(Math.Max(0.0, advance));
				}
			}
		}

		internal override void OnLoopRestart()
		{
			RewindParts();
		}

		internal override void OnRewind()
		{
			RewindParts();
		}

		/// <summary>Rewinds the parts last to first, so the first part's start values end up set.</summary>
		private void RewindParts()
		{
			for (int i = _parts.Count - 1; i >= 0; i--)
			{
				Part part = _parts[i];
				if (part.touched)
				{
					part.tween.Rewind(true);
				}
				part.touched = false;
				part.localTime = 0;
			}
		}

		internal override void OnKilled()
		{
			foreach (Part part in _parts.ToArray())
			{
				part.tween.Kill(false);
			}
		}
	}
}
