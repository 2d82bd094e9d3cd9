// Stand-in for Unity IAP's UnityEngine.Purchasing.PurchaseProcessingResult: what the listener answers to
// ProcessPurchase. Pending keeps the transaction open until IStoreController.ConfirmPendingPurchase.
namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Pending
	}
}
