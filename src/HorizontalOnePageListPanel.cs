/*
 * Shows one viewport-sized page of a grid at a time by sliding the viewport's left padding. Start
 * sizes each grid cell to the viewport. A listener added to the content watches the grid's child
 * count. A new page index or a change in that count calls ChangePage. ChangePage tweens the
 * HorizontalLayoutGroup's left padding to minus the page times the cell width over half a second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HorizontalOnePageListPanel : MonoBehaviour
{
    [SerializeField] private RectTransform _viewport;
    [SerializeField] private GridLayoutGroup _gridLayoutGroup;
    [SerializeField] private RectTransform _content;

    private int _currentPage;
    private int _itemCount;
    private Vector2 _cellSize;

    private RectTransform _gridRectTransform;
    private OnTransformChildrenChangedListener _childrenListChangedListener;

    private HorizontalLayoutGroup _horizontalLayoutGroup;
    private Tween _switchTween;

    public HorizontalLayoutGroup HorizontalLayoutGroup
    {
        get
        {
            // A group is added to the viewport when none is cached or the viewport no longer has
            // one; otherwise the cached one is reused.
            if (_horizontalLayoutGroup == null || _viewport.GetComponent<HorizontalLayoutGroup>() == null)
            {
                _horizontalLayoutGroup = _viewport.gameObject.AddComponent<HorizontalLayoutGroup>();
            }

            return _horizontalLayoutGroup;
        }
    }

    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            if (_currentPage != value)
            {
                _currentPage = value;
                ChangePage();
            }
        }
    }

    /// <summary>
    /// Unlike CurrentPage, this setter reruns the slide even when the index is unchanged.
    /// </summary>
    public int ForceCurrentPage
    {
        set
        {
            _currentPage = value;
            ChangePage();
        }
    }

    public float CellWidth => _cellSize.x;

    private void Awake()
    {
        _gridRectTransform = _gridLayoutGroup.GetComponent<RectTransform>();

        _childrenListChangedListener = _content.gameObject.AddComponent<OnTransformChildrenChangedListener>();
        _childrenListChangedListener.TransformChildrenChanged += OnTransformChildrenChanged;
    }

    private void OnDestroy()
    {
        _childrenListChangedListener.TransformChildrenChanged -= OnTransformChildrenChanged;

        if (_switchTween != null)
        {
            _switchTween.Kill();
        }
    }

    private void OnTransformChildrenChanged()
    {
        // Only a change in count restarts the slide; reordering children while keeping the same
        // count does not.
        if (_itemCount != _gridRectTransform.childCount)
        {
            _itemCount = _gridRectTransform.childCount;
            ChangePage();
        }
    }

    private void Start()
    {
        _content.pivot = new Vector2(0.5f, 0.5f);

        _cellSize = _viewport.rect.size;
        _gridLayoutGroup.cellSize = _cellSize;

        ChangePage();
    }

    private void ChangePage()
    {
        // Killing the running tween first makes the new tween start from wherever the padding
        // currently is.
        if (_switchTween != null)
        {
            _switchTween.Kill();
            _switchTween = null;
        }

        _switchTween = DOVirtual.Float(HorizontalLayoutGroup.padding.left, GetDestinationOffset(), 0.5f,
                                       (value) =>
                                       {
                                           // The tweened value is truncated to an int, because
                                           // RectOffset holds whole pixels.
                                           HorizontalLayoutGroup.padding = new RectOffset((int) value, 0, 0, 0);
                                       });
    }

    private int GetDestinationPage()
    {
        int destinationPage = _currentPage;

        // Out-of-range pages are clamped. With 3 items, page 5 becomes page 2, so the offset is -2
        // times the cell width.
        if (_currentPage < 0 || _currentPage >= _itemCount)
        {
            destinationPage = Mathf.Clamp(_currentPage, 0, _itemCount - 1);
        }

        return destinationPage;
    }

    private float GetDestinationOffset()
    {
        return -GetDestinationPage() * _cellSize.x;
    }
}
