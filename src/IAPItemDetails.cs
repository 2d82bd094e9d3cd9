/*
 * Combines a feed item with its store product: Make copies the item's ID, type, value and bonus
 * window, then adds the store's localized metadata. Price is the formatted display string, while
 * PriceValue and PriceCurrency hold the same price as a number and an ISO currency code.
 */
using UnityEngine.Purchasing;

public class IAPItemDetails : IAPItem
{
    public string Price;
    public string Title;
    public string Description;
	public decimal PriceValue;
	public string PriceCurrency;

	/// <summary>
	/// Builds a new object each call, so the IAPItem passed in is left unchanged.
	/// </summary>
	public static IAPItemDetails Make(IAPItem item, Product product)
    {
        IAPItemDetails details = new IAPItemDetails();
        details.ID = item.ID;
        details.Type = item.Type;
        details.Value = item.Value;
        details.BonusPercent = item.BonusPercent;
        details.TimestampStartBonus = item.TimestampStartBonus;
        details.TimestampEndBonus = item.TimestampEndBonus;
        details.Price = product.metadata.localizedPriceString;
        details.Title = product.metadata.localizedTitle;
        details.Description = product.metadata.localizedDescription;
		details.PriceValue = product.metadata.localizedPrice;
		details.PriceCurrency = product.metadata.isoCurrencyCode;
        return details;
    }
}
