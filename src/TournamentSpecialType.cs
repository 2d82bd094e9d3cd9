/// <summary>
/// Special kinds of tournament, as the 4-bit number in the tournament's SPECIAL_TYPE flag bits.
/// </summary>
public static class TournamentSpecialType
{
    public const int NONE = 0;
}
