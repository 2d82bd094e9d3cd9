using Newtonsoft.Json;

/// <summary>
/// The client settings on the game-logic channel. Both requests go as command COMMAND:
/// {"action":"get"} asks for the stored settings, {"action":"set","settings":{...}} stores the
/// whole ClientSettings object. The server's answer (the stored object, field names as in
/// ClientSettings; "null" or "{}" when none is stored) goes to Execute.
/// </summary>
public static class GameLogicClientSettingsCommand
{
    public const string COMMAND = "client_settings_request";

    public static void FormatGetSettings(out string command, out string message)
    {
        command = COMMAND;
        message = JsonConvert.SerializeObject(new { action = "get" });
    }

    public static void FormatSetSettings(ClientSettings settings, out string command, out string message)
    {
        command = COMMAND;
        message = JsonConvert.SerializeObject(new { action = "set", settings = settings });
    }

    /// <summary>
    /// Applies the settings from the server; with none stored, the defaults of ClientSettings
    /// apply, so later changes are still saved.
    /// </summary>
    public static void Execute(Connection connection, string command, string payload)
    {
        ClientSettings settings = string.IsNullOrEmpty(payload) ? null : JsonConvert.DeserializeObject<ClientSettings>(payload);

        Singleton<ClientSettingsService>.Instance.InitializeSettings(settings ?? new ClientSettings());
    }
}
