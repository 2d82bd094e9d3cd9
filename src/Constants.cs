/// <summary>
/// Shared constant values: the game version and basic game number, game group and game-type codes
/// (Texas Hold'em shares 3000 with the poker group), and limit and threshold ranges in big blinds.
/// It also holds UI context keys, two chat channel ids, a scroll offset, and ascending token
/// denominations from 1 to 5000000.
/// </summary>
public static class Constants
{
	public const int GAME_VERSION_NUMBER = 0x01000301;
    public const int BASIC_GAME_NUMBER = 108;
	public const int GAME_GROUP_POKER = 3000;
	public const int LID = 1;
	public const int GAME_TYPE_TEXAS_HOLDEM = 3000;
	public const int GAME_TYPE_OMAHA = 3001;
	public const int GAME_TYPE_5_CARD_DRAW = 3006;
    public const int MIN_LIMIT_IN_BIG_BLINDS = 40;
    public const int MAX_LIMIT_IN_BIG_BLINDS = 100;
	public const int MIN_TRESHOLD_IN_BIG_BLINDS = 1;
	public const int MAX_TRESHOLD_IN_BIG_BLINDS = 100;

	public const string CONTEXT_DASHBOARD = "CONTEXT_DASHBOARD";
	public const string CONTEXT_GLOBAL = "CONTEXT_GLOBAL";
	public const string CONTEXT_SHOP = "CONTEXT_SHOP";

	public const int CHAT_MAIN_LOBBY = -5;
	public const int CHAT_TABLE_LOBBY = -6;

	public const float SCROLL_OFFSET = 81f;

	public static readonly int[] TOKEN_VALUES = {1, 5, 10, 50, 100, 500, 1000, 5000, 10000, 50000, 100000, 500000, 1000000, 5000000};
}
