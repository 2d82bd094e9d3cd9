using System.IO;
using UnityEngine;

/// <summary>
/// The server's answer to the access message: player id, session id, new-user flags, the server
/// time and, for a client too old to play, the text to show. The lobby's answer becomes the
/// session data of MobileAppParams.
/// </summary>
public class SessionDataMessageHandler : MessageHandler
{
    public SessionDataMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int playerId = reader.ReadInt32();
        string sid = reader.ReadUTFString();
        uint newUserInfo = reader.ReadUInt32();
        long serverTimestamp = reader.ReadInt64();
        string oldVersionMessage = reader.ReadUTFString();

        TimeUtils.ServerTimestamp = serverTimestamp;
        TimeUtils.OurTimestamp = TimeUtils.GetTimestampNow();

        if (!string.IsNullOrEmpty(oldVersionMessage))
        {
            Singleton<ConnectionManager>.Instance.SetOldVersion(oldVersionMessage);
            _connection.Close();
            return;
        }

        if (_connection is VirtualLobbyConnection)
        {
            Debug.Log("SessionDataMessageHandler: session data for player " + playerId);
            Singleton<MobileAppParams>.Instance.SetSessionParams(playerId, sid, newUserInfo);
        }

        _connection.AccessAccepted();
    }
}
