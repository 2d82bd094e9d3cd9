/*
 * A virtualized vertical list that reuses a fixed pool of item views for whichever models fall
 * under the scroll position. The pool size is the viewport height over the prefab's minimum
 * height, plus four. Items holds the models and _heights holds their measured heights, keyed by
 * model. The scrollbar value maps onto the total height minus the viewport height, with 1 at the
 * top. Each change to items, heights, scroll value or viewport size calls UpdateUI. UpdateUI sizes
 * the scrollbar, binds the pool to models starting at the first visible index, and shifts the
 * content by what remains of the offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfiniteList<TItemModel, TItemView, TItemController> : MonoBehaviour, IScrollHandler, IDragHandler
    where TItemModel : InfiniteListItemModel
    where TItemView : InfiniteListItemView<TItemModel, TItemController>
    where TItemController : InfiniteListItemController<TItemModel>, new()
{
    /// <summary>
    /// Content height moved per unit of mouse wheel delta.
    /// </summary>
    private const float SCROLL_OFFSET = 81f;

    [SerializeField] protected Scrollbar _scroll;
    [SerializeField] private RectTransform _viewport;
    [SerializeField] private RectTransform _content;
    [SerializeField] private TItemView _itemPrefab;
    [SerializeField] private ScrollAnchorType _anchorType;
	[SerializeField] private bool _hideScroll;

    public List<TItemModel> Items = new List<TItemModel>();
    protected List<TItemView> _views = new List<TItemView>();
    /// <summary>
    /// Each model has one entry, so a model added twice shares it and its height counts once in the
    /// sum.
    /// </summary>
    protected Dictionary<TItemModel, float> _heights = new Dictionary<TItemModel, float>();
    /// <summary>
    /// Set by add and insert and cleared by MoveScrollToAutoPosition; while it is set, a scroll
    /// update snaps to the anchor.
    /// </summary>
    protected TItemModel _lastAddedItem;
    protected CanvasScaler _canvasScaler;

    private int _maxVisibleItems;

    public int Count
    {
        get { return Items.Count; }
    }

    protected CanvasScaler CanvasScaler
    {
        get
        {
            if (_canvasScaler == null)
            {
                _canvasScaler = GetComponentInParent<CanvasScaler>();
            }

            return _canvasScaler;
        }
    }

    private void OnRectTransformDimensionsChange()
    {
        CalculateMaxItemCounts();
        UpdateUI();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Converts the screen-pixel delta into reference-resolution units and then into a share of
        // the scrollable range. Dragging upward lowers the value, which moves down the list.
        var deltaHeightByYIndex = CanvasScaler.referenceResolution.y * (eventData.delta.y / Screen.height);
        _scroll.value -= deltaHeightByYIndex / (GetHeightSum() - _viewport.rect.height);
    }

    public void OnScroll(PointerEventData eventData)
    {
        // This divides by the total height, not the scrollable range. With 810 in total, one wheel
        // unit moves the value by 0.1.
        _scroll.value += eventData.scrollDelta.y * SCROLL_OFFSET / GetHeightSum();
    }

    public void Clear()
    {
        Items.Clear();
        _heights.Clear();
        UpdateUI();
    }

    public float GetScrollValue()
    {
        return _scroll != null ? _scroll.value : 0;
    }

    public void SetScrollValue(float value)
    {
        if (_scroll != null)
        {
            _scroll.value = value;
        }
    }

    public void MoveViewToItem(TItemModel model)
    {
        var index = Items.IndexOf(model);
        MoveViewToItem(index);
    }

    public void MoveViewToItem(int index)
    {
        // Out-of-range indices are ignored, including the -1 that IndexOf returns for an unknown
        // model.
        if (index >= 0 && index < Items.Count)
        {
            if (index > 0)
            {
                float offset = 0;

                // The rows above the item, as a share of the scrollable range, put its top at the
                // viewport's top.
                for (int i = 0; i < index; i++)
                {
                    offset += _heights[Items[i]];
                }

                // Example: rows of 100 each, 1000 in total and a 400 viewport. For index 3 the
                // offset is 300, so the value is 1 - 300/600 = 0.5.
                _scroll.value = 1f - offset / (GetHeightSum() - _viewport.rect.height);
            }
            else
            {
                _scroll.value = 1;
            }
        }
    }

    protected virtual void Awake()
    {
        CalculateMaxItemCounts();
    }

    protected virtual void OnDestroy()
    {
        foreach (var item in _views)
        {
            item.OnDragCallback -= OnDrag;
        }
    }

    private void CalculateMaxItemCounts()
    {
        // Example: a 400 viewport with a 50 minimum height gives 8 + 4 = 12 views. The extras
        // cover partly visible rows and the row kept above the first visible one.
        _maxVisibleItems = Mathf.CeilToInt(_viewport.rect.height / _itemPrefab.MinHeight) + 4;
        // FillContent only tops the pool up from its current count, so a smaller viewport never
        // shrinks the pool.
        FillContent(_content);

        // Forces a direction in which 1 means the top, matching the offset math where 1 - value is
        // the distance scrolled from the top.
        if (_scroll.direction == Scrollbar.Direction.TopToBottom)
        {
            _scroll.direction = Scrollbar.Direction.BottomToTop;
        }
        else if (_scroll.direction == Scrollbar.Direction.LeftToRight)
        {
            _scroll.direction = Scrollbar.Direction.RightToLeft;
        }

        _scroll.onValueChanged.AddListener(OnScrollValueChanged);
        MoveScrollToAutoPosition();
    }

    public virtual void AddItem(TItemModel item)
    {
        _lastAddedItem = item;
        Items.Add(item);

        // The totals before and after let FixScrollValue keep the view in place; for a new model
        // the difference is the prefab's minimum height.
        var previousHeight = _heights.Sum(x => x.Value);
        _heights[item] = _itemPrefab.MinHeight;
        var currentHeight = _heights.Sum(x => x.Value);
        FixScrollValue(previousHeight, currentHeight);

        UpdateUI();
    }

    public virtual void AddRange(IEnumerable<TItemModel> items)
    {
        foreach (var item in items)
        {
            AddItem(item);
        }
    }

    public virtual void InsertItem(TItemModel item, int index)
    {
        _lastAddedItem = item;
        Items.Insert(index, item);

        var previousHeight = _heights.Sum(x => x.Value);
        _heights[item] = _itemPrefab.MinHeight;
        var currentHeight = _heights.Sum(x => x.Value);
        FixScrollValue(previousHeight, currentHeight);

        UpdateUI();
    }

    /// <summary>
    /// Only the models move; their heights follow them because heights are keyed by model.
    /// </summary>
    public virtual void SwapItems(int source, int destination)
    {
        var tempItem = Items[source];
        Items[source] = Items[destination];
        Items[destination] = tempItem;

        UpdateUI();
    }


    public virtual void SwapItems(TItemModel source, TItemModel destination)
    {
        var sourceIndex = Items.IndexOf(source);
        var destinationIndex = Items.IndexOf(destination);

        if (sourceIndex >= 0 && destinationIndex >= 0)
        {
            SwapItems(sourceIndex, destinationIndex);
        }
    }

    public virtual void MoveItem(TItemModel item, int destinationIndex)
    {
        int sourceIndex = Items.IndexOf(item);

        if (sourceIndex >= 0)
        {
            // The clamp uses the count before removal. With 5 items a destination of 10 becomes 4,
            // which is the end of the list once the item is removed.
            int safeDestinationIndex = Mathf.Clamp(destinationIndex, 0, Items.Count - 1);
            Items.RemoveAt(sourceIndex);
            Items.Insert(safeDestinationIndex, item);

            UpdateUI();
        }
    }

    public virtual void RemoveItem(TItemModel item)
    {
        if (item != null)
        {
            Items.Remove(item);
            _heights.Remove(item);
            UpdateUI();
        }
    }

    public virtual void ResetListView()
    {
        Items.Clear();
        _heights.Clear();
        UpdateUI();
    }

    /// <summary>
    /// Subclasses can override this to decide when content changes snap the scroll to the anchor.
    /// </summary>
    protected virtual bool IsScrollAutoMovePermitted()
    {
        return _lastAddedItem != null;
    }

    protected virtual void OnViewCreate(TItemView view)
    {
    }

    protected void MoveScrollToAutoPosition()
    {
        _lastAddedItem = null;
        _scroll.value = GetScrollAutoMoveValue();
    }

    private float GetScrollAutoMoveValue()
    {
        // TOP anchors at value 1, which is the top under the forced direction; the others at 0.
        return _anchorType == ScrollAnchorType.TOP ? 1f : 0;
    }

    /// <summary>
    /// Keeps the same distance from the top when the total height changes. Example: a previous
    /// total of 1000, a 400 viewport and a value of 0.5 give 300; with a new total of 1100 the
    /// value becomes 1 - 300/700 ≈ 0.571.
    /// </summary>
    private void FixScrollValue(float previousHeight, float currentHeight)
    {
        if (Mathf.Abs(previousHeight - currentHeight) > 0.001f)
        {
            var dragValueFromTop = 1f - _scroll.value;
            var dragScrollRectVerticalOffset = (previousHeight - _viewport.rect.height) * dragValueFromTop;

            // Snaps when an add is pending or the scroll already sits at the anchor, so an
            // anchored list follows new content.
            if (IsScrollAutoMovePermitted() || (Math.Abs(_scroll.value - GetScrollAutoMoveValue()) < 0.001f))
            {
                MoveScrollToAutoPosition();
            }
            else
            {
                _scroll.value = 1 - Mathf.Clamp01(dragScrollRectVerticalOffset / (currentHeight - _viewport.rect.height));
            }
        }
    }

    private void UpdateItemsPositions()
    {
        var currentVerticalOffset = GetFirstVisibleItemOffset();
        _content.localPosition = new Vector3(0, currentVerticalOffset, 0);
    }

    private void UpdateScroll()
    {
        if (_viewport != null)
        {
            var sum = GetHeightSum();
            if (sum > 0)
            {
                // The handle is the viewport's share of the content, but never below 0.15. For
                // example, 400/1000 gives 0.4.
                _scroll.size = Mathf.Max(_viewport.rect.height / sum, 0.15f);
                _scroll.gameObject.SetActive(_scroll.size != 1);

                if (IsScrollAutoMovePermitted())
                {
                    MoveScrollToAutoPosition();
                }
            }
        }

		// This final choice overrides the visibility set above.
		if (_hideScroll)
		{
			_scroll.gameObject.SetActive(false);
		}
		else
		{
			_scroll.gameObject.SetActive(_scroll.size < 1);
		}
    }

    private void FillContent(RectTransform content)
    {
        for (var i = _views.Count; i < _maxVisibleItems; i++)
        {
            var item = Instantiate(_itemPrefab.gameObject);
            var rt = item.GetComponent<RectTransform>();
            rt.SetParent(content, true);
            rt.localPosition = Vector3.zero;
            rt.sizeDelta = new Vector2(0, rt.sizeDelta.y);
            rt.localScale = Vector3.one;
            
            item.SetActive(false);
            item.name = "Item " + i;

            var view = item.GetComponent<TItemView>();
            view.OnDragCallback += OnDrag;
            _views.Add(view);
            
            OnViewCreate(view);

            // A height report from a bound view replaces its model's height and corrects the
            // scroll the same way an add does. Views with no model are ignored.
            view.OnItemViewHeightChanged += (model, newSize) =>
                                                {
                                                    if (model != null)
                                                    {
                                                        var previousHeight = _heights.Sum(x => x.Value);
                                                        _heights[model] = newSize;
														var currentHeight = _heights.Sum(x => x.Value);
                                                        FixScrollValue(previousHeight, currentHeight);

                                                        UpdateUI();
                                                    }
                                                };
        }
    }

    private void UpdateUI()
    {
        UpdateScroll();
        UpdateItems();
    }

    private void UpdateItems()
    {
        var firstItemIndex = GetFirstVisibleItemIndex();

        for (var i = 0; i < _views.Count; i++)
        {
            var view = _views[i];
            // Views past the last model are hidden and unbound.
            if (firstItemIndex + i >= Items.Count)
            {
                view.gameObject.SetActive(false);
                view.Model = null;
            }
            else
            {
                view.gameObject.SetActive(true);
                view.Model = Items[firstItemIndex + i];
            }
        }

        UpdateItemsPositions();
    }

    private int GetFirstVisibleItemIndex()
    {
        var globalPosition = GetGlobalOffset();
        var range = 0f;

        for (var i = 0; i < Items.Count; i++)
        {
            var itemHeight = _heights[Items[i]];
            // Returns the row before the one that contains the top edge, so one pooled view sits
            // above the viewport. With rows of 100 and an offset of 250, row 2 contains the edge
            // and 1 is returned.
            if (range + itemHeight > globalPosition)
            {
                return Mathf.Max(0, i - 1);
            }

            range += itemHeight;
        }

        // An empty list, or an offset past every row, starts from index 0.
        return 0;
    }

    private float GetFirstVisibleItemOffset()
    {
        var firstVisibleItemIndex = GetFirstVisibleItemIndex();
        var offset = 0f;
        for (int i = 0; i < firstVisibleItemIndex; i++)
        {
            offset += _heights[Items[i]];
        }

        // Continuing the example, the rows before index 1 sum to 100, so the content shifts by
        // 150.
        return GetGlobalOffset() - offset;
    }

    private float GetGlobalOffset()
    {
        var totalSize = GetHeightSum() - _viewport.rect.height;

        // A value of 1 gives 0 and a value of 0 gives the full range; content shorter than the
        // viewport always gives 0.
        return totalSize >= 0 ? (1f - _scroll.value) * totalSize : 0f;
    }

    private void OnScrollValueChanged(float value)
    {
        UpdateUI();
    }

    private float GetHeightSum()
    {
        return Mathf.Max(0, _heights.Sum(x => x.Value));
    }
}
