// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: tweens of a Transform's local position, rotation
// and scale, and DOKill for any component's tweens.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>Kills the tweens that target this component; returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
		}

		/// <summary>Moves only the local x; the other axes keep their current values.</summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
		}

		/// <summary>Moves only the local y; the other axes keep their current values.</summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
		}

		/// <summary>Rotates the local Euler angles to endValue, read as the rotate mode says.</summary>
		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target,
				() => target.localRotation, q => target.localRotation = q, endValue, duration,
				q => q.eulerAngles,
				(start, end) => ResolveRotation(start, end, mode),
				(s, e, f) => Quaternion.Euler(s.x + (e.x - s.x) * f, s.y + (e.y - s.y) * f, s.z + (e.z - s.z) * f),
				(s, e) => (e - s).magnitude);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
		}

		/// <summary>Scales uniformly to endValue on all three axes.</summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return Vector3Tween(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, false);
		}

		/// <summary>Scales only x; the other axes keep their current values.</summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
		{
			return AxisTween(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration, false);
		}

		private static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
			Vector3 endValue, float duration, bool snapping)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration,
				v => v, null,
				(s, e, f) => Snap(new Vector3(s.x + (e.x - s.x) * f, s.y + (e.y - s.y) * f, s.z + (e.z - s.z) * f), snapping),
				(s, e) => (e - s).magnitude);
		}

		/// <summary>A tween of one axis (0 x, 1 y, 2 z) of a Vector3 value; the other axes are read fresh each frame.</summary>
		private static TweenerCore<Vector3, Vector3, VectorOptions> AxisTween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
			int axis, float endValue, float duration, bool snapping)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, new Vector3(endValue, endValue, endValue), duration,
				v => v, null,
				(s, e, f) =>
				{
					Vector3 current = getter();
					float value = Snap(Get(s, axis) + (Get(e, axis) - Get(s, axis)) * f, snapping);
					return Set(current, axis, value);
				},
				(s, e) => Math.Abs(Get(e, axis) - Get(s, axis)));
		}

		private static Vector3 ResolveRotation(Vector3 start, Vector3 end, RotateMode mode)
		{
			switch (mode)
			{
				case RotateMode.FastBeyond360:
					return end;
				case RotateMode.WorldAxisAdd:
				case RotateMode.LocalAxisAdd:
					return start + end;
				default:
					// The shortest way: each axis turns at most 180 degrees.
					return new Vector3(start.x + DeltaAngle(start.x, end.x), start.y + DeltaAngle(start.y, end.y), start.z + DeltaAngle(start.z, end.z));
			}
		}

		private static float DeltaAngle(float from, float to)
		{
			float delta = (to - from) % 360f;
			if (delta > 180f)
			{
				delta -= 360f;
			}
			else if (delta < -180f)
			{
				delta += 360f;
			}
			return delta;
		}

		internal static float Get(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
		}

		internal static Vector3 Set(Vector3 v, int axis, float value)
		{
			if (axis == 0)
			{
				v.x = value;
			}
			else if (axis == 1)
			{
				v.y = value;
			}
			else
			{
				v.z = value;
			}
			return v;
		}

		internal static float Snap(float value, bool snapping)
		{
			return snapping ? (float)Math.Round(value) : value;
		}

		internal static Vector3 Snap(Vector3 value, bool snapping)
		{
			return snapping ? new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z)) : value;
		}
	}
}
