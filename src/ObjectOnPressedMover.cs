/*
 * Shifts this object's own transform by _offset while a pointer is held down on it, and tweens it
 * back on release, each over 0.1 seconds. The rest position is taken in Start. SetActive(false)
 * blocks only the press movement, so a release always returns the object to that position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectOnPressedMover : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float MOVE_DURATION = 0.1f;

    [SerializeField]
    private Vector3 _offset = Vector3.zero;

    private Vector3 _initialPosition = Vector3.zero;

    private bool _active = true;

    public void SetActive(bool value)
    {
        _active = value;
    }

    public void SetOffset(float offset)
    {
        _offset = new Vector3(0, offset, 0);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Move();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Reset();
    }

    private void Start()
    {
        _initialPosition = transform.localPosition;
    }

    private void Move()
    {
        if (_active == false)
            return;

        // Stops a tween still running from the previous press or release before starting the new
        // one.
        transform.DOKill();

        transform.DOLocalMove(_initialPosition + _offset, MOVE_DURATION);
    }

    private void Reset()
    {
        transform.DOKill();

        transform.DOLocalMove(_initialPosition, MOVE_DURATION);
    }
}
