/*
 * Shows game tables as horizontal pages, one per table, and tracks the current table by its GID.
 * Horizontal drags from the ScrollDetector shift the list's left padding so it follows the finger.
 * When the drag ends, the list swipes to the neighbouring table if it moved past _swipeThreshold
 * of a cell width, and otherwise re-forces the current page. A swipe only changes TableManager's
 * CurrentTableIndex; UpdatePage sets the visible page, and it runs when CurrentTableGID changes or
 * a drag falls short. Each added table also copies the client's auto top-up, auto rebuy and chip
 * balance into its buy-in model.
 */
using UnityEngine;
using UnityEngine.UI;

public class TablesViewList : UIList<GameTableModel, GameTableView, EmptyController<GameTableModel>>
{
    [SerializeField]
    private HorizontalOnePageListPanel _horizontalOnePageListPanel = null;

    [SerializeField]
    private ScrollDetector _scrollDetector = null;

    [SerializeField]
    private RectTransform _canvasRectTransform = null;

    [SerializeField]
    private GridLayoutGroup _gridLayoutGroup = null;

    [SerializeField]
    private float _swipeThreshold = 0.3f;

    private string _currentTableGID = null;
    public string CurrentTableGID
    {
        get
        {
            return _currentTableGID;
        }
        set
        {
            // Assigning the same GID does nothing, so the page is not re-forced.
            if(_currentTableGID != value)
            {
                _currentTableGID = value;

                UpdatePage();
            }
        }
    }

    public override void AddItem(GameTableModel item)
    {
        base.AddItem(item);
        
        //добавляем подходящие настройки в модель столика

        GameTableView tableView = Singleton<TableManager>.Instance.GetGameTableView(item.TableGID.Value);
        // Captured so the callbacks below write into this table's buy-in model.
        BuyInWindowModel buyInWindowModel = item.BuyInWindowModel;

        ObservableField<bool>.ChangedEventHandler autoTopupCallback = 
            new ObservableField<bool>.ChangedEventHandler((bool value) =>
            {
                buyInWindowModel.AutoTopUp.Value = value;
                // Sends both flags as read from the settings service, so each message carries the
                // full auto-rebuy configuration, not just the changed flag.
                Singleton<ConnectionManager>.Instance.GetTableConnection(item.TableGID.Value).SendAutoRebuyConfigMessage
                    (Singleton<ClientSettingsService>.Instance.AutoRebuy.Value, Singleton<ClientSettingsService>.Instance.AutoTopUp.Value);
            });

        ObservableField<bool>.ChangedEventHandler autoRebuyCallback =
            new ObservableField<bool>.ChangedEventHandler((bool value) =>
            {
                buyInWindowModel.AutoRebuy.Value = value;

                // Same full message as for auto top-up, sent to this table's connection.
                Singleton<ConnectionManager>.Instance.GetTableConnection(item.TableGID.Value).SendAutoRebuyConfigMessage
                    (Singleton<ClientSettingsService>.Instance.AutoRebuy.Value, Singleton<ClientSettingsService>.Instance.AutoTopUp.Value);
            });

        ObservableField<long>.ChangedEventHandler bankrollCallback =
            new ObservableField<long>.ChangedEventHandler((long value) =>
            {
                buyInWindowModel.Bankroll.Value = value;
            });

        //подписываемся на значения
        Singleton<ClientSettingsService>.Instance.AutoTopUp.AddListener(autoTopupCallback, true);
        Singleton<ClientSettingsService>.Instance.AutoRebuy.AddListener(autoRebuyCallback, true);
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.AddListener(bankrollCallback, true);

        // Removes the three listeners when the table view is destroyed, so the shared services
        // stop updating a removed table's model; each service is checked for null first.
        tableView.onDestroy += delegate
        {
            if (Singleton<ClientSettingsService>.Instance != null)
            {
                Singleton<ClientSettingsService>.Instance.AutoTopUp.RemoveListener(autoTopupCallback);
                Singleton<ClientSettingsService>.Instance.AutoRebuy.RemoveListener(autoRebuyCallback);
            }
            if(Singleton<PlayerManager>.Instance != null)
            {
                Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.RemoveListener(bankrollCallback);;
            }
        };
    }

    protected override void Awake()
    {
        base.Awake();

        // Vertical detection is off, so only horizontal gestures reach the handlers below.
        _scrollDetector.VerticalDetection = false;

        _scrollDetector.OnSwipe += OnSwipe;
        _scrollDetector.OnScroll += OnScroll;
        _scrollDetector.OnScrollEnd += OnScrollEnd;

        // Both snap events share one handler, which reads both flags itself.
        Singleton<ViewsManager>.Instance.OnDashboardScrollSnapActive += OnScrollSnapActive;
        Singleton<ViewsManager>.Instance.OnDownwardScrollSnapActive += OnScrollSnapActive;
    }

    protected void Start()
    {
        //флоат не передать, клонируем сначала cellSize, чтоб не обнулить данные
        Vector2 size = _gridLayoutGroup.cellSize;
        size.x = _canvasRectTransform.rect.width;
        // Makes each cell as wide as the canvas, so one table fills one page.
        _gridLayoutGroup.cellSize = size;
    }

    protected void OnDestroy()
    {
        _scrollDetector.OnSwipe -= OnSwipe;
        _scrollDetector.OnScroll -= OnScroll;
        _scrollDetector.OnScrollEnd -= OnScrollEnd;
        if (Singleton<ViewsManager>.Instance != null)
        {
            Singleton<ViewsManager>.Instance.OnDashboardScrollSnapActive -= OnScrollSnapActive;
            Singleton<ViewsManager>.Instance.OnDownwardScrollSnapActive -= OnScrollSnapActive;
        }
    }

    /// <summary>
    /// The argument is ignored; the detector is enabled only when neither scroll snap is active,
    /// whichever event fired.
    /// </summary>
    private void OnScrollSnapActive(bool active)
    {
        //enable только если scrollsnap уже можно скроллить
        _scrollDetector.enabled = !Singleton<ViewsManager>.Instance.IsDashboardScrollSnapActive &&
            !Singleton<ViewsManager>.Instance.IsDownwardScrollSnapActive;
    }

    private void OnScroll(Direction direction, float scroll)
    {
        // учитываем настройки каноса
        float scaleFactor = 1f / _canvasRectTransform.localScale.x;
        // масштаб смещения относительно смещения пальца.
        float scrollOffset = scroll * scaleFactor;
        HorizontalLayoutGroup list = _horizontalOnePageListPanel.HorizontalLayoutGroup;

        RectOffset padding = list.padding;
        // For example, canvas scale 0.5 and scroll 10.6 give an offset of 21.2, which the int cast
        // truncates to 21 before adding it to the padding.
        padding.left += (int)scrollOffset;
        list.padding = padding;

        //пересчитать позиции
        list.enabled = false;
        list.enabled = true;
    }

    private void OnScrollEnd(Direction direction)
    {
        // делаем свое позиционирование вместо снапа 
        HorizontalLayoutGroup list = _horizontalOnePageListPanel.HorizontalLayoutGroup;
        float xOffset = list.padding.left;
        // One page is one cell width.
        float moveDistance = _horizontalOnePageListPanel.CellWidth;
        // рассчитываем положение позиции таблицы без смещения
        float to = -_horizontalOnePageListPanel.CurrentPage * moveDistance;
        // разница между текущим положением и измененным таблицы
        float diff = xOffset - to;

        // For example, with cell width 1000 and threshold 0.3, page 2 rests at -2000; padding
        // -1650 gives diff 350, which is at least 300, so the list swipes right to the previous
        // table.
        if (Mathf.Abs(diff) >= _swipeThreshold * moveDistance)
        {
            if (diff > 0 && CanSwipeRight())
            {
                OnSwipe(Direction.RIGHT);
                return;
            }
            else if (diff < 0 && CanSwipeLeft())
            {
                OnSwipe(Direction.LEFT);
                return;
            }
        }

        // A short drag, or a swipe with no neighbour in that direction, re-forces the current
        // page.
        UpdatePage();
    }

    private void OnSwipe(Direction direction)
    {
        // Left moves to the next table and right to the previous one, only through TableManager's
        // index; at either end the current page is re-forced.
        if (direction == Direction.LEFT && CanSwipeLeft())
        {
            Singleton<TableManager>.Instance.CurrentTableIndex++;
        }
        else if (direction == Direction.RIGHT && CanSwipeRight())
        {
            Singleton<TableManager>.Instance.CurrentTableIndex--;
        }
        else
        {
            UpdatePage();
        }
    }

    private void UpdatePage()
    {
        // Pages are matched by GID, and a GID with no view leaves the page unchanged.
        int index = _views.FindIndex(x => x.Model.TableGID.Value == _currentTableGID);
        if (index >= 0)
        {
            _horizontalOnePageListPanel.ForceCurrentPage = index;
        }
    }

    private bool CanSwipeRight()
    {
        // Allowed only when the current table is not the first; an unknown GID gives -1, which
        // blocks it.
        return _views.FindIndex(x => x.Model.TableGID.Value == _currentTableGID) > 0;
    }

    private bool CanSwipeLeft()
    {
        // Allowed while the current table is not the last view.
        return _views.FindIndex(x => x.Model.TableGID.Value == _currentTableGID) < _views.Count - 1;
    }
}
