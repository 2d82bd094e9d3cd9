/*
 * Writes each analytics event to the Unity console as readable rich text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ConsoleOutputTracker : IAnalyticsTracker {

    /// <summary>
    /// The category and name are printed in the header, so they and these other keys are left out
    /// of the property list.
    /// </summary>
    private static readonly string[] _ignoreProperties = new[] { "Timestamp", "IP", "Device_version", "Event_category", "Event_name" };

    /// <summary>
    /// Common keys that every event carries are shown in italics so the event-specific properties
    /// stand out.
    /// </summary>
    private static readonly string[] _defaultProperties = new[] {
        "Game_ID", "Player_ID", "Affiliate_ID", "Platform_ID", "Device_category", "OS_ID", "OS_version", "Tests",
        "Language_ID", "App_version", "Access_source", "Time_zone", "New_user_info", "Device_ID", "Appsflyer_ID", "Device_language_ID"
    };

    public IEnumerator Send(AnalyticsEvent analyticsEvent) {

        StringBuilder formattedEvent = new StringBuilder();

        formattedEvent.AppendFormat("Analytic category: <color=white>{0}</color> name: <color=white>{1}</color>\n", analyticsEvent.Category, analyticsEvent.Name);

        foreach (KeyValuePair<string, object> pair in analyticsEvent.Properties) {
            if (_ignoreProperties.Contains(pair.Key)) continue;
            formattedEvent.Append(_defaultProperties.Contains(pair.Key) ? string.Format("<i>{0}: {1}</i>\n", pair.Key, pair.Value) : string.Format("{0}: {1}\n", pair.Key, pair.Value));
        }

        Debug.Log(formattedEvent);

        // All the work happens on the coroutine's first step; the yield is there only because Send
        // must be an enumerator.
        yield return null;
    }
}
