// Stand-in for Unity IAP's UnityEngine.Purchasing.IStoreController: the products and purchases of a started store.
namespace UnityEngine.Purchasing
{
	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(string productId, string payload);

		void ConfirmPendingPurchase(Product product);
	}
}
