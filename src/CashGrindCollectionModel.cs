/// <summary>
/// Holds an observable integer that selects which collection the view shows.
/// </summary>
public class CashGrindCollectionModel : Model
{
	public ObservableField<int> Level = new ObservableField<int>();
}
