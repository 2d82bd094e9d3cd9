/*
 * Lays out linked SwipeableView panels inside one content RectTransform and slides that content so
 * that one panel fills the screen. Drag events from ScrollDetector shift the content live, and
 * swipes, scroll ends, the back button and GoToView calls tween it with DOTween either to a
 * neighbour or back to the current view. Views are linked left, right and below. Views with
 * nothing below are roots, and a hidden "None" view is the destination when backing out of a root.
 * Call AddView for each panel, then Initialize once. _currentView, _nextView and _duringAnimation
 * are shared by every path, and CanMove blocks new moves while a tween runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;


public class ScrollSnap : MonoBehaviour
{
    // CONSTANTS
    private const int DEFAULT_CELL_MARGIN = 40;
    /// <summary>
    /// Seconds for the content tween. Passing immediately makes MoveToCurrentView and
    /// MoveToNextView use 0 instead.
    /// </summary>
    private const float CHANGE_SCREEN_ANIMATION_DURATION = 0.15f; /// Time it takes to travel to next view
    /// <summary>
    /// OnScrollEnd compares this with the current view's offset from screen centre, as a fraction
    /// of the screen. A view dragged 40% of the width left gives 0.4, which exceeds 0.33 and
    /// commits the change.
    /// </summary>
    private const float CHANGE_SCREEN_PERCENTAGE_THRESHOLD = 0.33f; /// How far along do you have to drag to change screen
    private const float BACK_BUTTON_FADE_DURATION = 0.125f;

    /// <summary>
    /// Item size in canvas units. GetOffset and GetSpacing use it to place neighbours one item plus
    /// spacing away.
    /// </summary>
    [SerializeField] private float _itemWidth;
    [SerializeField] private float _itemHeight;
    [SerializeField] private Canvas _scrollCanvas; // Parent canvas to all views (can have scaler that affects every one)
    /// <summary>
    /// Its localScale.x converts screen pixels to canvas units in OnScroll, and GetSpacing reads
    /// its rect size.
    /// </summary>
    [SerializeField] private RectTransform _scrollCanvasRectTransform;

    /// <summary>
    /// AddView and SetNextView write child localPositions directly, which a layout group would
    /// override.
    /// </summary>
    [SerializeField] private RectTransform _content; // Parent for all views, do not set any layout group component on this
    [SerializeField] private ScrollDetector _scrollDetector; // Component used for detecting dragging and swiping
    [SerializeField] private Image _fade;
    [SerializeField] private Button _backButton;
    [SerializeField] private CanvasGroup _backButtonCanvasGroup;
    /// Back button mask (uses alpha hit test minimum threshold)
    /// So that i doesn't interfere with swiping detection
    [SerializeField] private Image _backButtonMaskImage;

    /// <summary>
    /// The view filling the screen. Most navigation dereferences it, so it must be set by
    /// Initialize or GoToView first.
    /// </summary>
    private SwipeableView _currentView;
    /// <summary>
    /// The single neighbour that is activated and positioned beside the current view during a drag
    /// or tween. All other views stay inactive.
    /// </summary>
    private SwipeableView _nextView;
    /// <summary>
    /// Created by AddNoneView. It is never added to _roots.
    /// </summary>
    private SwipeableView _noneView;

    /// <summary>
    /// Raised as soon as a tween toward the none view is created, before it completes.
    /// </summary>
    public Action OnMoveToNoneView;
    /// <summary>
    /// Raised from SetCurrentView on every change of current view, including the first one in
    /// Initialize.
    /// </summary>
    public Action OnMoveToNextView;
    /// <summary>
    /// Set when a content tween starts and cleared in its OnComplete. While it is true, CanMove
    /// rejects drags, swipes and GoToView calls.
    /// </summary>
    private bool _duringAnimation;
    /// <summary>
    /// Decides whether a root can be left downward into the none view. It also controls back button
    /// visibility and drag detection on the depth axis.
    /// </summary>
    private bool _canBackFromRootView;

    public bool DuringAnimation
    {
        get { return _duringAnimation; }
    }

    /// All view instances
    private List<SwipeableView> _viewInstances = new List<SwipeableView>();

    /// All roots
    private List<SwipeableView> _roots = new List<SwipeableView>();

    /// <summary>
    /// Global switch that UpdateScrollDetection ANDs with each view's own HorizontalSwipeEnabled.
    /// </summary>
    private bool _horizontalSwipeEnabled = true;
    /// <summary>
    /// HORIZONTAL puts siblings on left/right and depth on down. VERTICAL puts siblings on up/down
    /// and depth on right.
    /// </summary>
    private ScrollDirection _primaryDirection = ScrollDirection.HORIZONTAL;

    /// Fade
    public bool UseFade { set { if (_fade != null) _fade.gameObject.SetActive(value); } }

    /// <summary>
    /// Writing it immediately re-evaluates the back button and the detector axes for the current
    /// view.
    /// </summary>
    public bool CanBackFromRootView
    {
        get { return _canBackFromRootView; }
        set
        {
            _canBackFromRootView = value;
            UpdateBackButtonForView(_currentView);
            UpdateScrollDetection();
        }
    }

    /// <summary>
    /// Write-only. The new value takes effect on the detector at once.
    /// </summary>
    public bool HorizontalSwipeEnabled
    {
        set
        {
            _horizontalSwipeEnabled = value;
            UpdateScrollDetection();
        }
    }

    /// <summary>
    /// Changing it swaps which detector axis is treated as the sibling axis and which as the depth
    /// axis.
    /// </summary>
    public ScrollDirection PrimaryDirection
    {
        get { return _primaryDirection; }
        set
        {
            _primaryDirection = value;
            UpdateScrollDetection();
        }
    }

    /// Send Analytics
    [HideInInspector]public bool SendAnalytics = true;

    public SwipeableView GetCurrentView() {
        return _currentView;
    }

    /// <summary>
    /// Follows ViewBelow links until a view has none. _currentView must be non-null.
    /// </summary>
    public SwipeableView GetRootCurrentView()
    {
        SwipeableView currentViewRoot = _currentView;
        while(currentViewRoot.ViewBelow != null)
        {
            currentViewRoot = currentViewRoot.ViewBelow;
        }
        return currentViewRoot;
    }

    /// <summary>
    /// A view is a root when nothing is linked below it. This returns false before any view is
    /// current.
    /// </summary>
    public bool IsCurrentViewRoot() {
        return _currentView != null && _currentView.ViewBelow == null;
    }

    /// Called once before displaying anything
    public void Initialize()
    {
        /// Force use
        if (_backButtonMaskImage != null)
        {
            _backButtonMaskImage.alphaHitTestMinimumThreshold = 0.95f;
        }

        /// Init button
        if (_backButton != null)
        {
            // Removed again in OnDestroy.
            _backButton.onClick.AddListener(GoBack);
        }

        // Setup scroll detection
        _scrollDetector.OnScroll += OnScroll;
        // _scrollDetector must be assigned. Calling Initialize twice would subscribe every handler
        // twice.
        _scrollDetector.OnScrollEnd += OnScrollEnd;
        _scrollDetector.OnSwipe += OnSwipe;

        // Set first view as current
        if (_viewInstances.Count > 0)
        {
            // The first view added becomes current. AddView left it inactive at localPosition
            // zero, so it is shown at the content origin.
            SetCurrentView(_viewInstances[0]);
            _currentView.gameObject.SetActive(true);
        }

        // Add none view
        AddNoneView();
    }

    private void Awake()
    {
        // Keeps the back button object active so that visibility is driven only by the canvas
        // group's alpha and raycast blocking.
        if (_backButtonCanvasGroup != null && _backButtonCanvasGroup.gameObject != null)
        {
            _backButtonCanvasGroup.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns early for the same view so callbacks don't repeat. Order: notify the old view,
    /// switch, update the detector, raise OnMoveToNextView, then notify the new view. The old view
    /// gets OnMove(false) only when its OnHide is also set.
    /// </summary>
    private void SetCurrentView(SwipeableView view)
    {
        if (_currentView == view)
        {
            return;
        }

        // Hide old current view
        if (_currentView != null && _currentView.OnHide != null)
        {
            if (_currentView.OnHide != null)
            {
                _currentView.OnHide();
            }

            if (_currentView.OnMove != null)
            {
                _currentView.OnMove(false);
            }
        }

        _currentView = view;

        UpdateScrollDetection();

        if (OnMoveToNextView != null)
            OnMoveToNextView();

        // Show new current view
        if (_currentView != null)
        {
            if (_currentView.OnShow != null)
            {
                _currentView.OnShow();
            }

            if (_currentView.OnMove != null)
            {
                _currentView.OnMove(false);
            }
        }
    }

    /// <summary>
    /// Sibling-axis detection needs both swipe flags. Depth-axis detection is off only on a root
    /// while CanBackFromRootView is false, e.g. on a root with the flag false a downward drag is
    /// ignored. With no current view the depth axis stays on.
    /// </summary>
    private void UpdateScrollDetection()
    {
        var horizontalDetection = _horizontalSwipeEnabled;
        var verticalDetection = true;
        if (_currentView != null)
        {
            horizontalDetection = _currentView.HorizontalSwipeEnabled && _horizontalSwipeEnabled;
            verticalDetection = _canBackFromRootView || !_roots.Contains(_currentView);
        }

        if (_primaryDirection == ScrollDirection.HORIZONTAL)
        {
            _scrollDetector.HorizontalDetection = horizontalDetection;
            _scrollDetector.VerticalDetection = verticalDetection;
        }
        else
        {
            _scrollDetector.VerticalDetection = horizontalDetection;
            _scrollDetector.HorizontalDetection = verticalDetection;
        }
    }

    // Adding views
    public void AddView(SwipeableView view, SwipeableView left = null, SwipeableView right = null, SwipeableView below = null)
    {
        // Parents the view to _content and resets its position and scale. SetNextView later places
        // it relative to the current view. Adding the same view twice adds duplicate list entries.
        var instanceRectTransform = view.GetComponent<RectTransform>();
        instanceRectTransform.SetParent(_content);
        instanceRectTransform.localPosition = Vector3.zero;
        instanceRectTransform.localScale = Vector3.one;

        view.gameObject.SetActive(false);

        _viewInstances.Add(view);

        view.ViewOnLeft = left;
        view.ViewOnRight = right;
        view.ViewBelow = below;

        // Views added with nothing below form the top-level row that PreviousRootCount and GetRoot
        // walk.
        if (below == null)
        {
            _roots.Add(view);
        }
    }

    public void GoToViewImmediately(SwipeableView view)
    {
        GoToView(view, immediately: true);
    }

    /// <summary>
    /// The direction is in screen terms and is resolved through GetView. If there is no neighbour,
    /// or it has CanShow false, _nextView stays null and the content snaps back to the current
    /// view.
    /// </summary>
    public void GoToView(Direction direction)
    {
        if (!CanMove())
        {
            return;
        }

        SetNextView(GetView(direction), direction);

        if (_nextView != null)
        {
            MoveToNextView();
        }
        else
        {
            MoveToCurrentView();
        }
    }

    /// <summary>
    /// Goes to the view below, or to the none view from a root. This does not check
    /// CanBackFromRootView itself; at such roots the back button's canvas group stops taking
    /// clicks.
    /// </summary>
    public void GoBack()
    {
        if(!CanMove())
        {
            return;
        }

        GoToView(_currentView.ViewBelow == null ? _noneView : _currentView.ViewBelow);
    }

    /// Simulate swipe and scroll events to move from current view to destination.
    public void GoToView(SwipeableView view, bool forceDownward = false, bool forceHideCurrentView = false, bool immediately = false)
    {
        // A no-op during animation, for null, or for the current view unless forceDownward is set.
        // forceDownward lets the current view be re-entered from below.
        if (!CanMove() || view == null || (view == _currentView && !forceDownward))
        {
            return;
        }

        if (forceHideCurrentView)
        {
            _currentView.gameObject.SetActive(false);
        }

        // Placement sides for the target: hDir to the left, rhDir to the right, vDir below, rvDir
        // above. In VERTICAL mode they rotate to match GetView's mapping.
        Direction hDir = Direction.LEFT;
        Direction rhDir = Direction.RIGHT;
        Direction vDir = Direction.DOWN;
        Direction rvDir = Direction.UP;

        if (_primaryDirection == ScrollDirection.VERTICAL)
        {
            hDir = Direction.UP;
            rhDir = Direction.DOWN;
            vDir = Direction.LEFT;
            rvDir = Direction.RIGHT;
        }

        // The origin name falls back to the dashboard ScrollSnap's current ViewName in dashboard
        // mode, otherwise "table". The destination uses the target's ViewName with the same
        // fallback.
        if(SendAnalytics) {
            string viewNameOrigin = !string.IsNullOrEmpty(ViewsManager.Instance.GetCurrentViewName())
            ? ViewsManager.Instance.GetCurrentViewName() :
            (ViewsManager.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD ? ViewsManager.Instance.GetDashboardScrollSnap().GetCurrentView().ViewName : "table");
            string viewNameDestiny = !string.IsNullOrEmpty(view.ViewName)
            ? view.ViewName :
            (ViewsManager.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD ? ViewsManager.Instance.GetDashboardScrollSnap().GetCurrentView().ViewName : "table");

            AnalyticsManager.Instance.Send(EFMobile.Instance.CreateLobbyEvent(viewNameOrigin, viewNameDestiny));
        }
        

        // The none view is placed on the depth side (down, or right in VERTICAL mode) before the
        // tween.
        if (view == _noneView)
        {
            SetNextView(view, vDir);
            MoveToNextView(immediately);
        }
        else
        {
            // Different roots mean different top-level columns. Their order is compared by
            // counting roots to the left, e.g. current root 1 and target root 3 gives 1 < 3, so
            // the target is placed right.
            var currRoot = GetRoot(_currentView);
            var newRoot = GetRoot(view);
            bool equalRoots = currRoot == newRoot;

            if (!equalRoots)
            {
                var currRootPrevCount = PreviousRootCount(currRoot);
                var newRootPrevCount = PreviousRootCount(newRoot);
                SetNextView(view, forceDownward ? rvDir : currRootPrevCount < newRootPrevCount ? rhDir : hDir);

                MoveToNextView(immediately);
            }
            else
            {
                // Within one column, a target found anywhere below the current view is placed
                // below. A deeper target, or any forced move, is placed above.
                SetNextView(view, forceDownward ? rvDir : (IsChildOf(_currentView, view) ? vDir : rvDir));
                MoveToNextView(immediately);
            }
        }
    }

    /// <summary>
    /// Counts ViewOnLeft links from the given root, e.g. A←B←C gives 2 for C and 0 for A.
    /// </summary>
    private int PreviousRootCount(SwipeableView root)
    {
        var count = 0;
        root = root.ViewOnLeft;
        while(root != null)
        {
            count++;
            root = root.ViewOnLeft;
        }
        return count;
    }

    /// <summary>
    /// Mirrors Initialize's subscriptions. Unsubscribing a handler that was never added has no
    /// effect.
    /// </summary>
    private void OnDestroy()
    {
        /// Remove button listener
        if (_backButton != null)
        {
            _backButton.onClick.RemoveListener(GoBack);
        }

        // Remove scroll detection
        _scrollDetector.OnScroll -= OnScroll;
        _scrollDetector.OnScrollEnd -= OnScrollEnd;
        _scrollDetector.OnSwipe -= OnSwipe;
    }

    private void OnEnable()
    {
        UpdateBackButtonForView(_currentView);
    }

    /// <summary>
    /// Hides the back button and makes it non-clickable while this component is disabled.
    /// </summary>
    private void OnDisable()
    {
        SetCanvasGroupState(enable: false);
    }

    /// Used for during swipe to draw in the padding between views
    private void AddNoneView()
    {
        // An empty panel with CanShow true, horizontal swipe off and no links. It sits in
        // _viewInstances but not in _roots, so IsCurrentViewRoot is true there and the back button
        // is hidden.
        var noneGameObject = new GameObject("None");
        noneGameObject.AddComponent<RectTransform>();
        var swipeableView = noneGameObject.AddComponent<SwipeableView>();
        swipeableView.CanShow = true;
        swipeableView.HorizontalSwipeEnabled = false;

        var instanceRectTransform = swipeableView.GetComponent<RectTransform>();
        instanceRectTransform.SetParent(_content);
        instanceRectTransform.localPosition = Vector3.zero;
        instanceRectTransform.localScale = Vector3.one;

        swipeableView.gameObject.SetActive(false);

        _viewInstances.Add(swipeableView);

        _noneView = swipeableView;
    }

    /// <summary>
    /// The direction is reversed because swiping left reveals the view on the right. Vertical
    /// swipes always pass this check, while horizontal ones need the global flag; &amp;&amp; binds
    /// before ||.
    /// </summary>
    private void OnSwipe(Direction swipeDirection)
    {
        if (enabled && (swipeDirection.IsVertical() || swipeDirection.IsHorizontal() && _horizontalSwipeEnabled))
        {
            GoToView(swipeDirection.Reverse());
        }
    }

    /// <summary>
    /// Moves the content by the clamped drag delta. Scroll is in pixels and is divided by the
    /// canvas scale, e.g. 100 px at scale 2 becomes 50 units.
    /// </summary>
    private void OnScroll(Direction direction, float scroll)
    {
        if (!CanMove() || !enabled)
        {
            return;
        }

        float scale = 1.0f / _scrollCanvasRectTransform.localScale.x;

        float scaledScroll = scroll * scale;
        float screenWidth = Screen.width * scale;
        float screenHeight = Screen.height * scale;

        /// Scroll delta
        float scrollDeltaX = direction.IsHorizontal() ? scaledScroll : 0;
        float scrollDeltaY = direction.IsVertical() ? scaledScroll : 0;


        /// Current position
        var intialPosition = _currentView.transform.position;
        // The current view's world position relative to screen centre, as a fraction of the
        // screen. This assumes world positions are screen pixels.
        var intialPivotPosition = new Vector2(intialPosition.x / Screen.width, intialPosition.y / Screen.height) - new Vector2(0.5f, 0.5f);

        /// This is used to determine which view to draw in the scroll (eg while dragging left)
        Direction nextViewDirection = Direction.NONE;

        // A view left of centre exposes its right neighbour; at exactly centre the left neighbour
        // is chosen. The neighbour flips once the view crosses centre.
        if (direction.IsHorizontal())
        {
            nextViewDirection = intialPivotPosition.x < 0 ? Direction.RIGHT : Direction.LEFT;
        }
        else if (direction.IsVertical())
        {
            nextViewDirection = intialPivotPosition.y < 0 ? Direction.UP : Direction.DOWN;
        }

        SetNextView(GetView(nextViewDirection), nextViewDirection);
        
        /// Current pivot position by screen size
        var currPivotScreen = intialPivotPosition;
        currPivotScreen.x = currPivotScreen.x * screenWidth;
        currPivotScreen.y = currPivotScreen.y * screenHeight;

        /// Calculate new scrolled position
        /// Limit positions
        var spacing = GetSpacing();
        // With no neighbour on the exposed side, the drag may overshoot only twice the horizontal
        // spacing, or half the vertical spacing.
        var maxWithSpacing = new Vector2(spacing.x * 2f, spacing.y * 0.5f);

        // Otherwise the view can travel up to three quarters of a screen, e.g. ±810 units on a
        // 1080-wide screen at scale 1.
        float minX = -screenWidth * 0.75f;
        float maxX = screenWidth * 0.75f;
        float minY = -screenHeight * 0.75f;
        float maxY = screenHeight * 0.75f;

        if (_nextView == null)
        {
            switch (nextViewDirection)
            {
                case Direction.RIGHT:
                    minX = -maxWithSpacing.x;
                    break;
                case Direction.LEFT:
                    maxX = maxWithSpacing.x;
                    break;
                case Direction.UP:
                    minY = -maxWithSpacing.y;
                    break;
                case Direction.DOWN:
                    maxY = maxWithSpacing.y;
                    break;
            }
        }

        var posWithDelta = new Vector2(Mathf.Clamp(currPivotScreen.x + scrollDeltaX, minX, maxX), Mathf.Clamp(currPivotScreen.y + scrollDeltaY, minY, maxY));

        var delta = posWithDelta - currPivotScreen;

        _content.localPosition += new Vector3(delta.x, delta.y, 0);

        if (_currentView != null && _currentView.OnMove != null)
        {
            // Reports free scrolling whenever a drag axis was resolved.
            _currentView.OnMove(nextViewDirection.IsHorizontal() || nextViewDirection.IsVertical());
        }
    }

    /// <summary>
    /// Only the offset along the swipe axis counts toward the threshold. Past it, the tween goes to
    /// the _nextView placed during OnScroll; with no such view, MoveToNextView falls back to
    /// snapping back.
    /// </summary>
    private void OnScrollEnd(Direction swipeDirection)
    {
        if (!CanMove() || !enabled)
        {
            return;
        }

        // Check scroll percentage
        var currentPosition = _currentView.transform.position;
        var scrollAmount = new Vector2(currentPosition.x / Screen.width, currentPosition.y / Screen.height) - new Vector2(0.5f, 0.5f);

        if (swipeDirection.IsHorizontal())
        {
            scrollAmount.y = 0;
        }
        else if (swipeDirection.IsVertical())
        {
            scrollAmount.x = 0;
        }

        if (_currentView != null && _currentView.OnMove != null)
        {
            _currentView.OnMove(false);
        }

        if (scrollAmount.magnitude > CHANGE_SCREEN_PERCENTAGE_THRESHOLD)
        {
            MoveToNextView();
        }
        else
        {
            MoveToCurrentView();
        }
    }

    /// Checks if it's in the middle of a animation
    private bool CanMove()
    {
        // False before Initialize has set a current view, and during any content tween.
        return !_duringAnimation && _currentView != null && _viewInstances.Count > 0;
    }

    /// How much spacing was added to current view component
    private Vector2 GetSpacing()
    {
        // Half the canvas space left around an item, plus the fixed cell margin. E.g. canvas 1080
        // and item 1000 give 40 + 40 = 80, so GetOffset puts neighbours 1080 apart.
        var widthMargin = 0.5f * (_scrollCanvasRectTransform.rect.size.x - _itemWidth);
        var heightMargin = 0.5f * (_scrollCanvasRectTransform.rect.size.y - _itemHeight);
        return new Vector2(widthMargin + DEFAULT_CELL_MARGIN, heightMargin + DEFAULT_CELL_MARGIN);
    }

    private Vector3 GetOffset(Direction direction)
    {
        var spacing = GetSpacing();
        var offsetX = 0f;
        var offsetY = 0f;
        switch (direction)
        {
            case Direction.LEFT:
                offsetX = -_itemWidth - spacing.x;
                break;
            case Direction.RIGHT:
                offsetX = _itemWidth + spacing.x;
                break;
            case Direction.DOWN:
                offsetY = -_itemHeight - spacing.y;
                break;
            case Direction.UP:
                offsetY = _itemHeight + spacing.y;
                break;
        }

        return new Vector3(offsetX, offsetY, 0);
    }

    /// <summary>
    /// Requesting the view already in _nextView keeps its position. Otherwise the previous
    /// neighbour is hidden and the new one is placed one offset from the current view's
    /// localPosition. A view with CanShow false yields no next view.
    /// </summary>
    private void SetNextView(SwipeableView view, Direction direction)
    {
        if (_nextView != view)
        {
            ResetNextView();

            if (view != null && view.CanShow)
            {
                _nextView = view;
                _nextView.transform.localPosition = _currentView.transform.localPosition + GetOffset(direction);
                _nextView.gameObject.SetActive(true);
            }
        }
    }

    // Get view depending on direction
    private SwipeableView GetView(Direction direction)
    {
        // Up never yields a view in horizontal mode, and left never does in vertical mode. The
        // depth direction returns ViewBelow, or the none view at a root when CanBackFromRootView
        // allows it.
        if (_primaryDirection == ScrollDirection.HORIZONTAL)
        {
            switch (direction)
            {
                case Direction.UP:
                    return null;
                case Direction.DOWN:
                    if (_currentView.ViewBelow != null)
                    {
                        return _currentView.ViewBelow;
                    }
                    else if (_canBackFromRootView)
                    {
                        return _noneView;
                    }
                    return null;
                case Direction.LEFT:
                    return _currentView.ViewOnLeft;
                case Direction.RIGHT:
                    return _currentView.ViewOnRight;
                default:
                    return null;
            }
        }
        else
        {
            switch (direction)
            {
                case Direction.UP:
                    return _currentView.ViewOnLeft;
                case Direction.DOWN:
                    return _currentView.ViewOnRight;
                case Direction.LEFT:
                    return null;
                case Direction.RIGHT:
                    if (_currentView.ViewBelow != null)
                    {
                        return _currentView.ViewBelow;
                    }
                    else if (_canBackFromRootView)
                    {
                        return _noneView;
                    }
                    return null;
                default:
                    return null;
            }
        }
    }
    #region Animation
    /// <summary>
    /// Kills any running content tween and moves the content to the negative of the current view's
    /// position, centring it. On completion the temporary neighbour is hidden.
    /// </summary>
    private void MoveToCurrentView(bool immediately = false)
    {
        if (_currentView != null)
        {
            _duringAnimation = true;

            _content.DOKill();
            _content.DOLocalMove(-_currentView.transform.localPosition, immediately ? 0 : CHANGE_SCREEN_ANIMATION_DURATION).OnComplete(() =>
            {
                ResetNextView();
                _duringAnimation = false;
                UpdateBackButtonForView(_currentView);
            });
        }
    }

    /// <summary>
    /// The back button switches to the destination's state when the tween starts. On completion the
    /// old current view is stored in _nextView so that ResetNextView deactivates it.
    /// </summary>
    private void MoveToNextView(bool immediately = false)
    {
        if (_nextView != null)
        {
            _duringAnimation = true;

            _content.DOKill();
            _content.DOLocalMove(-_nextView.transform.localPosition, immediately ? 0 : CHANGE_SCREEN_ANIMATION_DURATION).OnStart(() =>
            {
                UpdateBackButtonForView(_nextView);
            }).OnComplete(() =>
            {
                if (_nextView != null && _currentView != _nextView)
                {
                    var prevCurrentView = _currentView;
                    SetCurrentView(_nextView);
                    _nextView = prevCurrentView;
                    ResetNextView();
                }
                else
                {
                    _nextView = null;
                }
                _duringAnimation = false;
                UpdateBackButtonForView(_currentView);
            });

            if (_nextView == _noneView && OnMoveToNoneView != null)
            {
                OnMoveToNoneView();
            }
        }
        else
        {
            MoveToCurrentView(immediately);
        }
    }
    #endregion

    /// <summary>
    /// Deactivates the temporary neighbour so only the current view stays active between moves.
    /// </summary>
    private void ResetNextView()
    {
        if (_nextView != null)
        {
            _nextView.gameObject.SetActive(false);
            _nextView = null;
        }
    }

    /// <summary>
    /// Follows ViewBelow links to the root. After more than 20 steps it logs an error and returns
    /// the view reached so far.
    /// </summary>
    private SwipeableView GetRoot(SwipeableView view)
    {
        var stopIterations = 0;
        while (view.ViewBelow != null)
        {
            view = view.ViewBelow;
            stopIterations++;

            if (stopIterations > 20)
            {
                Debug.LogError("GetRoot => Possible loop in views hierarchy for object: " + view.name);
                return view;
            }
        }
        return view;
    }

    /// <summary>
    /// True when parent appears anywhere below view in its ViewBelow chain. The view itself does
    /// not count, and null gives false.
    /// </summary>
    private bool IsChildOf(SwipeableView view, SwipeableView parent)
    {
        var stopIterations = 0;
        while (view != null && view.ViewBelow != null)
        {
            if (view.ViewBelow == parent)
            {
                return true;
            }

            view = view.ViewBelow;
            stopIterations++;

            if(stopIterations > 20)
            {
                Debug.LogError("IsChildOf => Possible loop in views hierarchy for object: " + view.name);
            }
        }
        return false;
    }

    /// <summary>
    /// Visible on non-root views other than the none view, and on roots only when
    /// CanBackFromRootView is true. It is hidden when the view is null or the component is
    /// disabled.
    /// </summary>
    private void UpdateBackButtonForView(SwipeableView view)
    {
        if (_backButtonCanvasGroup != null)
        {
            if (view == null || !enabled)
            {
                SetCanvasGroupState(enable: false);
            }
            else
            {
                var isRootView = _roots.Contains(view);
                var active = (!isRootView && view != _noneView) || (isRootView && _canBackFromRootView);
                SetCanvasGroupState(enable: active);
            }
        }
    }

    /// <summary>
    /// Clicks are blocked from the start of each fade and re-enabled only after a fade to visible
    /// ends. Killing the previous fade lets the latest state win.
    /// </summary>
    private void SetCanvasGroupState(bool enable)
    {
        if (_backButtonCanvasGroup != null)
        {
            _backButtonCanvasGroup.DOKill();
            _backButtonCanvasGroup.DOFade(enable ? 1 : 0, BACK_BUTTON_FADE_DURATION).OnStart(() =>
            {
                _backButtonCanvasGroup.blocksRaycasts = false;
            }).OnComplete(() =>
            {
                _backButtonCanvasGroup.blocksRaycasts = enable;
            });
        }
    }
}
