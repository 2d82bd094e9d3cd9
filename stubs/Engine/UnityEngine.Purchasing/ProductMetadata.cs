// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductMetadata: the store's localized price and texts of a
// product. The stand-in store sells everything at 0.99 USD and titles a product after its id.
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			localizedPrice = price;
		}

		public string localizedPriceString { get; private set; }

		public string localizedTitle { get; private set; }

		public string localizedDescription { get; private set; }

		public string isoCurrencyCode { get; private set; }

		public decimal localizedPrice { get; private set; }
	}
}
