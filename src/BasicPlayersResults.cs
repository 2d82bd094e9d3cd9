/// <summary>
/// A player's public results.
/// </summary>
public class BasicPlayersResults
{
    public int ID;
    /// <summary>
    /// The best hand's cards as CardSet reads them, e.g. "AhKhQhJhTh"; empty when none.
    /// </summary>
    public string BestHand;
}
