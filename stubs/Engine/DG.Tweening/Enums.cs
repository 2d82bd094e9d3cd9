// Stand-in for DOTween's enums (DG.Tweening.Ease, LoopType, RotateMode). Eases are accepted and ignored:
// every tween here runs linearly.
namespace DG.Tweening
{
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
		InElastic,
		OutElastic,
		InOutElastic,
		InBack,
		OutBack,
		InOutBack,
		InBounce,
		OutBounce,
		InOutBounce,
		Flash,
		InFlash,
		OutFlash,
		InOutFlash
	}

	/// <summary>How a looping tween starts its next loop: from the start again, or back and forth.</summary>
	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	/// <summary>How a rotation tween reads its end value.</summary>
	public enum RotateMode
	{
		/// <summary>The shortest way to the end angles (never more than 180 degrees per axis).</summary>
		Fast,
		/// <summary>Straight from the start angles to the end angles, even past 360 degrees.</summary>
		FastBeyond360,
		/// <summary>The end value is added to the start angles (world axes).</summary>
		WorldAxisAdd,
		/// <summary>The end value is added to the start angles (local axes).</summary>
		LocalAxisAdd
	}
}
