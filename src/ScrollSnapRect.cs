/*
 * Extends ScrollRect with snapping between items: when a drag ends it picks the item position
 * nearest to where the content stopped, or the next or previous one after a fast swipe, and tweens
 * there with DOTween. Snap targets are recomputed from the content's children as normalized
 * positions each time they are needed. With more than one item, a coroutine on the shared
 * GlobalCoroutineRunner advances one item every few seconds; a drag stops it and the drag's end
 * restarts it. _currentView drives the vertical indicator and OnViewChanged listeners.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollSnapRect : ScrollRect
{
	/// <summary>
	/// With 0.02 and 0.1 the swipe threshold is a fifth of the viewport size per axis, e.g. 216 for
	/// a 1080-wide viewport.
	/// </summary>
	private const float MOVE_THRESHOLD_PERCENT = 0.02f;
	private const float SWIPE_THRESHOLD_PERCENT = 0.1f;
	private const float CHANGE_SCREEN_ANIMATION_DURATION = 0.15f;
	private const float AUTO_CYCLE_DELAY = 4;

	[SerializeField]
	private ScrollSnapIndicator _verticalIndicator;

	/// <summary>
	/// Velocity magnitude per axis above which a drag end counts as a swipe to the neighbouring
	/// item.
	/// </summary>
	private Vector2 _minSwipeVelocity;

	private List<Transform> _items = new List<Transform>();

	/// <summary>
	/// One entry per content child: its center's normalized position, rebuilt by
	/// CalculateContentValues.
	/// </summary>
	private List<float> _verticalValues = new List<float>();
	private List<float> _horizontalValues = new List<float>();

	/// <summary>
	/// Counted from the last content child: view 0 matches the last entry of the value lists.
	/// </summary>
	private int _currentView;

	private Coroutine _cycleRoutine;

	public bool AutoCycle = true;
	public Action OnViewChanged;

	protected override void Start()
	{
		base.Start();

		_minSwipeVelocity = new Vector2(viewport.rect.width * MOVE_THRESHOLD_PERCENT / SWIPE_THRESHOLD_PERCENT,
				   viewport.rect.height * MOVE_THRESHOLD_PERCENT / SWIPE_THRESHOLD_PERCENT);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The coroutine runs on the global runner, not on this object, so it is stopped here when
		// this panel is destroyed.
		if (_cycleRoutine != null && Singleton<GlobalCoroutineRunner>.Instance != null)
		{
			Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_cycleRoutine);
			_cycleRoutine = null;
		}
	}

	public int GetCurrentView()
	{
		return _currentView;
	}

	public void AddItem(Transform item)
	{
		_items.Add(item);

		item.SetParent(content, false);

		_verticalIndicator.AddIndicator();
		// The first item starts with the indicator at the current view.
		_verticalIndicator.ActiveIndicator(_currentView);

		if (_items.Count > 1 && AutoCycle && _cycleRoutine == null)
		{
			// Cycling begins once a second item arrives.
			_cycleRoutine = Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(CycleRoutine());
		}
	}

	public void RemoveItem(Transform item)
	{
		_items.Remove(item);

		Destroy(item.gameObject);

		// The current view resets to the last index; with no items left it becomes -1 and no
		// indicator lights.
		_currentView = _items.Count - 1;

		_verticalIndicator.RemoveIndicator();
		_verticalIndicator.ActiveIndicator(_currentView);

		if (_items.Count <= 1 && _cycleRoutine != null)
		{
			Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_cycleRoutine);
			_cycleRoutine = null;
		}
	}

	private IEnumerator CycleRoutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(AUTO_CYCLE_DELAY);

			CalculateContentValues();
			// Example with 3 items: view 2 wraps to 0, which reads value index 3 - 1 - 0 = 2.
			_currentView = (_currentView + 1) % _items.Count;
			int index = _items.Count - 1 - _currentView;

			Vector2 targetValues = new Vector2(_horizontalValues[index], _verticalValues[index]);

			_verticalIndicator.ActiveIndicator(_currentView);

			this.DONormalizedPos(targetValues, CHANGE_SCREEN_ANIMATION_DURATION);

			ViewChanged();
		}
	}

	private void CalculateContentValues()
	{
		_horizontalValues.Clear();
		_verticalValues.Clear();

		Vector2 contentSize = content.sizeDelta;

		foreach (RectTransform item in content)
		{
			// Distance of the child's center from the content origin as a fraction of content
			// size; Abs makes it positive whichever way the axis runs.
			_verticalValues.Add(Mathf.Abs(item.localPosition.y + (item.rect.height / 2)) / contentSize.y);
			_horizontalValues.Add(Mathf.Abs(item.localPosition.x + (item.rect.width / 2)) / contentSize.x);
		}

		NormalizeValues();
	}

	private void NormalizeValues()
	{
		// Scaling by the largest value puts the furthest child at 1; a zero maximum is skipped to
		// avoid dividing by zero. Content needs at least one child, since Max throws on an empty
		// list.
		float maxVerticalValue = _verticalValues.Max();
		float maxHorizontalValue = _horizontalValues.Max();

		if (maxVerticalValue != 0f)
		{
			_verticalValues = _verticalValues.Select(x => x / maxVerticalValue).ToList();
		}

		if (maxHorizontalValue != 0f)
		{
			_horizontalValues = _horizontalValues.Select(x => x / maxHorizontalValue).ToList();
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);

		if (_items.Count == 0)
		{
			return;
		}

		CalculateContentValues();

		Vector2 targetValues = GetSwipeTargetValue();

		// targetValues.y was taken from _verticalValues, so the exact float match finds it; the
		// index is then flipped into view order.
		_currentView = _verticalValues.Count - 1 - _verticalValues.FindIndex(x => x == targetValues.y);
		_verticalIndicator.ActiveIndicator(_currentView);

		this.DONormalizedPos(targetValues, CHANGE_SCREEN_ANIMATION_DURATION);
		ViewChanged();

		// Stops leftover inertia so the tween alone moves the content.
		StopMovement();

		if (_items.Count > 1 && AutoCycle && _cycleRoutine == null)
		{
			_cycleRoutine = Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(CycleRoutine());
		}
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		if (_cycleRoutine != null)
		{
			Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_cycleRoutine);
			_cycleRoutine = null;
		}

		// Kills tweens targeting this ScrollRect, so an unfinished snap does not keep moving the
		// content under the finger.
		DOTween.Kill(this);

		base.OnBeginDrag(eventData);
	}

	private Vector2 GetSwipeTargetValue()
	{
		Vector2 targetValue = normalizedPosition;
		// A drag faster than the threshold jumps one item in the velocity's direction; a slower
		// one keeps the current position and only snaps to the nearest item.
		if (_minSwipeVelocity.x < Mathf.Abs(velocity.x))
		{
			targetValue.x = velocity.x < 0 ? GetNextValuePoition(_horizontalValues, normalizedPosition.x) : GetPreviousValuePoition(_horizontalValues, normalizedPosition.x);
		}

		if (_minSwipeVelocity.y < Mathf.Abs(velocity.y))
		{
			targetValue.y = velocity.y < 0 ? GetNextValuePoition(_verticalValues, normalizedPosition.y) : GetPreviousValuePoition(_verticalValues, normalizedPosition.y);
		}

		return GetNearestContentValue(targetValue);
	}

	private Vector2 GetNearestContentValue(Vector2 currentValue)
	{
		return new Vector2(
			_horizontalValues.OrderBy(x => Mathf.Abs(x - currentValue.x)).First(),
			_verticalValues.OrderBy(x => Mathf.Abs(x - currentValue.y)).First());
	}

	private float GetNextValuePoition(List<float> valueList, float currentValue)
	{
		// First value greater than the current one, in child order; past the end of the range the
		// current value is kept.
		int index = valueList.FindIndex(x => x > currentValue);

		return index == -1 ? currentValue : valueList[index];
	}

	private float GetPreviousValuePoition(List<float> valueList, float currentValue)
	{
		int index = valueList.FindLastIndex(x => x < currentValue);

		return index == -1 ? currentValue : valueList[index];
	}

	private void ViewChanged()
	{
		if (OnViewChanged != null)
		{
			OnViewChanged();
		}
	}
}
