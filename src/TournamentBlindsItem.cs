/*
 * Fills one row of a tournament blinds list with the level number, the blind text for the level's
 * type and the localized level duration. Break levels show localized text, while normal and rebuy
 * levels show small/large blinds with an optional ante.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TournamentBlindsItem : MonoBehaviour
{
    [SerializeField]
    private Text _number;
    [SerializeField]
    private Text _blindValue;
    [SerializeField]
    private Text _time;

    public void SetData(int number, TournamentBlindsLevel tournamentBlindsLevel)
    {
        // The number is shown with a trailing dot, so 3 becomes "3.".
        _number.text = number + ".";
        // Stays empty for any level type not matched below, so the label is cleared.
        string blindValue = string.Empty;

        switch (tournamentBlindsLevel.Type)
        {
            case BlindsLevelType.ADDON_BREAK:
                blindValue = LocalizationManager.GetText("IDS_TOURNAMENT_SETTINGS_BLINDS_ADDON_BREAK");
                break;
            case BlindsLevelType.BREAK:
                blindValue = LocalizationManager.GetText("IDS_TOURNAMENT_SETTINGS_BLINDS_BREAK");
                break;
            case BlindsLevelType.REBUYS:
                // Rebuy levels reuse the normal blind text and add a " + R" suffix.
                blindValue = FormatBlind(tournamentBlindsLevel) + " + R";
                break;
            case BlindsLevelType.NORMAL:
                blindValue = FormatBlind(tournamentBlindsLevel);
                break;
        }

        _blindValue.text = blindValue;
        _time.text = LocalizationManager.GetText("IDS_LEVEL_TIME", tournamentBlindsLevel.DurationMinutes);
    }

    private string FormatBlind(TournamentBlindsLevel tournamentBlindsLevel)
    {
        long ante = tournamentBlindsLevel.Ante;
        // Each amount goes through Utilities.FormatMoneyShort with two empty string arguments. The
        // ante part is appended only when the ante is positive, so an ante of 0 gives just
        // "small/large".
        return Utilities.FormatMoneyShort(tournamentBlindsLevel.SmallBlind, string.Empty, string.Empty) + "/" + Utilities.FormatMoneyShort(tournamentBlindsLevel.LargeBlind, string.Empty, string.Empty)
            + (ante > 0 ? " + " + Utilities.FormatMoneyShort(ante, string.Empty, string.Empty) : string.Empty);
    }
}
