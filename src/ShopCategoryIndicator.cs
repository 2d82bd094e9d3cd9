/*
 * Keeps a category indicator along the shop's horizontal strip. Each frame it follows its category
 * tile's world x, clamps that x between a left stop and a right stop that depend on its place
 * among its siblings, and moves itself there. It raises OnLeftSide or OnRightSide once on its
 * first evaluation, and after that whenever the clamped x crosses the middle line. Its owner
 * reparents it in response, which changes its sibling place and so its stops.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopCategoryIndicator : MonoBehaviour
{
    public enum CategoryType
    {
        SPECIAL_OFFERS,
        GAMECHIPS,
        GOLD
    }

    public Action<ShopCategoryIndicator> OnLeftSide;
    public Action<ShopCategoryIndicator> OnRightSide;

    [SerializeField]
    private CategoryType _category;
    [SerializeField]
    private RectTransform _viewportRectTransform;
    [SerializeField]
    private RectTransform _tileRectTransform;

    private float _firstMinLeftSideVisibleOffset;
    private float _minLeftSideVisibleOffset;
    private float _minRightSideVisibleOffset;
    private float _width;
    private RectTransform _transform;
    private float _lastOffset;
    private Canvas _canvas;
    private CanvasScaler _canvasScaler;
    private bool _initialized;

    public CategoryType Category
    {
        get
        {
            return _category;
        }
    }

    public RectTransform TileRectTransform
    {
        get
        {
            return _tileRectTransform;
        }
    }

    /// <summary>
    /// The owning group calls this in its Awake, so the offsets are set before Start and the first
    /// Update.
    /// </summary>
    public void SetOffsets(float firstLeft, float left, float right)
    {
        _firstMinLeftSideVisibleOffset = firstLeft;
        _minLeftSideVisibleOffset = left;
        _minRightSideVisibleOffset = right;
    }

    private void Start()
    {
        _transform = GetComponent<RectTransform>();
        _canvas = GetComponentInParent<Canvas>();
        _canvasScaler = _canvas.GetComponent<CanvasScaler>();
        _width = _transform.rect.width;
    }

    private void Update()
    {
        float offset = _tileRectTransform.position.x;
        // _lastOffset holds the last clamped value and starts at 0, so the first evaluation waits
        // until the tile's x is more than 0.001 away from 0.
        if (Mathf.Abs(_lastOffset - offset) > 0.001f)
        {
            var siblingIndex = this.transform.GetSiblingIndex();
            var siblingsCount = this.transform.parent.childCount;
            // The last sibling gets order 1. Example: with 3 siblings and index 0 the order is 3.
            // With width 100, firstLeft 10 and left 20, the left stop is -100 + 10 + 2*20 = -50.
            // With viewport xMax 500 and right 30, the right stop is 500 - 3*30 = 410.
            var order = siblingsCount - siblingIndex;
            var left = -_width + (_firstMinLeftSideVisibleOffset + (order - 1) * _minLeftSideVisibleOffset);
            var right = _viewportRectTransform.rect.xMax - order * _minRightSideVisibleOffset;
            // The stops are in canvas units, and multiplying by the canvas scale puts them in the
            // same world units as the tile's x. The middle line below is scaled the same way.
            offset = Mathf.Clamp(offset, _canvas.transform.localScale.x * left, _canvas.transform.localScale.x * right);
            var mid = 0.5f * _canvasScaler.referenceResolution.x * _canvas.transform.localScale.x;
            if (!_initialized)
            {
                _initialized = true;
                if (offset < mid)
                {
                    if (OnLeftSide != null)
                    {
                        OnLeftSide(this);
                    }
                }

                if (offset >= mid)
                {
                    if (OnRightSide != null)
                    {
                        OnRightSide(this);
                    }
                }
            }
            else
            {
                if (_lastOffset < mid && offset >= mid)
                {
                    if (OnRightSide != null)
                    {
                        OnRightSide(this);
                    }
                }

                if (_lastOffset >= mid && offset < mid)
                {
                    if (OnLeftSide != null)
                    {
                        OnLeftSide(this);
                    }
                }
            }

            _lastOffset = offset;
            _transform.position = new Vector3(offset, _transform.position.y, 0);
        }
    }
}
