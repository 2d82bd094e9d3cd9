// Part of the DOTween stand-in (not a DOTween type): the zero-length step that Sequence.AppendCallback
// inserts; reaching it calls the callback.
namespace DG.Tweening
{
	internal sealed class CallbackTween : Tween
	{
		internal CallbackTween(TweenCallback callback)
		{
			onComplete = callback;
		}

		internal override double LoopDuration
		{
			get { return 0; }
		}

		internal override void Startup()
		{
		}

		internal override void Render(double loopPosition, int loopIndex)
		{
		}
	}
}
