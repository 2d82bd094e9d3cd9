/*
 * Fades this object's CanvasGroup alpha with DOTween, toward 1 or 0. The duration is either the
 * serialized default or one passed in, and a delay can be added. Each fade first kills the tweens
 * on the group, so a new fade replaces a running one. Destroying the object kills them too.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
class Fader : MonoBehaviour
{
	[SerializeField]
	private float _duration;

	private CanvasGroup _canvasGroup;

	public void Awake()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	#region props
	public float DefaultDuration
	{
		get { return _duration; }
	}

	private CanvasGroup CanvasGroup
	{
		get
		{
			// The lazy fetch lets Initialize or a fade work even when it is called before Awake
			// has run.
			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}

			return _canvasGroup;
		}
	}

	#endregion

	public void Initialize(float alpha)
	{
		CanvasGroup.alpha = alpha;
	}

	public Tween FadeIn()
	{
		return FadeIn(_duration);
	}

	public Tween FadeIn(float duration)
	{
		CanvasGroup.DOKill();
		return CanvasGroup.DOFade(1, duration);
	}

	public Tween FadeIn(float duration, float delay)
	{
		CanvasGroup.DOKill();
		return CanvasGroup.DOFade(1, duration).SetDelay(delay);
	}

	public Tween FadeOut()
	{
		return FadeOut(_duration);
	}

	public Tween FadeOut(float duration)
	{
		CanvasGroup.DOKill();
		return CanvasGroup.DOFade(0, duration);
	}

	public Tween FadeOut(float duration, float delay)
	{
		CanvasGroup.DOKill();
		return CanvasGroup.DOFade(0, duration).SetDelay(delay);
	}

	public void SetBlocksRaycasts(bool value)
	{
		CanvasGroup.blocksRaycasts = value;
	}

	void OnDestroy()
	{
		CanvasGroup.DOKill();
	}
}
