/// <summary>
/// Stores the auto top-up and auto rebuy settings, sends an analytics setting-change event for
/// each, and sends buy-in requests carrying the chip amount as MoneyRequested on the table's
/// connection. Each setter receives both toggle states. When both are on, the setter calls the
/// other setter to switch the other option off, so turning one on turns the other off.
/// </summary>
public class BuyInWindowController<TModel> : Controller<TModel>
    where TModel : Model
{
    public void SetAutoTopUp(bool autoTopUpActive, bool autoRebuyActive)
    {
        Singleton<ClientSettingsService>.Instance.AutoTopUp.Value = autoTopUpActive;
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("auto_top_up", autoTopUpActive));

        if (autoTopUpActive && autoRebuyActive)
        {
            SetAutoRebuy(true, false);
        }
    }

    public void SetAutoRebuy(bool autoTopUpActive, bool autoRebuyActive)
    {
        Singleton<ClientSettingsService>.Instance.AutoRebuy.Value = autoRebuyActive;
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("auto_rebuy", autoRebuyActive));

        if (autoTopUpActive && autoRebuyActive)
        {
            SetAutoTopUp(false, true);
        }
    }

    public void SendBuyInMessage(long gamechips, string tableGID)
    {
        Singleton<ConnectionManager>.Instance.GetTableConnection(tableGID).SendBuyInMessage(new TicketBuyin() { MoneyRequested = gamechips });
    }
}
