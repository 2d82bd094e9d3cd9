/*
 * Passes a small whitelist of analytics events toward Facebook, keeping only their event-specific
 * properties. Events are matched by name, and the common fields set by the event factory are
 * filtered out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

public class FacebookTracker : IAnalyticsTracker {

    private static readonly string[] _supportedEvents = {
        "dashboard_screen",
        "hand_start"
    };

    private static readonly string[] _ignoreProperties = {
        "Game_ID", "Player_ID", "Timestamp", "IP", "Affiliate_ID", "Platform_ID", "Device_category", "Device_version", "OS_ID", "OS_version",
        "Tests", "Language_ID", "Device_language_ID", "Device_ID", "App_version", "Access_source", "Time_zone", "New_user_info", "Event_category", "Event_name", "Appsflyer_ID"
    };

    /// <summary>
    /// Only the single affiliate ID checked here counts as supported.
    /// </summary>
    public static bool SupportedAffiliate(int affiliateId) {
        return affiliateId == 20024;
    }

    public IEnumerator Send(AnalyticsEvent analyticsEvent) {

        // Name is an object, so the comparison uses string equality on the stored value; an event
        // with no name reads as "undefined" and is skipped.
        if (!_supportedEvents.Contains(analyticsEvent.Name)) {
            yield break;
        }

        Dictionary<string, object> analyticEvent = new Dictionary<string, object>();

        // Every property except the common ones listed above is copied.
        foreach (KeyValuePair<string, object> pair in analyticsEvent.Properties) {
            if (!_ignoreProperties.Contains(pair.Key)) {
                analyticEvent.Add(pair.Key, pair.Value);
            }
        }
    }
}
