using System.Collections.Generic;
using System.IO;

/// <summary>
/// IGM_GAME_STATUS: the running hand. Payload: int32 seat to act (-1 none), int32 seconds to act,
/// int32 street (0 preflop, 1 flop, 2 turn, 3 river, 4 showdown), int32 n, n x int64 pots (main
/// first), int32 m, m x (int32 seat, int64 stack, int64 bets in this hand, int32 GameActionType of
/// the last action).
/// </summary>
public class GameStatusMessageHandler : TableConnectionMessageHandler
{
    public GameStatusMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int activeSlot = reader.ReadInt32();
        int timeToMove = reader.ReadInt32();
        int street = reader.ReadInt32();

        int potCount = reader.ReadInt32();
        var pots = new List<long>(potCount);
        for (int i = 0; i < potCount; i++)
        {
            pots.Add(reader.ReadInt64());
        }

        int seatCount = reader.ReadInt32();
        var seats = new List<PlayerSlotLogic>(seatCount);
        for (int i = 0; i < seatCount; i++)
        {
            var seat = new PlayerSlotLogic(reader.ReadInt32());
            seat.Money = reader.ReadInt64();
            seat.BetsHand = reader.ReadInt64();
            seat.LastAction = (GameActionType)reader.ReadInt32();
            seats.Add(seat);
        }

        GameTableLogic.UpdateGameStatus(activeSlot, timeToMove, street, pots, seats);
    }
}
