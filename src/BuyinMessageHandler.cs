/*
 * Turns a buy-in ticket from the table server into a buy-in window. It marks the table's shared
 * window model as initialized and copies the ticket's minimum, maximum and money on table into it,
 * then asks the window factory for a window for this table's GID.
 */
using System;
using System.IO;
using CommonGame;
using Messages;

public class BuyinMessageHandler : TableConnectionMessageHandler
{
    public BuyinMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var message = new TicketBuyin();
        message.Deserialize(reader);

        var model = GameTableLogic.BuyInWindowModel;

        model.Initialized = true;
        model.Type.Value = BuyInType.BUY_IN;
        model.MinValue.Value = message.MinRequired;
        model.MaxValue.Value = message.MaxAllowed;
        model.MoneyOnTable.Value = message.MoneyOnTable;

        BuyInWindowView windowView = Singleton<WindowViewFactory>.Instance.CreateBuyInWindow(GameTableLogic.TableGID);

        // When the factory returns null, no window is shown, but the model keeps the new values.
        if (windowView != null)
        {
            Singleton<WindowsManager>.Instance.ShowWindow(windowView, windowView.Model.TableGID);
        }
    }
}
