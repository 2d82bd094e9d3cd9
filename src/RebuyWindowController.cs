/*
 * Sends tournament rebuy and add-on commands on the table's own connection and then reports an
 * analytics event. When no connection exists for the table, both the command and the event are
 * dropped. It also opens the gamechips shop tagged with the rebuy window source.
 */
using Core.ErrorCodes;
using Core.Views;
using Core.Views.InputActionServices;
using Core.Views.Windows;


using UnityEngine;
using UnityEngine.UI;

using Zenject;

public class RebuyWindowController<TModel> : Controller<TModel> where TModel : Model
{
    public RebuyWindowController() : base()
    {
    }
    
    public void BuyGameChipsClicked()
    {
        ViewsManager.Instance.ShowGamechipsShop("rebuy_window");
    }

    public void SendRebuyRequest(RebuyWindowModel model, UserCommandType request, string source)
    {
        var connection = ConnectionManager.Instance.GetTableConnection(model.TableGID);

        if (connection != null)
        {
            connection.SendUserCommandMessage(request);
            SendAnalyticEvent(model, request, source);
        }
    }

    private void SendAnalyticEvent(RebuyWindowModel model, UserCommandType request, string source)
    {
        // Only the two add-on command types count as "addon"; every other request, including the
        // decline command, is logged as "rebuy" with the rebuy stack.
        string actionName = (request == UserCommandType.EUCMD_TOURNAMENT_ADDON || request == UserCommandType.EUCMD_TOURNAMENT_REBUY_PLUS_ADDON) ?
            "addon" : "rebuy";
        int stack = (actionName == "rebuy") ? model.StackRebuy : model.StackAddon;
        AnalyticsManager.Instance.Send(EFGame.Instance.CreateRebuyAddonEvent(model.TournamentID, actionName, model.Rebuy, stack, source));
    }
}
