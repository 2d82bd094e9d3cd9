/// <summary>
/// Holds the observable buddy list and the player ID to preselect.
/// </summary>
public class PlayerContentListModel : Model
{
    public ObservableList<Buddy> BuddiesList;
    public int SelectedPlayerID;
}
