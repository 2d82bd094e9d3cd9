/// <summary>
/// A player's public profile: nick and avatar picture URL.
/// </summary>
public class BasicPlayerInfo
{
    public int ID;
    public string Nick;
    public string AvatarURL;
}
