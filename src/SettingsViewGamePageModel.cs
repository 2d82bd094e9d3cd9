/// <summary>
/// Game settings page data: a table GID and its settings.
/// </summary>
public class SettingsViewGamePageModel : Model
{
    public string TableGID;
    public TableSettingsData Data;
}
