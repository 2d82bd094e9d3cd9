/// <summary>
/// A table a buddy sits at. IsTableOpen tells whether our own player has that table open too.
/// </summary>
public class BuddyGame
{
    public string TableGid;
    public bool IsTableOpen;
    public bool FastPoker;

    public bool IsFastPoker()
    {
        return FastPoker;
    }
}
