/*
 * Mirrors the model's observable Buddy list into a PlayerList of BuddyModel rows, keeping online
 * buddies ahead of offline ones and one row selected. Buddy additions, updates and removals are
 * applied to the rows, and so are table additions and removals from TableManager. Clicks in the
 * list come back through SetSelected. Bind fills the list before subscribing to changes, and
 * Unbind clears both the list and the selection.
 */
using UnityEngine;
using UnityEngine.UI;

class PlayerContentListView : View<PlayerContentListModel, EmptyController<PlayerContentListModel>>
{
    [SerializeField]
    PlayerList _buddyList;

    /// <summary>
    /// The currently selected row, kept equal to _buddyList.Selected by SetSelected.
    /// </summary>
    public ObservableField<BuddyModel> Selected = new ObservableField<BuddyModel>();

    protected override void Bind()
    {
        base.Bind();

        // The existing buddies are loaded before the change events are subscribed.
        InitBuddyList();

        Model.BuddiesList.ItemAdded += AddItem;
        Model.BuddiesList.ItemUpdated += UpdateItem;
        Model.BuddiesList.ItemRemoved += RemoveItem;

        Singleton<TableManager>.Instance.GameTablesModel.Tables.ItemAdded += AddTable;
        Singleton<TableManager>.Instance.GameTablesModel.Tables.ItemRemoved += RemoveTable;

        _buddyList.OnSelectedBuddyChanged += SetSelected;
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.BuddiesList.ItemAdded -= AddItem;
        Model.BuddiesList.ItemUpdated -= UpdateItem;
        Model.BuddiesList.ItemRemoved -= RemoveItem;

        if (Singleton<TableManager>.Instance != null)
        {
            Singleton<TableManager>.Instance.GameTablesModel.Tables.ItemAdded -= AddTable;
            Singleton<TableManager>.Instance.GameTablesModel.Tables.ItemRemoved -= RemoveTable;
        }

        _buddyList.OnSelectedBuddyChanged -= SetSelected;

        _buddyList.Clear();
        SetSelected(null);
    }

    private void InitBuddyList()
    {
        foreach (Buddy buddy in Model.BuddiesList)
        {
            CreateBuddyListItem(buddy);
        }

        // Selects the first row by default, then a nonzero SelectedPlayerID overrides that choice.
        // If no row has that ID, GetItem returns null and the selection becomes null.
        UpdateDefaultSelection();

        if (Model.SelectedPlayerID != 0)
        {
            SetSelected(_buddyList.GetItem(Model.SelectedPlayerID));
        }
    }

    private void CreateBuddyListItem(Buddy buddy)
    {
        var model = new BuddyModel();
        model.Online = buddy.Online;
        model.PlayerID = buddy.ID;
        model.Games = buddy.Games;

        // Online buddies go to the top and offline ones to the end. Loading A online, B offline
        // and C online gives the order C, A, B.
        if (model.Online)
            _buddyList.InsertItem(model, 0);
        else
            _buddyList.AddItem(model);
    }

    private void AddItem(Buddy buddy)
    {
        CreateBuddyListItem(buddy);
    }

    private void UpdateItem(int index, Buddy buddy)
    {
        var model = _buddyList.GetItem(buddy.ID);

        // An update for a buddy with no row is handled as an add.
        if (model == null)
            AddItem(buddy);
        else
        {
            bool wasOnline = model.Online;
            // Read before Online changes, so it gives the offline boundary as it stood before this
            // update.
            int firstOfflineBuddyIndex = _buddyList.FirstOfflineBuddyIndex();

            model.Online = buddy.Online;
            model.Games = buddy.Games;
            model.ModelUpdate.ForceValue = true;

            SetItemPosition(model, wasOnline, firstOfflineBuddyIndex);
        }
    }

    private void RemoveItem(Buddy buddy)
    {
        var model = _buddyList.GetItem(buddy.ID);

        if (model != null)
        {
            // Nothing may be selected yet, e.g. when the list started empty.
            if (Selected.Value != null && Selected.Value.PlayerID == buddy.ID)
                Selected.Value = null;

            // If the removed row was the selected one, the selection was cleared above, so the
            // default selection then picks the first remaining row.
            _buddyList.RemoveItem(model);
            UpdateDefaultSelection();
        }
    }

    private void AddTable(GameTableModel item)
    {
        _buddyList.OnTableWithBuddies(item.TableGID.Value, true);
    }

    private void RemoveTable(GameTableModel item)
    {
        _buddyList.OnTableWithBuddies(item.TableGID.Value, false);
    }

    private void SetItemPosition(BuddyModel model, bool previousOnlineState, int firstOfflineIndex)
    {
        // Rows move only when the online state flipped. A buddy coming online moves to index 0. A
        // buddy going offline moves to the first offline index captured before the change, or to
        // Count when every row was online.
        if (model.Online == previousOnlineState)
            return;

        if (!previousOnlineState)
            _buddyList.MoveItem(model, 0);
        else
            _buddyList.MoveItem(model, firstOfflineIndex == -1 ? _buddyList.Count : firstOfflineIndex);
    }

    /// <summary>
    /// Acts only when nothing is selected and the list has rows.
    /// </summary>
    private void UpdateDefaultSelection()
    {
        if (Selected.Value == null && _buddyList.Count > 0)
            SetSelected(_buddyList.Items[0]);
    }

    private void SetSelected(BuddyModel buddy)
    {
        Selected.Value = buddy;
        _buddyList.Selected = buddy;
    }
}
