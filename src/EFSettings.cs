/// <summary>
/// Builds "settings" category analytics events, one for a toggled setting with its new boolean
/// value and one for using an option; both report the name under the Setting parameter.
/// </summary>
public class EFSettings : EventFactoryBase<EFSettings>
{
    public AnalyticsEvent CreateSettingChangeEvent(string settingName, bool active)
    {
        var analyticsEvent = CreateEvent("settings", "setting_change");
        analyticsEvent.AddParam("Setting", settingName);
        analyticsEvent.AddParam("New_value", active);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateOptionUseEvent(string optionName)
    {
        var analyticsEvent = CreateEvent("settings", "option_use");
        analyticsEvent.AddParam("Setting", optionName);

        return analyticsEvent;
    }
}
