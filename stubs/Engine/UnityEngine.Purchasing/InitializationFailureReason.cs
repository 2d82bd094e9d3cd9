// Stand-in for Unity IAP's UnityEngine.Purchasing.InitializationFailureReason: why the store did not start.
namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		/// <summary>The client added no product, so there is nothing to sell.</summary>
		NoProductsAvailable
	}
}
