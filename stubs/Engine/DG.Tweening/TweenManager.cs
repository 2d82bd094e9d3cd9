// Part of the DOTween stand-in (not a DOTween type): keeps the running top-level tweens and advances them
// once per frame, after the MonoBehaviours' Update, by Time.deltaTime. A tween whose target object was
// destroyed is killed; every tween is killed when the engine loop resets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	internal static class TweenManager
	{
		private static readonly List<Tween> _tweens = new List<Tween>();
		private static bool _hooked;

		internal static void Add(Tween tween)
		{
			if (!_hooked)
			{
				_hooked = true;
				EngineLoop.AfterUpdate += Update;
				EngineLoop.Resetting += KillAll;
			}
			_tweens.Add(tween);
		}

		private static void Update()
		{
			double dt = Time.deltaTime;
			foreach (Tween tween in _tweens.ToArray())
			{
				if (!tween.active || tween.sequenceParent != null)
				{
					continue;
				}
				if (tween.TargetDestroyed)
				{
					tween.Kill(false);
					continue;
				}
				if (!tween.isPlaying)
				{
					continue;
				}
				try
				{
					tween.Step(dt);
				}
				catch (Exception e)
				{
					// As DOTween's safe mode: the failing tween is logged and killed, the others go on.
					Debug.LogException(e);
					tween.Kill(false);
				}
			}
			_tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
		}

		/// <summary>Kills the top-level tweens of the target; returns how many.</summary>
		internal static int KillByTarget(object target, bool complete)
		{
			if (target == null)
			{
				return 0;
			}
			int killed = 0;
			foreach (Tween tween in _tweens.ToArray())
			{
				if (tween.active && tween.sequenceParent == null && ReferenceEquals(tween.target, target))
				{
					tween.Kill(complete);
					killed++;
				}
			}
			_tweens.RemoveAll(t => !t.active);
			return killed;
		}

		private static void KillAll()
		{
			foreach (Tween tween in _tweens.ToArray())
			{
				tween.Kill(false);
			}
			_tweens.Clear();
		}
	}
}
