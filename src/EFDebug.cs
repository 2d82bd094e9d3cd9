/// <summary>
/// Builds "debug" category analytics events that report a frames-per-second sample with its source;
/// Initialize hides the base method with new and passes its arguments to it unchanged.
/// </summary>
public class EFDebug : EventFactoryBase<EFDebug>
{
    private string _referer;

    public new void Initialize(int playerID, int affiliateID, string localeChain, string accessSource, string timeZone, uint newUserInfo, int gameNumber)
    {
        base.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo, gameNumber);
    }

    public AnalyticsEvent CreatePerformanceEvent(string source, int fps)
    {
        AnalyticsEvent analyticsEvent = CreateEvent("debug", "performance");
        analyticsEvent.AddParam("Source", source);
        analyticsEvent.AddParam("Fps", fps);
        return analyticsEvent;
    }
}
