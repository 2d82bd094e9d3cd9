/// <summary>
/// The pots and the bets in front of the seats of one table, and the chip moves between them.
/// PlayerBets is indexed by board seat and holds one entry per seat.
/// </summary>
public class GameTablePotsModel : Model
{
    public string TableGID;

    public ObservableField<TableSlotCount> SlotCount = new ObservableField<TableSlotCount>(TableSlotCount.NONE);
    public ObservableField<int> SlotSeatOffset = new ObservableField<int>();

    public ObservableField<long> TotalPot = new ObservableField<long>();
    public ObservableField<long> MainPot = new ObservableField<long>();
    public ObservableField<long> SidePot1 = new ObservableField<long>();
    public ObservableField<long> SidePot2 = new ObservableField<long>();

    public ObservableList<long> PlayerBets = new ObservableList<long>();

    public ObservableField<MoneyMove> MoneyMoves = new ObservableField<MoneyMove>();
}
