/*
 * Posts each analytics event as JSON to a fixed stats endpoint, using the same scheme as the
 * game's XML host.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class GarvotiaTracker : IAnalyticsTracker {

    private const string ENDPOINT_URL = "stats.analytics.example";

    private readonly string _completeUrl;

    public GarvotiaTracker(string xmlHost) {
        // An XML host starting with "https" selects HTTPS for the endpoint; any other host selects
        // HTTP.
        _completeUrl = xmlHost.StartsWith("https") ? "https://" + ENDPOINT_URL : "http://" + ENDPOINT_URL;
    }

    public System.Collections.IEnumerator Send(AnalyticsEvent analyticsEvent) {
        var data = new Dictionary<string, string>();
        // The whole property bag is serialized into a single form field named "data".
        data.Add("data", JsonConvert.SerializeObject(analyticsEvent.Properties));

        using (UnityWebRequest www = UnityWebRequest.Post(_completeUrl, data)) {
            yield return www.Send();

            // Only network-level failures are logged; an HTTP error status from the server is not
            // reported.
            if (www.isNetworkError) {
                Debug.Log(www.error);
            }
        }
    }
}
