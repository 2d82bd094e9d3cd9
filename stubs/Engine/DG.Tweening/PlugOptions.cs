// Stand-in for DOTween's plugin option structs (DG.Tweening.Plugins.Options), used only as the third type
// argument of TweenerCore<T1, T2, TPlugOptions> to say what kind of value a tween animates.
namespace DG.Tweening.Plugins.Options
{
	public struct NoOptions
	{
	}

	public struct FloatOptions
	{
	}

	public struct VectorOptions
	{
	}

	public struct ColorOptions
	{
	}

	public struct QuaternionOptions
	{
	}
}
