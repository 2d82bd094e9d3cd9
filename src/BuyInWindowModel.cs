/// <summary>
/// Holds one table's buy-in window state as observable fields: buy-in type, auto top-up and rebuy
/// flags, minimum and maximum buy-in, chips already on the table, and bankroll.
/// </summary>
public class BuyInWindowModel : Model 
{
    public string TableGID;

    public bool Initialized;

    public ObservableField<BuyInType> Type = new ObservableField<BuyInType>();

    public ObservableField<bool> AutoTopUp = new ObservableField<bool>();
    public ObservableField<bool> AutoRebuy = new ObservableField<bool>();

    public ObservableField<long> MinValue = new ObservableField<long>();
    public ObservableField<long> MaxValue = new ObservableField<long>();
    public ObservableField<long> MoneyOnTable = new ObservableField<long>();

    public ObservableField<long> Bankroll = new ObservableField<long>();
}
