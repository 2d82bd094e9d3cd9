/// <summary>
/// Builds the mobile app's own events: start-up and device info, login and guest linking, lobby
/// navigation and notifications.
/// </summary>
public class EFMobile : EventFactoryBase<EFMobile>
{
    public AnalyticsEvent CreateAppStartEvent()
    {
        return CreateEvent(EventCategories.PRELOADER, "app_start");
    }

    public AnalyticsEvent CreateDeviceInfoEvent(float dpi, string resolution, bool rooted, bool emulator)
    {
        AnalyticsEvent analyticsEvent = CreateEvent(EventCategories.PRELOADER, "device_info");
        analyticsEvent.AddParam("Dpi", dpi);
        analyticsEvent.AddParam("Resolution", resolution);
        analyticsEvent.AddParam("Rooted", rooted);
        analyticsEvent.AddParam("Emulator", emulator);

        return analyticsEvent;
    }

    /// <summary>
    /// The login type chosen: "garvotia", "facebook", "guest", "new_guest" or a LoginType name.
    /// </summary>
    public AnalyticsEvent CreateLoginEvent(string loginType)
    {
        AnalyticsEvent analyticsEvent = CreateEvent(EventCategories.LOGIN, "login");
        analyticsEvent.AddParam("Login_type", loginType);

        return analyticsEvent;
    }

    /// <summary>
    /// A guest logged out from the lobby to link the account.
    /// </summary>
    public AnalyticsEvent CreateLinkLobbyEvent()
    {
        return CreateEvent(EventCategories.LOGIN, "link_lobby");
    }

    public AnalyticsEvent CreateLinkOptionChoseEvent(string loginType)
    {
        AnalyticsEvent analyticsEvent = CreateEvent(EventCategories.LOGIN, "link_option_chose");
        analyticsEvent.AddParam("Login_type", loginType);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateLinkStartEvent()
    {
        return CreateEvent(EventCategories.LOGIN, "link_start");
    }

    public AnalyticsEvent CreateLinkSuccessEvent()
    {
        return CreateEvent(EventCategories.LOGIN, "link_success");
    }

    /// <summary>
    /// A move between two lobby views, by their view names ("table" at a table).
    /// </summary>
    public AnalyticsEvent CreateLobbyEvent(string origin, string destination)
    {
        AnalyticsEvent analyticsEvent = CreateEvent(EventCategories.VIEW, "lobby_navigation");
        analyticsEvent.AddParam("Origin", origin);
        analyticsEvent.AddParam("Destination", destination);

        return analyticsEvent;
    }

    /// <summary>
    /// A notification received or opened ("Received", "Opened"), with its payload.
    /// </summary>
    public AnalyticsEvent CreateLocalNotificationEnterEvent(string payload, string action)
    {
        AnalyticsEvent analyticsEvent = CreateEvent(EventCategories.NOTIFICATION, "notification_enter");
        analyticsEvent.AddParam("Payload", payload);
        analyticsEvent.AddParam("Action", action);

        return analyticsEvent;
    }
}
