/// <summary>
/// Player currency balances in observable fields: game chips, gold, and bronze, silver and golden
/// arena tickets.
/// </summary>
public class PlayerInfoMoney
{
	public ObservableField<long> Gamechips = new ObservableField<long>();
	public ObservableField<int> Gold = new ObservableField<int>();

	public ObservableField<int> BronzeArenaTickets = new ObservableField<int>();
	public ObservableField<int> SilverArenaTickets = new ObservableField<int>();
	public ObservableField<int> GoldenArenaTickets = new ObservableField<int>();

}
