/// <summary>
/// Holds one table's cloud chat state: plain fields for the target table and the last message, and
/// observable fields the view listens to.
/// </summary>
public class GameTableCloudChatContainerModel : Model
{
    public string TableGID;
    public int MessageToPlayerID;
    public string SendedMessage;
    public bool IsGlobalMessage;

    public ObservableField<TableSlotCount> SlotCount = new ObservableField<TableSlotCount>(TableSlotCount.NONE);
    public ObservableField<int> SlotSeatOffset = new ObservableField<int>();
    /// <summary>
    /// Starts at -1, which the view reads as no seat selected.
    /// </summary>
    public ObservableField<int> ActiveSlotID = new ObservableField<int>(-1);
    public ObservableField<bool> IsHeroOnTable = new ObservableField<bool>();
    public ObservableField<int> MessageFromSlotID = new ObservableField<int>();
}
