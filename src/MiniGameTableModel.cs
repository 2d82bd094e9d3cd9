/// <summary>
/// The small preview of one open table: whether the hero sits there and holds cards, the time left
/// to act and whether the hero just won.
/// </summary>
public class MiniGameTableModel : Model
{
    public string TableGID;

    public float MaxTimeToMakeMove;

    public ObservableField<float> TimeToMakeMove = new ObservableField<float>(0f);
    public ObservableField<bool> IsHeroOnTable = new ObservableField<bool>();
    public ObservableField<bool> HaveCards = new ObservableField<bool>();
    public ObservableField<bool> Win = new ObservableField<bool>();
}
