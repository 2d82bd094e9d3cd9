/// <summary>
/// Builds "shop" category analytics events for opening the shop, starting a transaction and showing
/// a context offer; each method calls CreateEvent and then copies its arguments into parameters.
/// </summary>
public class EFShop : EventFactoryBase<EFShop>
{
    public AnalyticsEvent CreateShopOpenEvent(string source, string tabName, string specialOfferName, int marketLevel)
    {
        // The shop-open event is sent as bazar_open, and the transaction start below is sent as
        // bazar_transaction.
        var analyticsEvent = CreateEvent("shop", "bazar_open");
        analyticsEvent.AddParam("Source", source);
        analyticsEvent.AddParam("Tab", tabName);
        analyticsEvent.AddParam("Special_offer", specialOfferName);
        analyticsEvent.AddParam("Market_lvl", marketLevel);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateTransactionStartEvent(string itemID, float price, string currency, int happyHours, int marketLevel)
    {
        var analyticsEvent = CreateEvent("shop", "bazar_transaction");
        analyticsEvent.AddParam("Item_ID", itemID);
        // Price is passed as a float, with its currency in a separate parameter.
        analyticsEvent.AddParam("Price", price);
        analyticsEvent.AddParam("Currency", currency);
        analyticsEvent.AddParam("Happy_hours", happyHours);
        analyticsEvent.AddParam("Market_lvl", marketLevel);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateShowContextOfferEvent(string package)
    {
        var analyticsEvent = CreateEvent("shop", "context_offer");
        analyticsEvent.AddParam("Package", package);

        return analyticsEvent;
    }
}
