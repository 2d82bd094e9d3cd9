// Stand-in for Unity IAP's UnityEngine.Purchasing.IAppleExtensions: restoring transactions and deferred purchases.
using System;

namespace UnityEngine.Purchasing
{
	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);

		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}
}
