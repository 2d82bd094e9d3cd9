using System.IO;

/// <summary>
/// One seat of a table as the table server reports it: who sits there, the seat's status, the
/// stack, the chips bet in this hand, the last action and the cards.
/// Wire record (IGM_TABLE_SERVER, IGM_TABLE_SERVER_SHORT): int32 slot, int32 player id (0 = empty),
/// string nick, string avatar, int32 SeatStatusType, int64 money, int64 bets in this hand,
/// int32 GameActionType of the last action (NONE = 11), bool takes part in the hand.
/// </summary>
public class PlayerSlotLogic : NetStructure
{
    public int SlotID;
    public int PlayerID;
    public string Nick = string.Empty;
    public string Avatar = string.Empty;
    public SeatStatusType SeatStatus = SeatStatusType.Empty;
    public long Money;
    public long BetsHand;
    public GameActionType LastAction = GameActionType.NONE;
    public bool TakesPartInHand;
    public CardSet Cards = new CardSet();

    public PlayerSlotLogic()
    {
    }

    public PlayerSlotLogic(int slotId)
    {
        SlotID = slotId;
    }

    public bool IsEmpty
    {
        get { return PlayerID <= 0; }
    }

    public bool IsFolded
    {
        get { return LastAction == GameActionType.FOLD; }
    }

    public bool IsAllIn
    {
        get { return !IsEmpty && TakesPartInHand && Money == 0 && BetsHand > 0; }
    }

    /// <summary>
    /// The seat's state as the seat views show it: the last action while a hand runs, else the
    /// seat status.
    /// </summary>
    public SlotState SlotState
    {
        get
        {
            if (IsEmpty)
            {
                return global::SlotState.EMPTY;
            }

            if (TakesPartInHand && LastAction != GameActionType.NONE)
            {
                return (SlotState)((int)LastAction + (int)global::SlotState.POST_SB);
            }

            return (SlotState)(int)SeatStatus;
        }
    }

    /// <summary>
    /// Takes the reported seat over; the cards stay while the same player sits there.
    /// </summary>
    public void CopyFrom(PlayerSlotLogic other)
    {
        if (other.PlayerID != PlayerID)
        {
            Cards = new CardSet();
        }

        PlayerID = other.PlayerID;
        Nick = other.Nick ?? string.Empty;
        Avatar = other.Avatar ?? string.Empty;
        SeatStatus = other.SeatStatus;
        Money = other.Money;
        BetsHand = other.BetsHand;
        LastAction = other.LastAction;
        TakesPartInHand = other.TakesPartInHand;
    }

    public void Clear()
    {
        PlayerID = 0;
        Nick = string.Empty;
        Avatar = string.Empty;
        SeatStatus = SeatStatusType.Empty;
        Money = 0;
        BetsHand = 0;
        LastAction = GameActionType.NONE;
        TakesPartInHand = false;
        Cards = new CardSet();
    }

    public override void Deserialize(BinaryReader reader)
    {
        SlotID = reader.ReadInt32();
        PlayerID = reader.ReadInt32();
        Nick = reader.ReadUTFString();
        Avatar = reader.ReadUTFString();
        SeatStatus = (SeatStatusType)reader.ReadInt32();
        Money = reader.ReadInt64();
        BetsHand = reader.ReadInt64();
        LastAction = (GameActionType)reader.ReadInt32();
        TakesPartInHand = reader.ReadBoolean();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(SlotID);
        writer.Write(PlayerID);
        writer.WriteUTFString(Nick);
        writer.WriteUTFString(Avatar);
        writer.Write((int)SeatStatus);
        writer.Write(Money);
        writer.Write(BetsHand);
        writer.Write((int)LastAction);
        writer.Write(TakesPartInHand);
    }
}
