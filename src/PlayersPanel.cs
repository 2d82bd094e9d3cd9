using UnityEngine;

/// <summary>
/// The players page of the career view: the list of friends, or of a table's players, with one
/// of them selected.
/// </summary>
public class PlayersPanel : View<PlayersPanelModel, EmptyController<PlayersPanelModel>>
{
    [SerializeField]
    private PlayerContentListView _playerContentList;

    protected override void Bind()
    {
        base.Bind();

        // The list view rebuilds its items from this model; the previous model is unbound first.
        PlayerContentListModel listModel = new PlayerContentListModel();
        listModel.BuddiesList = Model.BuddiesList ?? new ObservableList<Buddy>();
        listModel.SelectedPlayerID = Model.SelectedPlayerID;
        _playerContentList.Model = listModel;
    }
}
