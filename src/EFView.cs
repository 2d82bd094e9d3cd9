/// <summary>
/// Builds the "view" category analytics events for notifications, collection views, shown windows
/// and CRM actions. Each method starts from the base factory's CreateEvent, which fills the common
/// player and device parameters, and then adds its own keys. The returned events still have to be
/// passed to the analytics manager to be sent.
/// </summary>
public class EFView : EventFactoryBase<EFView> {

    /// <summary>
    /// String constants for side-view names, not used by the methods in this class.
    /// </summary>
    public static class SideViewNames {
        public const string PROFILE = "profile";
        public const string MY_PROFILE = "my_profile";
        public const string SETTINGS = "settings";
        public const string PLAY = "play";
    }

    public AnalyticsEvent CreateNotificationEvent(string notificationType, string action, string place) {

        AnalyticsEvent notificationEvent = CreateEvent("view", "notification_action");

        notificationEvent.AddParam("Notification_type", notificationType);
        notificationEvent.AddParam("Action", action);
        notificationEvent.AddParam("Place", place);

        return notificationEvent;
    }

    /// <summary>
    /// The milestone index is converted with the cash or arena name table depending on isCashGrind,
    /// and progress is stored as a string.
    /// </summary>
    public AnalyticsEvent CreateOpenGrindCollectionEvent(int milestone, int progress, bool isCashGrind) {

        AnalyticsEvent collectionViewEvent = CreateEvent("view", "collection_view");
        collectionViewEvent.AddParam("Collection", isCashGrind ? AnalyticParamHelper.FormatCashGrindMilestone(milestone) : AnalyticParamHelper.FormatArenaGrindMilestone(milestone));
        collectionViewEvent.AddParam("Completion", progress);

        return collectionViewEvent;
    }

    public AnalyticsEvent CreateWindowShownEvent(string windowName) {
        AnalyticsEvent windowShownEvent = CreateEvent("view", "window_shown");
        windowShownEvent.AddParam("Window_name", windowName);
        return windowShownEvent;
    }

    /// <summary>
    /// The int and string overloads build the same event and differ only in how Crm_ID is passed;
    /// an int ID is stored as its decimal string.
    /// </summary>
    public AnalyticsEvent CreateCrmEvent(string action, int promotionId, string source) {
        AnalyticsEvent crmEvent = CreateEvent("view", "crm_view");

        crmEvent.AddParam("Action", action);
        crmEvent.AddParam("Crm_ID", promotionId);
        crmEvent.AddParam("Source", source);

        return crmEvent;
    }

    public AnalyticsEvent CreateCrmEvent(string action, string promotionId, string source) {
        AnalyticsEvent crmEvent = CreateEvent("view", "crm_view");

        crmEvent.AddParam("Action", action);
        crmEvent.AddParam("Crm_ID", promotionId);
        crmEvent.AddParam("Source", source);

        return crmEvent;
    }
}
