// Stand-in for DOTween's delegates: TweenCallback (DG.Tweening) and the getter/setter pair DOGetter/DOSetter
// (DG.Tweening.Core) through which a tween reads and writes the value it animates.
namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate void TweenCallback<in T>(T value);
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);
}
