/*
 * Reference-counts requests to show the connection loader window. The first show creates and
 * displays it. It is hidden one second after the count returns to zero.
 */
using System.Collections;
using UnityEngine;

public class ConnectionLoaderService : Singleton<ConnectionLoaderService>
{
    private static bool _connectionLoaderVisible = false;
    private static ConnectionLoaderView _view;
    private static int _viewCounter;

    public static void ShowConnectionLoader()
    {
        _viewCounter++;
        // Stopping the coroutines cancels a pending delayed hide, so a show that arrives within
        // that second keeps the existing window.
        Singleton<ConnectionLoaderService>.Instance.StopAllCoroutines();
        if (!_connectionLoaderVisible)
        {
            _view = Singleton<WindowViewFactory>.Instance.CreateConnectionLoader() as ConnectionLoaderView;
            Singleton<WindowsManager>.Instance.ShowWindow(_view);
            _connectionLoaderVisible = true;
        }
    }

    public static void HideConnectionLoader()
    {
        // Extra hides do not push the count below zero.
        if (_viewCounter > 0)
        {
            _viewCounter--;
        }

        if (_connectionLoaderVisible && _viewCounter == 0)
        {
            Singleton<ConnectionLoaderService>.Instance.StopAllCoroutines();
            Singleton<ConnectionLoaderService>.Instance.StartCoroutine(HideConnectionLoaderCoroutine());
        }
    }

    private static IEnumerator HideConnectionLoaderCoroutine()
    {
        yield return new WaitForSeconds(1);
        Singleton<WindowsManager>.Instance.CloseWindow(_view);
        _connectionLoaderVisible = false;
    }
}
