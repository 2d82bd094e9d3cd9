// Stand-in for DOTween's DG.Tweening.Tweener: a tween that animates one value (as opposed to a Sequence).
namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
		internal Tweener()
		{
		}
	}
}
