/*
 * A pooled list item view that forwards drags to the list through OnDragCallback and reports its
 * height through OnItemViewHeightChanged. Binding a model starts a per-frame coroutine on
 * GlobalCoroutineRunner, which compares the RectTransform height with the last reported one.
 * Unbinding stops it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class InfiniteListItemView<TModel, TItemController> : View<TModel, TItemController>, IDragHandler
    where TModel : Model
    where TItemController : InfiniteListItemController<TModel>, new()
{
    public Action<PointerEventData> OnDragCallback;
    public ItemViewHeightChanged OnItemViewHeightChanged;
    public float MinHeight;

    private RectTransform _rectTransform;
    private IEnumerator _sizeUpdateCoroutine;
    private bool _initialized = false;
    /// <summary>
    /// -1 is below any non-negative MinHeight, so the first check after a bind always reports.
    /// </summary>
    private float _currentHeight = -1;

    protected override void Bind()
    {
        base.Bind();
        Initialize();
        _currentHeight = -1;
        StartSizeUpdateCoroutine();
    }

    protected override void Unbind()
    {
        base.Unbind();
        _currentHeight = -1;
        StopSizeUpdateCoroutine();
    }

    protected override void Awake()
    {
        base.Awake();

        Initialize();
    }

    private void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        _initialized = true;
        _rectTransform = GetComponent<RectTransform>();
    }

    private void StopSizeUpdateCoroutine()
    {
        if (_sizeUpdateCoroutine != null && GlobalCoroutineRunner.Instance != null)
        {
            GlobalCoroutineRunner.Instance.StopCoroutine(_sizeUpdateCoroutine);
            _sizeUpdateCoroutine = null;
        }
    }

    private void StartSizeUpdateCoroutine()
    {
        StopSizeUpdateCoroutine();
        _sizeUpdateCoroutine = UpdateSizeCoroutine();

        // Without a runner instance the enumerator is created but never runs, so no height is
        // reported.
        if (GlobalCoroutineRunner.Instance != null)
        {
            GlobalCoroutineRunner.Instance.StartCoroutine(_sizeUpdateCoroutine);
        }
    }

    private IEnumerator UpdateSizeCoroutine()
    {
        // Each report names the model that was bound when the coroutine started.
        var model = Model;

        while (true)
        {
            yield return null;

            if (Math.Abs(_currentHeight - _rectTransform.rect.height) > 0.0001f || _currentHeight < MinHeight)
            {
                // The reported height never goes below MinHeight; for example, a rect of 30 with a
                // MinHeight of 50 reports 50.
                _currentHeight = Mathf.Max(_rectTransform.rect.height, MinHeight);

                if (OnItemViewHeightChanged != null)
                {
                    OnItemViewHeightChanged(model, _currentHeight);
                }
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragCallback != null)
        {
            OnDragCallback(eventData);
        }
    }

    public delegate void ItemViewHeightChanged(TModel model, float height);
}
