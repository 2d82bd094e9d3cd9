/// <summary>
/// Maps game enums and milestone indexes to the fixed lowercase or short code strings put into
/// analytics events, with an empty string, or "UNK" for game types, as the fallback for any value
/// not listed. Each method is a pure switch except the Omaha case of FormatGameTypeToString, which
/// also reads the ConnectionManager singleton. The grind-milestone methods take a zero-based index,
/// so 0 to 3 are the only values that give a non-empty name.
/// </summary>
public static class AnalyticParamHelper {

    public static string FormatGameTypeToString(GameType gameType) {
        switch (gameType) {
            case GameType.POKER_TEXAS:
                return "NLH";
            case GameType.POKER_OMAHA: {
                    // The code depends on the app's default game type: Omaha gives "NLO" when the
                    // default is Omaha and "PLO" otherwise.
                    return Singleton<ConnectionManager>.Instance.DefaultGameType == GameType.POKER_OMAHA ? "NLO" : "PLO";
                }
            default:
                return "UNK";
        }
    }

    /// <summary>
    /// The empty-string default lets callers add the parameter without a null check, but the event
    /// then carries an empty value.
    /// </summary>
    public static string FormatGameModeToString(GameMode gameMode) {
        switch (gameMode) {
            case GameMode.CASH:
                return "cash";
            case GameMode.TOURNAMENT:
                return "tournament";
            case GameMode.JACKPOT_ARENA:
                return "jackpot_arena";
            default:
                return string.Empty;
        }
    }

    public static string FormatPokerQueryTypeToString(PokerQueryType type) {
        switch (type) {
            case PokerQueryType.CHECK:
                return "check";
            case PokerQueryType.CALL:
                return "call";
            case PokerQueryType.RAISE:
                return "raise";
            case PokerQueryType.RAISE_DOUBLE:
                return "raise_double";
            case PokerQueryType.BRING_IN:
                return "bring_in";
            case PokerQueryType.COMPLETE:
                return "complete";
            case PokerQueryType.FOLD:
                return "fold";
            case PokerQueryType.DRAW:
                return "draw";
            case PokerQueryType.DEAL:
                return "deal";
            case PokerQueryType.SHOW:
                return "show";
            case PokerQueryType.MUCK:
                return "muck";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Index 0 is the first milestone; for example 2 gives "elite_grinder", and 4 or -1 gives an
    /// empty string.
    /// </summary>
    public static string FormatCashGrindMilestone(int milestone) {
        switch (milestone) {
            case 0:
                return "top_dog";
            case 1:
                return "card_shark";
            case 2:
                return "elite_grinder";
            case 3:
                return "grand_master";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same 0 to 3 indexing as the cash milestones, but with arena names; EFView picks between the
    /// two by a flag.
    /// </summary>
    public static string FormatArenaGrindMilestone(int milestone) {
        switch (milestone) {
            case 0:
                return "silver_spade";
            case 1:
                return "golden_ace";
            case 2:
                return "arena_champion";
            case 3:
                return "jackpot_king";
            default:
                return string.Empty;
        }
    }
}
