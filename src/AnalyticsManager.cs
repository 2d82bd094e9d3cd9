/*
 * Fans each analytics event out to every registered tracker.
 */
using System.Collections.Generic;

public class AnalyticsManager : Singleton<AnalyticsManager> {

    private readonly List<IAnalyticsTracker> _trackers = new List<IAnalyticsTracker>();

    public void RegisterTracker(IAnalyticsTracker tracker) {
        _trackers.Add(tracker);
    }

    /// <summary>
    /// A null event is dropped silently. Otherwise each tracker's Send runs as a separate
    /// coroutine, so trackers proceed independently and one slow request does not hold up the
    /// others.
    /// </summary>
    public void Send(AnalyticsEvent analyticsEvent) {
        if (analyticsEvent != null) {
            foreach (IAnalyticsTracker tracker in _trackers) {
                GlobalCoroutineRunner.Instance.StartCoroutine(tracker.Send(analyticsEvent));
            }
        }
    }
}
