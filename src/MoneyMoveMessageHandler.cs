using System.IO;

/// <summary>
/// IGM_POKER_MONEY_MOVE: chips move between the bets and a pot. Payload: int32
/// MoneyMoveAnimationType, int32 pot number (0 main, 1.. side pots), int64 money in the pot after
/// the move, int32 n, n x int64 chips per seat (into the pot: each seat's bet; from the pot: each
/// seat's win), int32 m, m x int64 per-seat filter (a seat above 0 takes part in the move).
/// </summary>
public class MoneyMoveMessageHandler : TableConnectionMessageHandler
{
    public MoneyMoveMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var moneyMove = new MoneyMove();
        moneyMove.Animation = (MoneyMoveAnimationType)reader.ReadInt32();
        moneyMove.PotNumber = reader.ReadInt32();
        moneyMove.MoneyInPot = reader.ReadInt64();

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            moneyMove.PlayersMoney.Add(reader.ReadInt64());
        }

        int slotCount = reader.ReadInt32();
        for (int i = 0; i < slotCount; i++)
        {
            moneyMove.PlayersMoneySlot.Add(reader.ReadInt64());
        }

        GameTableLogic.MoveMoney(moneyMove);
    }
}
