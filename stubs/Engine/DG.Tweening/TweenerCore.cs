// Stand-in for DOTween's DG.Tweening.Core.TweenerCore<T1, T2, TPlugOptions>: a tweener that reads its value
// through a getter when it starts, and writes the value between start and end (linearly; the ease is
// ignored) through a setter each frame. T1 is the value's type, T2 the type the start/end are kept in.
using System;

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		private readonly DOGetter<T1> _getter;
		private readonly DOSetter<T1> _setter;
		private readonly T2 _endValue;
		private readonly float _durationOrSpeed;
		private readonly Func<T1, T2> _toStart;
		private readonly Func<T2, T2, T2> _resolveEnd;
		private readonly Func<T2, T2, float, T1> _lerp;
		private readonly Func<T2, T2, float> _distance;

		private T2 _startValue;
		private T2 _resolvedEnd;
		private double _loopDuration;

		/// <param name="toStart">Turns the value read at startup into the start value.</param>
		/// <param name="resolveEnd">Turns (start, given end) into the end actually reached; null keeps the given end.</param>
		/// <param name="lerp">The value at a fraction 0..1 between start and end.</param>
		/// <param name="distance">Distance between start and end, for speed-based tweens.</param>
		internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
			Func<T1, T2> toStart, Func<T2, T2, T2> resolveEnd, Func<T2, T2, float, T1> lerp, Func<T2, T2, float> distance)
		{
			this.target = target;
			_getter = getter;
			_setter = setter;
			_endValue = endValue;
			_durationOrSpeed = duration;
			_toStart = toStart;
			_resolveEnd = resolveEnd;
			_lerp = lerp;
			_distance = distance;
			_loopDuration = Math.Max(0f, duration);
			TweenManager.Add(this);
		}

		internal override double LoopDuration
		{
			get { return _loopDuration; }
		}

		internal override void Startup()
		{
			_startValue = _toStart(_getter());
			_resolvedEnd = _resolveEnd != null ? _resolveEnd(_startValue, _endValue) : _endValue;
			if (isSpeedBased)
			{
				// The duration given was a speed in units per second.
				float distance = _distance != null ? _distance(_startValue, _resolvedEnd) : 0f;
				_loopDuration = _durationOrSpeed > 0f ? distance / _durationOrSpeed : 0.0;
			}
		}

		internal override void Render(double loopPosition, int loopIndex)
		{
			if (TargetDestroyed)
			{
				return;
			}
			float fraction = _loopDuration > 0 ? (float)Math.Min(1.0, Math.Max(0.0, loopPosition / _loopDuration)) : 1f;
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
			{
				fraction = 1f - fraction;
			}
			_setter(_lerp(_startValue, _resolvedEnd, fraction));
		}
	}
}
