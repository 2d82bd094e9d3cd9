/*
 * Moves a target object by an offset while the pointer hovers over this object, and tweens it back
 * when the pointer leaves, firing OnMoveUp or OnMoveDown on each. The rest position is captured
 * once in Start, so both moves are relative to it and not to wherever a tween left the object.
 * SetActive gates only the move up, so leaving still returns the object and fires OnMoveDown.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectOnOverMover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private const float MOVE_DURATION = 0.1f;

    public Action OnMoveUp = null;
    public Action OnMoveDown = null;

    [SerializeField]
    private Vector3 _offset = Vector3.zero;

    [SerializeField]
    private GameObject _moveObject = null;

    private Vector3 _initialPosition = Vector3.zero;

    private bool _active = true;

    public void SetActive(bool value)
    {
        _active = value;
    }

    public Vector3 GetOffset()
    {
        return _offset;
    }

    public void SetOffset(float offset)
    {
        // The offset is only along local Y; X and Z become zero.
        _offset = new Vector3(0, offset, 0);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Move();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Reset();
    }

    private void Start()
    {
        _initialPosition = _moveObject.transform.localPosition;
    }

    private void Move()
    {
        if (_active == false)
            return;

        // Kills any running tween first, so a quick enter and exit does not leave two tweens
        // fighting over the position.
        _moveObject.transform.DOKill();

        _moveObject.transform.DOLocalMove(_initialPosition + _offset, MOVE_DURATION);

        OnMoveUp?.Invoke();
    }

    private void Reset()
    {
        _moveObject.transform.DOKill();

        _moveObject.transform.DOLocalMove(_initialPosition, MOVE_DURATION);

        OnMoveDown?.Invoke();
    }
}
