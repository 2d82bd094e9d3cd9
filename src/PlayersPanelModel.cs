/// <summary>
/// Players shown on the buddies page: the friends list or the players at a table. A
/// SelectedPlayerID of 0 selects nobody.
/// </summary>
public class PlayersPanelModel : Model
{
    public ObservableList<Buddy> BuddiesList;
    public PlayersPanelType PanelType;
    public int SelectedPlayerID;
}
