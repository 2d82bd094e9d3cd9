/// <summary>
/// Session values for a mobile client: player, session ID, access source and new-user info.
/// </summary>
public struct MobileSessionParams
{
    public int PlayerID;
    public string SID;
    public string AccessSource;
    public uint NewUserInfo;
}
