/// <summary>
/// States of the action panel; HIDDEN is -1 and the rest start at zero.
/// </summary>
public enum GameActionPanelState
{
    HIDDEN = -1,
    FOLD = 0,
    POSTFLOP = 1,
    PREFLOP = 2,
    AUTO = 3,
    DRAW = 4
}
