/// <summary>
/// Carries a guest's login type, credentials, session and player ID together.
/// </summary>
public struct GuestTransferData
{
    public LoginType LoginType;
    public string SocialData;
    public string SessionID;
    public string Password;
    public string Email;
    public string Login;
    public int PlayerID;
}
