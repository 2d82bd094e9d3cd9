/*
 * Actions behind the out-of-gamechips window. It opens the gold or gamechips shop with the
 * window's source tag, or sends the lobby a request for a cheaper seat. For cash tables that
 * request is a quick start; for arenas it is a join-by-template, where the id is a template id. It
 * also disconnects from the current table.
 */
using Core.Views;


class OutOfGamechipsWindowController<TModel> : Controller<TModel> where TModel : Model
{
    public OutOfGamechipsWindowController() : base()
    {
    }

    public void OpenShop(bool openGoldShop)
    {
        if (openGoldShop)
        {
            ViewsManager.Instance.ShowGoldShop("out_of_gamechips_window");
        }
        else
        {
            ViewsManager.Instance.ShowGamechipsShop("out_of_gamechips_window");
        }
    }

    public void OpenTableOnLowerStake(int stakeId, GameType gameType, long buyIn, bool isArena)
    {
        if(!isArena)
        {
            ConnectionManager.Instance.VirtualLobbyConnection.SendQuickStartMessage(stakeId, gameType, buyIn);
        }
        else
        {
            // For arenas stakeId carries a template id, and gameType and buyIn are not sent.
            ConnectionManager.Instance.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE, stakeId);
        }
    }

    public void CloseTable(string tableGID)
    {
        ConnectionManager.Instance.DisconnectFromTable(tableGID);
    }
}
