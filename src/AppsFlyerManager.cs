/*
 * Builds attribution events for purchases, checkouts, VIP levels, hand starts and push
 * notifications and writes each one to the Unity log. Each entry is tagged with a per-install id
 * that is created once and then read back from PlayerPrefs.
 */
using System;
using UnityEngine;

/// <summary>
/// Install and revenue attribution. No attribution SDK is built in: the events the game reports
/// are written to the log.
/// </summary>
public class AppsFlyerManager : Singleton<AppsFlyerManager>
{
    private const string APPSFLYER_ID_KEY = "APPSFLYER_ID";

    private string _appsFlyerId;

    /// <summary>
    /// This install's id, made on first use and kept in PlayerPrefs: "&lt;ms since 1970&gt;-&lt;random&gt;".
    /// </summary>
    public string AppsFlyerId
    {
        get
        {
            // The id is loaded or made only while the cached field is empty; every later read
            // returns the cached string.
            if (string.IsNullOrEmpty(_appsFlyerId))
            {
                _appsFlyerId = PlayerPrefs.GetString(APPSFLYER_ID_KEY, string.Empty);
                if (string.IsNullOrEmpty(_appsFlyerId))
                {
                    System.Random random = new System.Random();
                    // The random part is two nine-digit numbers written back to back, 18 digits in
                    // all.
                    _appsFlyerId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + random.Next(100000000, 999999999) + random.Next(100000000, 999999999);
                    PlayerPrefs.SetString(APPSFLYER_ID_KEY, _appsFlyerId);
                    // Saved at once, so the id is on disk even if the app stops before PlayerPrefs
                    // would be saved on quit.
                    PlayerPrefs.Save();
                }
            }

            return _appsFlyerId;
        }
    }

    public void TrackPurchase(IAPItemDetails item)
    {
        Track("af_purchase", "item=" + item.ID + " revenue=" + item.PriceValue + " currency=" + item.PriceCurrency);
    }

    public void TrackTransactionStartEvent(string itemId, float price, string currency, int bonusPercent, int vipLevel)
    {
        Track("af_initiated_checkout", "item=" + itemId + " price=" + price + " currency=" + currency + " bonus=" + bonusPercent + " vip=" + vipLevel);
    }

    public void TrackVipAchievedEvent(int vipLevel)
    {
        Track("af_vip_achieved", "vip=" + vipLevel);
    }

    public void TrackStartHandEvent(long bigBlind)
    {
        Track("af_start_hand", "big_blind=" + bigBlind);
    }

    public void TrackPushNotification()
    {
        Track("af_push_notification", string.Empty);
    }

    /// <summary>
    /// Every event passes through here, so the first event tracked also creates the install id if
    /// none is stored yet.
    /// </summary>
    private void Track(string eventName, string values)
    {
        string entry = eventName + (string.IsNullOrEmpty(values) ? string.Empty : " " + values);

        Debug.Log("AppsFlyer [" + AppsFlyerId + "]: " + entry);
    }
}
