/// <summary>
/// What is known of a player met in the game: our own player, or one seen at a table.
/// </summary>
public class Player
{
    public int ID;
    public string Nick;
    /// <summary>
    /// The session's new-user value (our player only); not zero for a new user.
    /// </summary>
    public uint NewUserInfo;
    /// <summary>
    /// A professional player, shown with the pro border and title at tables.
    /// </summary>
    public bool Pro;

    public bool IsNewUser()
    {
        return NewUserInfo != 0;
    }

    public bool IsPro()
    {
        return Pro;
    }
}
