using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Checks that the portal host answers before start-up goes on. A failed check is tried again a
/// few times; then the connection error view is shown, whose Refresh button checks again.
/// </summary>
public class NetworkAvailabilityChecker : Singleton<NetworkAvailabilityChecker>
{
    private const int ATTEMPTS = 3;
    private const float RETRY_DELAY = 1f;

    private Coroutine _check;

    /// <summary>
    /// Calls onAvailable once the host has answered an HTTP request, whatever its status; a
    /// check already running is replaced.
    /// </summary>
    public void CheckNetworkAvailability(string xmlHost, Action onAvailable)
    {
        if (_check != null)
        {
            StopCoroutine(_check);
        }
        _check = StartCoroutine(CheckRoutine(xmlHost, onAvailable));
    }

    private IEnumerator CheckRoutine(string xmlHost, Action onAvailable)
    {
        string error = null;
        for (int attempt = 0; attempt < ATTEMPTS; attempt++)
        {
            if (attempt > 0)
            {
                yield return new WaitForSeconds(RETRY_DELAY);
            }

            Debug.Log("NetworkAvailabilityChecker: checking " + xmlHost);
            WWW request = new WWW(xmlHost);
            yield return request;

            error = request.error;
            if (HostAnswered(error))
            {
                Debug.Log("NetworkAvailabilityChecker: " + xmlHost + " answers");
                _check = null;
                if (onAvailable != null)
                {
                    onAvailable();
                }
                yield break;
            }
        }

        _check = null;
        Debug.LogWarning("NetworkAvailabilityChecker: " + xmlHost + " does not answer: " + error);
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowConnectionErrorView(
            LocalizationManager.GetText("IDS_MOBILE_UNABLE_CONNECT"),
            () => CheckNetworkAvailability(xmlHost, onAvailable));
    }

    /// <summary>
    /// No error, or an HTTP status error ("404 Not Found"): either way the host is reachable.
    /// </summary>
    private static bool HostAnswered(string error)
    {
        return string.IsNullOrEmpty(error) || Regex.IsMatch(error, @"^\d{3}\b");
    }
}
