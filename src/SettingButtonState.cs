/// <summary>
/// Setting button states: on, off, button off, suspended and disabled.
/// </summary>
public enum SettingButtonState
{
    ON = 0,
    OFF = 1,
    BUTTON_OFF = 2,
    SUSPENDED = 3,
    DISABLED = 4
}
