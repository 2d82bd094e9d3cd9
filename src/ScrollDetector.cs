/*
 * Turns mouse-button-0 drags that begin on a raycast target into scroll, scroll-end and swipe
 * callbacks along a horizontal or vertical axis. Update tracks the press: a drag locks onto the
 * axis of its first clear movement, then reports each frame's delta along that axis. FixedUpdate
 * keeps a short history of positions, and on release that history decides whether the gesture
 * counts as a swipe or just ends the scroll. A ScrollObject lying above the target when the press
 * starts blocks detection on its axis until release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Canvas))]
public class ScrollDetector : MonoBehaviour
{
    /// <summary>
    /// Both thresholds are fractions of Screen.width. At 1080 px wide, a drag needs 21.6 px to
    /// start and a swipe needs 86.4 px.
    /// </summary>
    private const float MOVE_THRESHOLD_PERCENT = 0.02f;
    private const float SWIPE_THRESHOLD_PERCENT = 0.08f;

    public Action<Direction, float> OnScroll;
    public Action<Direction> OnScrollEnd;
    public Action<Direction> OnSwipe;

    [SerializeField]
    private GameObject _raycastTarget;

    private bool _horizontalDetection = true;
    private bool _verticalDetection = true;
    private Vector2 _start;
    private Vector2 _previous;
    private bool _pointerDown = false;
    private Direction _direction = Direction.NONE;
    private bool _scrollObjectIsActive = false;
    private PointerEventData _pointerEventData;
    /// <summary>
    /// Holds five samples, so the swipe test measures the distance covered across the last four
    /// fixed steps.
    /// </summary>
    private Vector2[] _mouseLastPositions = new Vector2[5];

    /// <summary>
    /// These are write-only. Turning an axis off suppresses its events and also stops ScrollObjects
    /// on that axis from blocking.
    /// </summary>
    public bool HorizontalDetection
    {
        set
        {
            _horizontalDetection = value;
        }
    }

    public bool VerticalDetection
    {
        set
        {
            _verticalDetection = value;
        }
    }

    private void Start()
    {
        _pointerEventData = new PointerEventData(EventSystem.current);
        // Restricts input to a single touch, which is the only pointer the mouse-button polling
        // follows.
        Input.multiTouchEnabled = false;
        SetRaycastTargetState(false);
    }

    private void Update()
    {
        bool mouseButton = Input.GetMouseButton(0);

        // This is the release frame of a drag this detector owns.
        if (!mouseButton && _pointerDown && !_scrollObjectIsActive)
        {
            if ((_mouseLastPositions[_mouseLastPositions.Length - 1] - _mouseLastPositions[0]).magnitude >= Screen.width * SWIPE_THRESHOLD_PERCENT)
            {
                // The direction comes from the whole drag, start to previous frame, not from the
                // recent samples.
                Direction direction = GetDirection();

                if (direction.IsHorizontal() && _horizontalDetection && OnSwipe != null)
                {
                    OnSwipe(direction);
                    Reset();
                    // A swipe returns early, so OnScrollEnd is skipped. If the swipe's axis is
                    // disabled, the release falls through to OnScrollEnd instead.
                    return;
                }
                else if (direction.IsVertical() && _verticalDetection && OnSwipe != null)
                {
                    OnSwipe(direction);
                    Reset();
                    return;
                }
            }

            if (_horizontalDetection && _direction.IsHorizontal() && OnScrollEnd != null)
            {
                OnScrollEnd(_direction);
            }

            if (_verticalDetection && _direction.IsVertical() && OnScrollEnd != null)
            {
                OnScrollEnd(_direction);
            }
            Reset();
        }

        if (mouseButton && !_scrollObjectIsActive)
        {
            Vector2 position = Input.mousePosition;

            if (!_pointerDown)
            {
                // A press begins only on the frame the button goes down, and only if the raycast
                // reaches the target. Holding the button after pressing elsewhere produces
                // nothing.
                if (Input.GetMouseButtonDown(0) && CheckIfRaycastTargetIsHit())
                {
                    _pointerDown = true;
                    _start = position;
                    // Filling the history with the start point makes the swipe distance zero until
                    // FixedUpdate records real samples.
                    for (int i = 0; i < _mouseLastPositions.Length; ++i)
                    {
                        _mouseLastPositions[i] = _start;
                    }
                    _previous = position;
                    _direction = Direction.NONE;
                }
                else
                {
                    return;
                }
            }
            // The threshold applies only until an axis is chosen. After that, it is zero, so every
            // frame passes.
            float moveThresholdInPixels = _direction == Direction.NONE ? Screen.width * MOVE_THRESHOLD_PERCENT : 0;
            if ((position - _start).magnitude >= moveThresholdInPixels)
            {
                if (_direction == Direction.NONE)
                {
                    // GetDirection reads _previous, which still holds the last frame's position at
                    // this point.
                    _direction = GetDirection();
                    SetRaycastTargetState(true);
                }
                else
                {
                    Direction newDirection = GetDirection();
                    // The direction may reverse within its axis, for example LEFT to RIGHT, but it
                    // never switches axis during one drag.
                    if ((_direction.IsHorizontal() && newDirection.IsHorizontal()) ||
                        (_direction.IsVertical() && newDirection.IsVertical()))
                    {
                        _direction = newDirection;
                    }
                }

                Vector2 speed = position - _previous;
                // Frames with practically no movement raise no OnScroll.
                if (speed.magnitude > 0.001f)
                {
                    if (_direction.IsHorizontal() && _horizontalDetection && OnScroll != null)
                    {
                        OnScroll(_direction, speed.x);
                    }
                    if (_direction.IsVertical() && _verticalDetection && OnScroll != null)
                    {
                        OnScroll(_direction, speed.y);
                    }
                }
            }
            _previous = position;
        }

        // A blocked press produces no callbacks, but releasing it still clears the block.
        if (!mouseButton && _scrollObjectIsActive)
        {
            Reset();
        }
    }

    void FixedUpdate()
    {
        if (_pointerDown)
        {
            UpdateMouseLastPositions(Input.mousePosition);
        }
    }

    private void UpdateMouseLastPositions(Vector2 position)
    {
        for (int i = 0; i < _mouseLastPositions.Length - 1; ++i)
        {
            _mouseLastPositions[i] = _mouseLastPositions[i + 1];
        }
        _mouseLastPositions[_mouseLastPositions.Length - 1] = position;
    }

    private Direction GetDirection()
    {
        Vector3 move = _previous - _start;

        if (move.magnitude == 0)
        {
            return Direction.NONE;
        }
        if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
        {
            return move.x < 0 ? Direction.LEFT : Direction.RIGHT;
        }

        return move.y < 0 ? Direction.DOWN : Direction.UP;
    }

    private void Reset()
    {
        _pointerDown = false;
        SetRaycastTargetState(false);
        _direction = Direction.NONE;
        _scrollObjectIsActive = false;
    }

    private void BlockMainScroll(ScrollDirection scrollDirection)
    {
        // The flag is sticky across calls. BOTH always blocks, while a single axis blocks only if
        // that axis is enabled here.
        _scrollObjectIsActive = _scrollObjectIsActive || scrollDirection == ScrollDirection.BOTH || (scrollDirection == ScrollDirection.HORIZONTAL && _horizontalDetection)
            || (scrollDirection == ScrollDirection.VERTICAL && _verticalDetection);
    }

    private bool CheckIfRaycastTargetIsHit()
    {
        _pointerEventData = new PointerEventData(EventSystem.current);
        _pointerEventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(_pointerEventData, results);

        // RaycastAll sorts hits topmost first. The loop stops at the target, so only ScrollObjects
        // above it can block.
        foreach (RaycastResult result in results)
        {
            if (result.gameObject.GetComponent<ScrollObject>() != null)
            {
                BlockMainScroll(result.gameObject.GetComponent<ScrollObject>().ScrollDirection);
            }
            if (result.gameObject.Equals(_raycastTarget))
            {
                return true;
            }
        }

        return false;
    }

    private void SetRaycastTargetState(bool active)
    {
        if (active)
        {
            // As the last sibling, the target is drawn on top and catches raycasts over its
            // siblings during a drag. As the first sibling, it sits behind them.
            _raycastTarget.transform.SetAsLastSibling();
        }
        else
        {
            _raycastTarget.transform.SetAsFirstSibling();
        }
    }
}
