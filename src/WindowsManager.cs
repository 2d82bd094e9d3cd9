/*
 * Keeps priority-ordered windows and shows only the top one above a shared overlay. Windows are
 * either global or local, and local ones sit in per-context lists keyed by a context ID such as a
 * table GID. The top window is the last global window if there is one; otherwise it is the last
 * window of the current context while local windows are enabled. Changes run as a chain of
 * animation callbacks: ShowCurrentWindow hides the current window or fades the overlay in, then
 * ShowTopWindow shows the new top and calls back into ShowCurrentWindow, until the current window
 * is the top one. _windowIsAnimate lets only one chain run, and requests made meanwhile are picked
 * up when it re-checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Менеджер окон.
/// </summary>
public class WindowsManager : Singleton<WindowsManager>
{
    public delegate void ShowNewWindow();

    /// <summary>
    /// Sorted ascending by GetPriority, so Last() has the highest priority. OrderBy is stable, so
    /// among equal priorities the latest added window is on top.
    /// </summary>
    private List<IWindow> _globalWindowsList = new List<IWindow>();
    /// <summary>
    /// Local windows per context ID, each list sorted the same way; a context whose list empties in
    /// RemoveWindowFromList loses its key.
    /// </summary>
    private readonly Dictionary<string, List<IWindow>> _localWindowsList = new Dictionary<string, List<IWindow>>();

    [SerializeField]
    private Transform _viewContainer;
    [SerializeField]
    private OverlayController _overlay;
    [SerializeField]
    private GameObject _backButton;

    /// <summary>
    /// Invoked just before the overlay fades in while no window is current.
    /// </summary>
    public ShowNewWindow OnShowNewWindow;
    
    /// <summary>
    /// The window currently shown; it is compared with GetTopWindow to decide whether a transition
    /// is needed.
    /// </summary>
    private IWindow _currentWindow;
    private string _currentContextID = "CONTEXT_DASHBOARD";
    /// <summary>
    /// True while a hide/show chain is running; the public entry points start ShowCurrentWindow
    /// only while it is false.
    /// </summary>
    private bool _windowIsAnimate;
    private bool _localWindowActive = true;

    public bool IsWindowActive
    {
        get { return (GetTopWindow() != null); }
    }

    public void Awake()
    {
        _overlay.gameObject.SetActive(true);
    }

    public void ShowWindow(IWindow window)
    {
        AddWindowToList(window);
        AddWindowToContent(window);
    }

    public void ShowWindow(IWindow window, string contextID)
    {
        AddWindowToList(window, contextID);
        AddWindowToContent(window);
    }

    public string GetCurrentContextID()
    {
        return _currentContextID;
    }

    void AddWindowToContent(IWindow window)
    {
        // The window is parented under the container at once, but it is shown only through the
        // transition chain.
        window.SetParent(_viewContainer.transform);

        // If a chain is already running, the new window is picked up when that chain reaches
        // ShowCurrentWindow again.
        if (!_windowIsAnimate)
        {
            _windowIsAnimate = true;
            ShowCurrentWindow();
        }
    }

    public void BackButtonClicked()
    {
        if (_currentWindow != null)
        {
            _currentWindow.OnBackAction();
        }
    }

    public void CloseWindow()
    {
        CloseWindow(_currentWindow);
    }

    public void CloseWindow(IWindow window)
    {
        // Removed from its list first, so GetTopWindow no longer returns it.
        RemoveWindowFromList(window);

        if (_currentWindow == window)
        {
            // The current window is hidden, ShowTopWindow then shows the next top, and only after
            // that is this window destroyed. Overlay clicks and the back button stay off during
            // the hide.
            window.Hide(() =>
            {
                ShowTopWindow();
                window.Destroy();
            });

            _windowIsAnimate = true;
            _overlay.SetClickable(false);
            _backButton.SetActive(false);
        }
        else
        {
            // A window that isn't current is destroyed at once, with no animation.
            window.Destroy();
        }
    }

    public void CloseWindowWithType(Type type, string tableGID)
    {
        IWindow foundWindow = FindWindowOfType(type, tableGID);
        if (foundWindow != null)
        {
            CloseWindow(foundWindow);
        }
    }

    /// <summary>
    /// Searches only this context's list and matches the exact runtime type, so subclasses don't
    /// match; the first match from the low-priority end is returned.
    /// </summary>
    IWindow FindWindowOfType(Type type, string tableGID)
    {
        if (!_localWindowsList.ContainsKey(tableGID))
        {
            return null;
        }

        foreach (var window in _localWindowsList[tableGID])
        {
            if (window.GetType() == type)
            {
                return window;
            }
        }
        return null;
    }

    /// <summary>
    /// Destroys every window of the context without animation and without changing _currentWindow,
    /// then removes the context.
    /// </summary>
    public void RemoveContext(string contextID)
    {
        if (!_localWindowsList.ContainsKey(contextID))
        {
            return;
        }

        foreach (var window in _localWindowsList[contextID])
        {
            window.Destroy();
        }

        _localWindowsList.Remove(contextID);
    }

    public void SwitchContext(string contextID)
    {
        // Null or empty IDs are ignored. Otherwise the new context's top window is shown through
        // the usual chain.
        if (!string.IsNullOrEmpty(contextID))
        {
            _currentContextID = contextID;

            if (!_windowIsAnimate)
            {
                _windowIsAnimate = true;
                ShowCurrentWindow();
            }
        }
    }

    public void SetLocalWindowsActive(bool value)
    {
        _localWindowActive = value;

        // As in AddWindowToContent, a running transition picks the change up when it ends.
        if (!_windowIsAnimate)
        {
            _windowIsAnimate = true;
            ShowCurrentWindow();
        }
    }

    private void AddWindowToList(IWindow window)
    {
        _globalWindowsList.Add(window);
        // The whole list is re-sorted after every add.
        _globalWindowsList = _globalWindowsList.OrderBy(w => w.GetPriority()).ToList();
    }

    private void AddWindowToList(IWindow window, string contextID)
    {
        if (!_localWindowsList.ContainsKey(contextID))
        {
            _localWindowsList.Add(contextID, new List<IWindow>());
        }

        _localWindowsList[contextID].Add(window);
        _localWindowsList[contextID] = _localWindowsList[contextID].OrderBy(w => w.GetPriority()).ToList();
    }

    /// <summary>
    /// Checks the global list first, then the first local context holding the window.
    /// </summary>
    private void RemoveWindowFromList(IWindow window)
    {
        if (_globalWindowsList.Contains(window))
        {
            _globalWindowsList.Remove(window);
            _globalWindowsList = _globalWindowsList.OrderBy(w => w.GetPriority()).ToList();
        }
        else
        {
            foreach (var contextID in _localWindowsList.Keys)
            {
                if (_localWindowsList[contextID].Contains(window))
                {
                    _localWindowsList[contextID].Remove(window);
                    if (_localWindowsList[contextID].Count == 0)
                    {
                        _localWindowsList.Remove(contextID);
                    }
                    // Leaving the loop right after changing the dictionary avoids enumerating it
                    // again after the modification.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Makes the top window current and shows it with ShowCurrentWindow as the callback, so the top
    /// is re-checked after the show. Overlay clickability and the back button follow the window's
    /// flags. With no window left, the overlay fades out instead.
    /// </summary>
    private void ShowTopWindow()
    {
        _currentWindow = GetTopWindow();
        if (_currentWindow != null)
        {
            _currentWindow.Show(ShowCurrentWindow);
            _overlay.SetClickable(_currentWindow.GetActiveOverlay());
            _backButton.SetActive(_currentWindow.GetActiveBackButton());
        }
        else
        {
            _overlay.Hide(ShowCurrentWindow);            
        }
    }

    /// <summary>
    /// Завершили анимацию скрытия предыдущего окна. Отображаем верхнее окно и скрываем нижние
    /// </summary>
    private void ShowCurrentWindow()
    {
        IWindow window = GetTopWindow();
        // The chain ends here, clearing _windowIsAnimate, once the shown window already is the top
        // one.
        if (_currentWindow == window)
        {
            _windowIsAnimate = false;
            return;
        }

        if (_currentWindow != null)
        {
            // A different top exists, so the current window is hidden first and ShowTopWindow then
            // shows the new top.
            _currentWindow.Hide(ShowTopWindow);
        }
        else
        {
			if (OnShowNewWindow != null)
			{
				OnShowNewWindow();
			}
			
            // Nothing is shown yet, so the overlay fades in first and then the top window is
            // shown.
            _overlay.Show(ShowTopWindow);
        }
    }

    /// <summary>
    /// Global windows always take precedence. Local windows count only for the current context and
    /// only while enabled through SetLocalWindowsActive.
    /// </summary>
    private IWindow GetTopWindow()
    {
        if (_globalWindowsList.Count > 0)
        {
            return _globalWindowsList.Last();
        }
        else if (_localWindowsList.ContainsKey(_currentContextID) &&
            _localWindowsList[_currentContextID].Count > 0 &&
            _localWindowActive)
        {
            return _localWindowsList[_currentContextID].Last();
        }
        return null;
    }
}
