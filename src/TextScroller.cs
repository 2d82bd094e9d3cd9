/*
 * Scrolls a single-line UI Text sideways inside a mask while the pointer hovers over it, but only
 * when the text is wider than its laid-out area. Start wraps the text in a copy of the mask prefab
 * that takes the text's rect. It then reparents the text under the mask with a left-middle pivot
 * and lets the ContentSizeFitter grow it to its preferred width. The mask's pointer delegates
 * drive the scroll: entering starts it after a short delay, and leaving cancels the delay and lets
 * a running pass finish and rewind. The tween is built once per text and reused until Text is set
 * again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (ContentSizeFitter))]
[RequireComponent(typeof (LayoutElement))]
public class TextScroller : MonoBehaviour
{
	[SerializeField]
	private Text _scrollText;

	[SerializeField]
	private TextScrollerMask _scrollMaskPrefab;

	private RectTransform _scrollMask;

	private ContentSizeFitter _contentSizeFitter;

	private LayoutElement _layoutElement;

	private string _text;

	private Tween _scrollAnimation;

	private Tween _delayTween;

	private bool _isAnimated;

	/// <summary>
	/// Gap put between the end of the text and its repeated copy.
	/// </summary>
	private const string FREE_SPACE = "       ";

	private const float DELAY_TIME = 0.2f;

	/// <summary>
	/// With SetSpeedBased this is units per second, not a duration.
	/// </summary>
	private const float SCROLL_VELOCITY = 80;

	public string Text
	{
		get { return _text; }
		set
		{
			// The old tween's end point came from the previous text's width, so it is reset and
			// dropped, and the next hover builds a new one.
			_delayTween.Kill();
			_scrollAnimation.Rewind();
			_scrollAnimation = null;
			_text = value;
			_scrollText.text = _text;
		}
	}

	public void Awake()
	{
		_contentSizeFitter = GetComponent<ContentSizeFitter>();
		_layoutElement = GetComponent<LayoutElement>();
	}

	public void Start()
	{
		GameObject go = Instantiate(_scrollMaskPrefab.gameObject);
		_scrollMask = go.GetComponent<RectTransform>();
		_scrollMask.SetParent(_scrollText.rectTransform.parent, false);
		_scrollMask.sizeDelta = _scrollText.rectTransform.sizeDelta;
		_scrollMask.anchorMin = _scrollText.rectTransform.anchorMin;
		_scrollMask.anchorMax = _scrollText.rectTransform.anchorMax;
		_scrollMask.pivot = _scrollText.rectTransform.pivot;
		_scrollMask.position = _scrollText.rectTransform.position;
		_scrollMask.localScale = _scrollText.rectTransform.localScale;
		
		// Records the original width as a layout minimum before the fitter switches to preferred
		// size.
		_layoutElement.minWidth = _scrollText.rectTransform.rect.width;

		// The mask takes the text's sibling position, so draw and layout order stay the same.
		_scrollMask.SetSiblingIndex(_scrollText.rectTransform.GetSiblingIndex());
		_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		// Set parent
		_scrollText.rectTransform.SetParent(_scrollMask, false);
		_scrollText.rectTransform.ResetTransform();
		_scrollText.transform.localPosition = Vector3.zero;

		// With left-middle anchor and pivot, localPosition.x is the left edge, so moving left by
		// the rect width scrolls exactly one copy.
		_scrollText.rectTransform.anchorMin = new Vector2(0, 0.5f);
		_scrollText.rectTransform.anchorMax = new Vector2(0, 0.5f);
		_scrollText.rectTransform.pivot = new Vector2(0, 0.5f);

		_text = _scrollText.text;

		// Subscribe
		TextScrollerMask scrollerMask = go.GetComponent<TextScrollerMask>();
		scrollerMask.OnPointerEnterEventHandler += OnPointerEnter;
		scrollerMask.OnPointerExitEventHandler += OnPointerExit;
	}

	public void FlipHorizontal(bool right)
	{
		if (_scrollMask != null)
		{
			Vector3 scale = _scrollMask.localScale;
			// When the mask exists it is flipped instead of the text, so the text inside flips
			// with it.
			scale.x = (right) ? -1 : 1;
			_scrollMask.localScale = scale;
		}
		else
		{
			Vector3 scale = _scrollText.rectTransform.localScale;
			scale.x = (right) ? -1 : 1;
			_scrollText.rectTransform.localScale = scale;
		}
	}

	public void ForceScrollStart()
	{
		OnPointerEnter();
	}

	public void ForceScrollStop()
	{
		OnPointerExit();
	}

	private void StartScrollAnimation()
	{
		_isAnimated = true;
		if (_scrollAnimation != null)
		{
			_scrollAnimation.Play();
		}
		else
		{
			GlobalCoroutineRunner.Instance.StartCoroutine(PrepareAnimation());
		}
	}

	private IEnumerator PrepareAnimation()
	{
		// Text that fits is not scrolled; no tween is stored, so every later hover runs this check
		// again.
		if (_scrollText.rectTransform.rect.width > _scrollMask.rect.width)
		{
			// The gap is appended, and the end of the frame awaited, so the width is measured
			// after layout. For example, text and gap 340 wide at x 0 give an end of -340, which
			// at 80 per second takes 4.25 seconds.
			_scrollText.text += FREE_SPACE;
			yield return new WaitForEndOfFrame();

			var xEndPosition = -_scrollText.rectTransform.rect.width + _scrollText.transform.localPosition.x;
			_scrollAnimation = _scrollText.transform.DOLocalMoveX(xEndPosition, SCROLL_VELOCITY)
				.SetSpeedBased()
				.SetEase(Ease.Linear)
				.OnComplete(OnAnimationComplete)
				.Pause();

			// The second copy is added only after the end point is fixed, so at the end of a pass
			// the copy sits where the original started and a restart looks seamless.
			_scrollText.text += _text;
			_scrollAnimation.Play();
		}
		else
		{
			yield return null;
		}
	}

	private void OnPointerEnter()
	{
		if (!_isAnimated)
		{
			// The delay keeps a brief pass of the pointer from starting a scroll.
			_delayTween = DOVirtual.DelayedCall(DELAY_TIME, StartScrollAnimation);
		}
	}

	private void OnPointerExit()
	{
		_delayTween.Kill();
		// The tween keeps running; OnAnimationComplete sees the cleared flag and rewinds after the
		// current pass.
		_isAnimated = false;
	}

	private void OnAnimationComplete()
	{
		if (_isAnimated)
		{
			_scrollAnimation.Restart();
		}
		else
		{
			// Returns the text to its start position, so the next hover begins from the first
			// character.
			_scrollAnimation.Rewind(false);
		}
	}
}
