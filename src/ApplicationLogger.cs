using System.Text;
using UnityEngine;

/// <summary>
/// Writes the application's own diagnostic messages to the log, tagged with the session they
/// happened in (known after Initialize).
/// </summary>
public class ApplicationLogger : Singleton<ApplicationLogger>
{
    private string _session = "no session";

    public void Initialize(string login, uint virtualLobbyRoom, int affiliateId, uint newUserInfo, string localeChain, string timeZone)
    {
        _session = "login=" + login + " room=" + virtualLobbyRoom + " aff=" + affiliateId + " new_user=" + newUserInfo +
                   " locale=" + localeChain + " tz=" + timeZone;
    }

    /// <summary>
    /// Same arguments as a log-message callback: the message, its stack trace (may be empty) and
    /// its type.
    /// </summary>
    public void HandleLog(string logString, string stackTrace, LogType type)
    {
        StringBuilder line = new StringBuilder();
        line.Append("ApplicationLogger [").Append(type).Append("] (").Append(_session).Append("): ").Append(logString);
        if (!string.IsNullOrEmpty(stackTrace))
        {
            line.Append('\n').Append(stackTrace);
        }

        if (type == LogType.Warning)
        {
            Debug.LogWarning(line.ToString());
        }
        else
        {
            Debug.Log(line.ToString());
        }
    }
}
