// Stand-in for DOTween's DG.Tweening.Tween: the base of tweens and sequences. Holds the settings (delay,
// loops, speed-based, callbacks) and runs the timeline: a delay, then one or more loops of the tween's
// duration, calling OnStart, OnUpdate, OnStepComplete (each loop) and OnComplete. Top-level tweens are
// advanced each frame by TweenManager; tweens inside a Sequence are advanced by the sequence.
using System;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object target;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal bool isSpeedBased;
		internal Ease easeType = Ease.OutQuad;
		internal bool autoKill = true;

		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal TweenCallback onStepComplete;
		internal TweenCallback onComplete;

		/// <summary>False once killed.</summary>
		internal bool active = true;
		internal bool isPlaying = true;
		internal Sequence sequenceParent;

		internal double elapsedDelay;
		internal bool delayComplete;
		internal bool startupDone;
		internal bool playedOnce;
		internal double position;
		internal int completedLoops;
		internal bool isComplete;

		/// <summary>Bumped by Kill, Rewind and Restart, so a step notices when a callback changed the tween.</summary>
		internal int version;

		internal Tween()
		{
		}

		/// <summary>Length of one loop in seconds (known after startup for speed-based tweens).</summary>
		internal abstract double LoopDuration { get; }

		/// <summary>Reads the start values; called once, when the tween first runs after its delay.</summary>
		internal abstract void Startup();

		/// <summary>Sets the animated state for a position inside the given loop.</summary>
		internal abstract void Render(double loopPosition, int loopIndex);

		/// <summary>Called when a new loop begins (a sequence rewinds its parts).</summary>
		internal virtual void OnLoopRestart()
		{
		}

		/// <summary>Puts back the start values when the tween is rewound.</summary>
		internal virtual void OnRewind()
		{
			if (startupDone)
			{
				Render(0, 0);
			}
		}

		/// <summary>Loop count; -1 is endless, except inside a sequence where it counts as int.MaxValue.</summary>
		internal int TotalLoops
		{
			get
			{
				if (loops == -1 && sequenceParent != null)
				{
					return int.MaxValue;
				}
				return loops == 0 ? 1 : loops;
			}
		}

		/// <summary>Delay plus all loops; infinite for an endless tween.</summary>
		internal double FullDuration
		{
			get
			{
				int total = TotalLoops;
				if (total < 0)
				{
					return double.PositiveInfinity;
				}
				return delay + LoopDuration * total;
			}
		}

		internal bool TargetDestroyed
		{
			get
			{
				UnityEngine.Object unityTarget = target as UnityEngine.Object;
				return !ReferenceEquals(unityTarget, null) && unityTarget == null;
			}
		}

		/// <summary>Advances the timeline by dt seconds (positive infinity runs it to its end).</summary>
		internal void Step(double dt)
		{
			if (!active || isComplete)
			{
				return;
			}
			int v = version;
			if (!delayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay)
				{
					return;
				}
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			if (!startupDone)
			{
				startupDone = true;
				Startup();
			}
			if (!playedOnce)
			{
				playedOnce = true;
				if (onStart != null)
				{
					onStart();
					if (v != version || !active || isComplete)
					{
						return;
					}
				}
			}

			double duration = LoopDuration;
			int total = TotalLoops;
			position += dt;
			while (position >= duration)
			{
				if (duration <= 0 && total >= 0 && completedLoops < total - 1)
				{
					// Zero-length loops all end at once.
					completedLoops = total - 1;
				}
				// Loops passed over whole in one step are skipped without rendering.
				if (duration > 0 && position >= 2 * duration)
				{
					double whole = Math.Floor(position / duration) - 1;
					double left = total < 0 ? whole : Math.Min(whole, (double)total - completedLoops - 1);
					if (left > 0)
					{
						completedLoops += (int)left;
						position -= left * duration;
					}
				}

				Render(duration, completedLoops);
				completedLoops++;
				if (total >= 0 && completedLoops >= total)
				{
					position = duration;
					if (!Fire(onUpdate, v) || !Fire(onStepComplete, v))
					{
						return;
					}
					Complete(v);
					return;
				}
				position -= duration;
				if (!Fire(onStepComplete, v))
				{
					return;
				}
				OnLoopRestart();
				if (duration <= 0)
				{
					// An endless zero-length tween runs one loop per step.
					position = 0;
					return;
				}
			}
			Render(position, completedLoops);
			Fire(onUpdate, v);
		}

		/// <summary>Calls a callback; false when the callback killed, completed or rewound the tween.</summary>
		private bool Fire(TweenCallback callback, int v)
		{
			if (callback != null)
			{
				callback();
			}
			return v == version && active && !isComplete;
		}

		private void Complete(int v)
		{
			isComplete = true;
			isPlaying = false;
			if (onComplete != null)
			{
				onComplete();
			}
			if (v == version && active && isComplete && autoKill && sequenceParent == null)
			{
				Kill(false);
			}
		}

		/// <summary>Kills the tween; with complete it first jumps to its end (not for endless tweens), calling OnComplete.</summary>
		internal void Kill(bool complete)
		{
			if (!active)
			{
				return;
			}
			if (complete && !isComplete && TotalLoops >= 0)
			{
				autoKill = false;
				Step(double.PositiveInfinity);
			}
			active = false;
			isPlaying = false;
			version++;
			OnKilled();
		}

		internal virtual void OnKilled()
		{
		}

		/// <summary>Goes back to the start values and pauses.</summary>
		internal void Rewind(bool includeDelay)
		{
			if (!active)
			{
				return;
			}
			version++;
			OnRewind();
			position = 0;
			completedLoops = 0;
			isComplete = false;
			isPlaying = false;
			if (includeDelay || !delayComplete)
			{
				elapsedDelay = 0;
				delayComplete = false;
			}
		}

		internal void Restart(bool includeDelay, float changeDelayTo)
		{
			if (!active)
			{
				return;
			}
			Rewind(includeDelay);
			if (changeDelayTo >= 0)
			{
				delay = changeDelayTo;
				elapsedDelay = 0;
				delayComplete = false;
			}
			isPlaying = true;
		}
	}
}
