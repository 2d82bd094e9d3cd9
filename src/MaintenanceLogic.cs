/*
 * Checks the server maintenance feed once per call and reports back through two callbacks held in
 * static fields. CheckMaintenance stores the callbacks and then requests the feed asynchronously.
 * The result calls onSuccess when there is no error and no maintenance; otherwise it shows a
 * maintenance view whose action runs onRetry. Each call replaces the stored callbacks, so any
 * result uses the latest pair.
 */
using System;

/// <summary>
///     Класс с логикой ожидания завершения обслуживания на сервере.
/// </summary>
public static class MaintenanceLogic
{
    private static Action _onSuccess;
    private static Action _onRetry;


    public static void CheckMaintenance(string xmlHost, int gameNumber, Action onSuccess, Action onRetry)
    {
        _onSuccess = onSuccess;
        _onRetry = onRetry;

        var maintenanceFeed = new MaintenanceFeed(xmlHost, gameNumber);
        maintenanceFeed.RequestFeedDataAsync(info => OnMaintenanceFeedResult(info));
    }

    private static void OnMaintenanceFeedResult(MaintenanceInfo info)
    {
        // The error is checked before InProgress, so a failed request shows the retry text even if
        // InProgress is set.
        if (info.Error != null)
        {
            ShowRetryWindow(info.Error);
        }
        else if (info.InProgress)
        {
            ShowMaintenanceWindow(info.End);
        }
        else
        {
            _onSuccess();
        }
    }

    private static void ShowRetryWindow(string error)
    {
        string errorMessage = LocalizationManager.GetText("IDS_MOBILE_INCORRECT_MAINTENANCE") + " " + error;
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowMaintenanceView(errorMessage, _onRetry);
    }

    private static void ShowMaintenanceWindow(long maintenanceEnd)
    {
        string errorMessage =
            string.Format(LocalizationManager.GetText("IDS_MOBILE_MAINTENANCE_IN_PROGRESS"),
                TimeUtils.ConvertTimestampToLocalDateTime(maintenanceEnd));
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowMaintenanceView(errorMessage, _onRetry);
    }
}
