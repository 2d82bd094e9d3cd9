using System.IO;
using UnityEngine;

/// <summary>
/// The next maintenance of the game: start and end as int64 Unix seconds (0 and 0 when none is
/// planned).
/// </summary>
public class GameMaintenanceTimesMessageHandler : MessageHandler
{
    public GameMaintenanceTimesMessageHandler(Connection connection) : base(connection)
    {
    }

    /// <summary>
    /// The maintenance last announced by the lobby.
    /// </summary>
    public static MaintenanceInfo Planned { get; private set; }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        long start = reader.ReadInt64();
        long end = reader.ReadInt64();
        long now = TimeUtils.GetCurrentServerTime();
        Planned = new MaintenanceInfo
        {
            Start = start,
            End = end,
            InProgress = start > 0 && start <= now && now < end,
        };

        if (start > 0)
        {
            Debug.Log("Maintenance planned from " + start + " to " + end);
        }
    }
}
