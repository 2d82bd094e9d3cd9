/// <summary>
/// The game of the current hand: its game type and which of the ten seats take part in it.
/// </summary>
public class GameInterfaceConfig
{
    public const int MAX_SLOTS = 10;

    public int GameType;
    public bool[] PlayersTakePartInGame = new bool[MAX_SLOTS];
}
