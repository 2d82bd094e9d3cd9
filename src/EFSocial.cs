/*
 * Builds "social" category analytics events. The send, get and join events share CreateSocialEvent
 * and differ only in event name, while the table chat event carries the message text.
 */
using System;
using System.Globalization;

public class EFSocial : EventFactoryBase<EFSocial>
{
    public enum SocialEventType
    {
        FRIEND_REQUEST,
        FRIEND_LIST,
        CASH_INVITE,
        SIT_AND_GO_NOTIFICATION
    }

    public AnalyticsEvent CreateSocialSendEvent(SocialEventType type, int friendID)
    {
        return CreateSocialEvent("social_send", type, friendID);
    }

    public AnalyticsEvent CreateSocialGetEvent(SocialEventType type, int friendID)
    {
        return CreateSocialEvent("social_get", type, friendID);
    }

    public AnalyticsEvent CreateSocialJoinEvent(SocialEventType type, int friendID)
    {
        return CreateSocialEvent("social_join", type, friendID);
    }

    public AnalyticsEvent CreateSocialTableChatEvent(string message)
    {
        var analyticsEvent = CreateEvent("social", "table_chat");
        // The chat text is sent exactly as given.
        analyticsEvent.AddParam("Text", message);

        return analyticsEvent;
    }

    private AnalyticsEvent CreateSocialEvent(string eventName, SocialEventType type, int friendID)
    {
        var analyticsEvent = CreateEvent("social", eventName);
        // The enum name is lowercased with the invariant culture, so the value does not depend on
        // device locale; for example CASH_INVITE becomes cash_invite.
        analyticsEvent.AddParam("Type", type.ToString().ToLower(CultureInfo.InvariantCulture));
        analyticsEvent.AddParam("Friend_ID", friendID);

        return analyticsEvent;
    }
}
