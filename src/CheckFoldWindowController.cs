/*
 * Handles a check or fold answer for a table: it sends a hand-action analytics event, then sends a
 * PokerQuery with the query type, step, answer category and amount over the table connection, and
 * finally triggers a table event with false.
 */
using UnityEngine;

public class CheckFoldWindowController<TModel> : Controller<TModel>
    where TModel : Model
{

    public void OnActionButtonClick(PokerQueryType pokerQueryType, int step, PokerAnswerCategory pokerAnswerCategory, string tableGID, long moneyCount)
    {
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGame>.Instance.CreateHandActionEvent(Singleton<TableManager>.Instance.GetGameTableLogic(tableGID), pokerQueryType, moneyCount, false));
        Singleton<ConnectionManager>.Instance.GetTableConnection(tableGID).SendPokerQueryMessage(new PokerQuery()
        {
            QueryType = pokerQueryType,
            Step = step,
            AnswerCategory = pokerAnswerCategory,
            MoneyCount = moneyCount
        });
        Singleton<TableManager>.Instance.TriggerTableEvent(tableGID, false);
    }

}
