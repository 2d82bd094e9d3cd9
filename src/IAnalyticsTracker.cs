/*
 * Sends one analytics event and returns an IEnumerator, so a caller can step it as a coroutine.
 */
using System.Collections;

public interface IAnalyticsTracker
{
    IEnumerator Send(AnalyticsEvent analyticsEvent);
}
