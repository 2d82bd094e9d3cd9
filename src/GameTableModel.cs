/// <summary>
/// One open table as the table list and the windows see it; filled from the table's logic.
/// </summary>
public class GameTableModel : Model
{
    public ObservableField<string> TableGID = new ObservableField<string>();
    public ObservableField<GameType> GameType = new ObservableField<GameType>(global::GameType.UNDEFINED);
    public ObservableField<long> SmallBlind = new ObservableField<long>();
    public ObservableField<long> BigBlind = new ObservableField<long>();
    public ObservableField<int> TournamentID = new ObservableField<int>();
    public ObservableField<int> TournamentTemplateID = new ObservableField<int>();

    public BuyInWindowModel BuyInWindowModel;
}
