/*
 * Infinite list of buddy rows that keeps the alternating-row flags and the per-row selection flags
 * up to date. Row clicks are passed out through OnSelectedBuddyChanged rather than changing the
 * selection here. Setting Selected marks only the matching row.
 */
using System;
using UnityEngine;

public class PlayerList : InfiniteList<BuddyModel, BuddyView, InfiniteListItemController<BuddyModel>>
{
    /// <summary>
    /// Raised when a row is clicked; the list does not change Selected by itself.
    /// </summary>
    public Action<BuddyModel> OnSelectedBuddyChanged;

    [SerializeField]
    private bool TwoColorElementList;

    private BuddyModel _selected;

    public BuddyModel Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
            OnSelectedChanged(value);
        }
    }

    public override void AddItem(BuddyModel item)
    {
        // Uses the count before the add. With TwoColorElementList set, the first row (count 0) is
        // even and the second (count 1) is not.
        item.EvenListItem.ForceValue = Items.Count % 2 == 0 && TwoColorElementList;
        base.AddItem(item);
    }

    public override void InsertItem(BuddyModel item, int index)
    {
        base.InsertItem(item, index);

        // Inserting, removing or moving shifts the later indexes, so the even flag of every row is
        // recomputed.
        RefreshEvenListItems();
    }

    public override void RemoveItem(BuddyModel item)
    {
        base.RemoveItem(item);

        RefreshEvenListItems();
    }

    public override void MoveItem(BuddyModel item, int destinationIndex)
    {
        base.MoveItem(item, destinationIndex);

        RefreshEvenListItems();
    }

    /// <summary>
    /// Linear search by player ID; returns null when no row matches.
    /// </summary>
    public BuddyModel GetItem(int playerID)
    {
        foreach (var item in Items)
        {
            if (item.PlayerID == playerID)
            {
                return item;
            }
        }
        return null;
    }

    public void OnTableWithBuddies(string tableGID, bool isHeroOnTable)
    {
        foreach (var buddy in Items)
        {
            var games = buddy.GetTablesFromGame(Singleton<ConnectionManager>.Instance.GameNumber);

            foreach (var game in games)
            {
                // Sets IsTableOpen on each of the buddy's filtered tables whose GID matches. Every
                // buddy gets ModelUpdate set afterwards, whether or not a table matched.
                if (game.TableGid.Equals(tableGID))
                    game.IsTableOpen = isHeroOnTable;
            }

            buddy.ModelUpdate.ForceValue = true;
        }
    }

    public int FirstOfflineBuddyIndex()
    {
        // Returns -1 when every buddy is online.
        return Items.FindIndex(x => !x.Online);
    }

    protected override bool IsScrollAutoMovePermitted()
    {
        return _lastAddedItem != null;
    }

    protected override void OnViewCreate(BuddyView view)
    {
        base.OnViewCreate(view);
        view.OnClick += OnItemClick;
    }

    private void OnItemClick(BuddyModel item)
    {
        if (OnSelectedBuddyChanged != null)
            OnSelectedBuddyChanged(item);
    }

    private void RefreshEvenListItems()
    {
        for (int i = 0; i < Items.Count; i++)
            Items[i].EvenListItem.ForceValue = i % 2 == 0 && TwoColorElementList;
    }

    private void OnSelectedChanged(BuddyModel buddyModel)
    {
        // Only the row equal to the new value gets true; passing null clears all rows.
        foreach (var item in Items)
            item.Selected.Value = (item == buddyModel);
    }
}
