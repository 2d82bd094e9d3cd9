/// <summary>
/// Groups poker answers by phase: start, blinds, draw, bidding, show cards and game.
/// </summary>
public enum PokerAnswerCategory
{
    NONE = 0,
    START = 1,
    BLINDS = 2,
    DRAW = 3,
    BIDDING = 4,
    SHOWCARDS = 5,
    GAME = 6
}
