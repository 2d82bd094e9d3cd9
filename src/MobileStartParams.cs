/// <summary>
/// Startup values for a mobile client: host, game, affiliate, lobby room, locale and time zone.
/// </summary>
public struct MobileStartParams
{
    public string XmlHost;
    public int GameNumber;
    public int AffiliateID;
    public uint VirtualLobbyRoom;
    public string LocaleChain;
    public string TimeZone;
    public int GameInstance;
}
