/*
 * Item model for one buddy row: observable flags that the row view reacts to, plus the online
 * state, player ID and game list copied from a Buddy.
 */
using System.Collections.Generic;

public class BuddyModel : InfiniteListItemModel
{
    public ObservableField<bool> EvenListItem = new ObservableField<bool>(false);
    public ObservableField<bool> ModelUpdate = new ObservableField<bool>(false);
    public ObservableField<bool> Selected = new ObservableField<bool>(false);
    public bool Online = false;
    public int PlayerID;
    public List<BuddyGame> Games;

    /// <summary>
    /// Returns a new list of the games that have a non-empty TableGid and are not fast poker.
    /// </summary>
    public List<BuddyGame> GetTablesFromGame(int gameType)
    {
        return Games.FindAll(x => !string.IsNullOrEmpty(x.TableGid) && !x.IsFastPoker());
    }
}
