using System.IO;

/// <summary>
/// IGM_POKER_CARDS_MOVE: cards at a seat. Payload: int32 seat, int32 CardsActionType, int32 n,
/// n x byte card (1..52 = (rank - 2) * 4 + suit + 1 with clubs 0, diamonds 1, hearts 2, spades 3;
/// 0 = face down).
/// </summary>
public class PokerCardsMoveMessageHandler : TableConnectionMessageHandler
{
    public PokerCardsMoveMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int slot = reader.ReadInt32();
        var action = (CardsActionType)reader.ReadInt32();
        int count = reader.ReadInt32();
        var cards = new CardSet();
        for (int i = 0; i < count; i++)
        {
            cards.Add(new Card(reader.ReadByte()));
        }

        GameTableLogic.MoveCards(slot, action, cards);
    }
}
