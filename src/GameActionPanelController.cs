/// <summary>
/// The action panel's clicks: the answers to the table's question (check/call, fold, raise) go to
/// the table through its logic as a poker query; the table buttons (stand up, rest, back, waiting
/// list, rebuy) go to the table connection as button clicks; leave closes the table.
/// </summary>
public class GameActionPanelController<TModel> : Controller<TModel> where TModel : GameActionPanelModel
{
    /// <summary>
    /// Calls when there is something to call, else checks.
    /// </summary>
    public void OnCheckClick(long callCost)
    {
        GameTableLogic logic = GetLogic();
        if (logic == null)
        {
            return;
        }

        if (callCost > 0 && logic.CanAnswer(PokerQueryType.CALL))
        {
            logic.Answer(PokerQueryType.CALL, callCost);
        }
        else if (logic.CanAnswer(PokerQueryType.CHECK))
        {
            logic.Answer(PokerQueryType.CHECK, 0);
        }
        else if (logic.CanAnswer(PokerQueryType.CALL))
        {
            logic.Answer(PokerQueryType.CALL, callCost);
        }
    }

    /// <summary>
    /// Folds; when checking costs nothing, the window asking "check instead?" opens first (it closes
    /// by itself when the fold button goes away).
    /// </summary>
    public void OnFoldClick(long callCost)
    {
        GameTableLogic logic = GetLogic();
        if (logic == null)
        {
            return;
        }

        if (callCost <= 0 && logic.CanAnswer(PokerQueryType.CHECK) && logic.CanAnswer(PokerQueryType.FOLD))
        {
            logic.ShowCheckFoldWindow(Model.ActiveFoldButtonInteractable);
            return;
        }

        if (!logic.Answer(PokerQueryType.FOLD, 0) && logic.CanAnswer(PokerQueryType.CHECK))
        {
            logic.Answer(PokerQueryType.CHECK, 0);
        }
    }

    /// <summary>
    /// Raises to the amount (clamped to the question's limits).
    /// </summary>
    public void OnRaiseClick(long raiseTo)
    {
        GameTableLogic logic = GetLogic();
        if (logic == null)
        {
            return;
        }

        long amount = raiseTo;
        if (logic.RaiseMax > 0 && amount > logic.RaiseMax)
        {
            amount = logic.RaiseMax;
        }

        if (amount < logic.RaiseMin)
        {
            amount = logic.RaiseMin;
        }

        if (!logic.Answer(PokerQueryType.RAISE, amount))
        {
            logic.Answer(PokerQueryType.RAISE_DOUBLE, amount);
        }
    }

    /// <summary>
    /// Changes the cards the hero picked at the hero's seat (bit i = the i-th card).
    /// </summary>
    public void OnDrawClick()
    {
        GameTableLogic logic = GetLogic();
        GameTableView view = Singleton<TableManager>.Instance.GetGameTableView(Model.TableGID);
        GameTableHeroSlotView heroSlot = view != null ? view.GetSlotView(0) as GameTableHeroSlotView : null;
        CardSet cards = heroSlot != null && heroSlot.Model != null ? heroSlot.Model.ShowCards.Value : null;
        long mask = 0;
        for (int i = 0; cards != null && i < cards.Count; i++)
        {
            mask |= cards[i].Selected ? 1L << i : 0;
        }

        if (logic != null)
        {
            logic.Answer(PokerQueryType.DRAW, mask);
        }
    }

    public void OnStandUpButtonClick()
    {
        SendButtonClicked(TablePlayerActionType.STAND_UP, 0);
        Singleton<EFGameStop>.Instance.UpdateSourceData(Singleton<TableManager>.Instance.TableIDFromTableGID(Model.TableGID), TablePlayerActionType.STAND_UP);
    }

    /// <summary>
    /// Rest: the hero sits out.
    /// </summary>
    public void OnRestButtonClick()
    {
        SendButtonClicked(TablePlayerActionType.SIT_OUT, 0);
        Singleton<EFGameStop>.Instance.UpdateSourceData(Singleton<TableManager>.Instance.TableIDFromTableGID(Model.TableGID), TablePlayerActionType.SIT_OUT);
    }

    /// <summary>
    /// Back: the hero sitting out plays again.
    /// </summary>
    public void OnBackButtonClick()
    {
        SendButtonClicked(TablePlayerActionType.IM_BACK, 0);
    }

    /// <summary>
    /// Joins the table's waiting list, or leaves it while waiting.
    /// </summary>
    public void OnWaitingButtonClick()
    {
        bool waiting = Model.PlayerIsWaiting.Value;
        if (SendButtonClicked(waiting ? TablePlayerActionType.LEAVE_WAITING_LIST : TablePlayerActionType.JOIN_WAITING_LIST, 0))
        {
            Model.PlayerIsWaiting.Value = !waiting;
        }
    }

    /// <summary>
    /// At a tournament table, the rebuy or add-on the table offers; at a cash table, more chips (the
    /// table answers with the buy-in window).
    /// </summary>
    public void OnRebuyButtonClick()
    {
        GameTableLogic logic = GetLogic();
        TablePlayerActionType action = TablePlayerActionType.ADD_MONEY;
        if (logic != null && logic.IsTournamentTable)
        {
            BitArray32 buttons = logic.HeroActionButtons;
            TablePlayerActionType[] offers =
            {
                TablePlayerActionType.REBUY, TablePlayerActionType.REBUY_DOUBLE, TablePlayerActionType.ADDON,
                TablePlayerActionType.REBUY_PLUS_ADDON
            };
            action = TablePlayerActionType.REBUY;
            foreach (TablePlayerActionType offer in offers)
            {
                if (buttons[(int)offer])
                {
                    action = offer;
                    break;
                }
            }
        }

        SendButtonClicked(action, 0);
    }

    /// <summary>
    /// A seated hero still playing is asked first (the close table window); otherwise the table's
    /// connection is closed, which closes the table.
    /// </summary>
    public void LeaveTableClick()
    {
        string tableGID = Model.TableGID;
        GameTableLogic logic = GetLogic();
        if (logic == null)
        {
            return;
        }

        HeroTournamentState heroTournamentState = logic.IsTournamentTable
            ? Singleton<TournamentsManager>.Instance.GetHeroTournamentState(logic.TournamentID)
            : null;
        if (logic.IsHeroOnTable() && (heroTournamentState == null || heroTournamentState.Status != TournamentPlayerStatus.FINISHED))
        {
            IWindow window = Singleton<WindowViewFactory>.Instance.CreateCloseTableWindow(tableGID);
            Singleton<WindowsManager>.Instance.ShowWindow(window, tableGID);
            return;
        }

        Singleton<ConnectionManager>.Instance.DisconnectFromTable(tableGID);
    }

    private GameTableLogic GetLogic()
    {
        return Model != null ? Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID) : null;
    }

    private bool SendButtonClicked(TablePlayerActionType action, int flags)
    {
        TableConnection connection = Model != null ? Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID) : null;
        if (connection == null)
        {
            return false;
        }

        connection.SendButtonClickedMessage(TablePlayerActionSourceType.GAME, action, flags);
        return true;
    }
}
