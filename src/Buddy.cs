using System.Collections.Generic;

/// <summary>
/// A player in the players panel: a friend, or another player at the table. Games lists the
/// tables the player sits at.
/// </summary>
public class Buddy
{
    public int ID;
    public bool Online;
    public List<BuddyGame> Games = new List<BuddyGame>();
}
