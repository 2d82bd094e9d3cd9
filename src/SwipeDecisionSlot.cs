/*
 * Lets the player drag a content panel horizontally and, on release, decides by distance whether
 * the swipe counts as right, left or neither. Pointer down zeroes the tracked offset, each drag
 * adds its horizontal delta and moves the content, and pointer up recentres the content before any
 * callback runs. Show activates the object and recentres it before invoking its callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds one piece of content that the player can swipe away sideways: dragged past a third of
/// its width it calls SnapRightAction or SnapLeftAction, otherwise it springs back.
/// </summary>
public class SwipeDecisionSlot : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private const float SNAP_FRACTION = 0.3f;
    private const float MIN_SNAP_DISTANCE = 100f;

    [SerializeField] private RectTransform _content;

    public Action SnapLeftAction;
    public Action SnapRightAction;

    private float _dragOffset;

    public void AddContent(Transform content)
    {
        content.SetParent(_content, false);
    }

    public void Show(Action onComplete)
    {
        gameObject.SetActive(true);
        SetOffset(0);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _dragOffset = 0;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only the horizontal delta is added, so vertical movement never shifts the content.
        SetOffset(_dragOffset + eventData.delta.x);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The threshold is 0.3 of the content width but never below 100 units: a 400-wide content
        // needs 120, a 200-wide one needs 100 rather than 60.
        float snapDistance = Mathf.Max(_content.rect.width * SNAP_FRACTION, MIN_SNAP_DISTANCE);
        // The offset is copied first because SetOffset(0) overwrites _dragOffset; the content
        // springs back to centre on every release, whether or not a callback fires.
        float offset = _dragOffset;
        SetOffset(0);

        if (offset >= snapDistance)
        {
            if (SnapRightAction != null)
            {
                SnapRightAction();
            }
        }
        else if (offset <= -snapDistance)
        {
            if (SnapLeftAction != null)
            {
                SnapLeftAction();
            }
        }
    }

    private void SetOffset(float offset)
    {
        _dragOffset = offset;
        _content.anchoredPosition = new Vector2(offset, _content.anchoredPosition.y);
    }
}
