/*
 * Reads a full seat update for a table and hands the seats, dealer seat and hero buttons to the
 * table logic. On tournament tables it opens the rebuy window only when a rebuy-type button
 * appears that was not in the button set the table logic held before this message. A later message
 * carrying the same rebuy button therefore does not open the window again.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// IGM_TABLE_SERVER: all seats. Payload: int32 n, n seat records (PlayerSlotLogic), int32 dealer
/// seat (-1 none), BitArray32 table buttons offered to the hero (bit = TablePlayerActionType).
/// On a tournament table an offered rebuy or add-on opens the rebuy window.
/// </summary>
public class TableServerMessageHandler : TableConnectionMessageHandler
{
    public TableServerMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int count = reader.ReadInt32();
        var slots = new List<PlayerSlotLogic>(count);
        for (int i = 0; i < count; i++)
        {
            var slot = new PlayerSlotLogic();
            slot.Deserialize(reader);
            slots.Add(slot);
        }

        int dealerPosition = reader.ReadInt32();
        BitArray32 heroActionButtons = reader.ReadBitArray32();

        // The old buttons must be read before UpdateSlots receives the new ones, or the comparison
        // would see the new set on both sides.
        bool rebuyOffered = HasRebuyButtons(GameTableLogic.HeroActionButtons);
        GameTableLogic.UpdateSlots(slots, dealerPosition, heroActionButtons);

        if (GameTableLogic.IsTournamentTable && !rebuyOffered && HasRebuyButtons(heroActionButtons))
        {
            ShowRebuyWindow(heroActionButtons);
        }
    }

    /// <summary>
    /// True if any one of REBUY, REBUY_DOUBLE, ADDON or REBUY_PLUS_ADDON is set; a set holding only
    /// ADDON counts.
    /// </summary>
    private static bool HasRebuyButtons(BitArray32 buttons)
    {
        return buttons[(int)TablePlayerActionType.REBUY] || buttons[(int)TablePlayerActionType.REBUY_DOUBLE] ||
               buttons[(int)TablePlayerActionType.ADDON] || buttons[(int)TablePlayerActionType.REBUY_PLUS_ADDON];
    }

    private void ShowRebuyWindow(BitArray32 buttons)
    {
        // Without tournament data there is nothing to show, so the window is skipped; a null
        // window from the factory is likewise ignored.
        TournamentData tournamentData = Singleton<TournamentsManager>.Instance.GetTournamentData(GameTableLogic.TournamentID);
        if (tournamentData == null)
        {
            return;
        }

        IWindow window = Singleton<WindowViewFactory>.Instance.CreateRebuyWindow(GameTableLogic.TableGID, tournamentData, buttons);
        if (window != null)
        {
            Singleton<WindowsManager>.Instance.ShowWindow(window, GameTableLogic.TableGID);
        }
    }
}
