// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing: starts the store with the products the
// client added. The stand-in store answers every purchase unpaid (PaymentDeclined); only a test may switch
// it to pay, through StandInPays.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		static UnityPurchasing()
		{
			EngineLoop.Resetting += () => StandInPays = false;
		}

		/// <summary>
		/// The stand-in's test switch (not a Unity IAP member): false (the default, and again after
		/// EngineLoop.Reset) makes every purchase fail with PaymentDeclined; a test that sets it to true
		/// gets paid purchases, handed to ProcessPurchase with a receipt.
		/// </summary>
		public static bool StandInPays { get; set; }

		/// <summary>
		/// Calls back the listener at once: OnInitialized with a controller holding the builder's products,
		/// or OnInitializeFailed(NoProductsAvailable) when none was added.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (listener == null)
			{
				throw new System.ArgumentNullException(nameof(listener));
			}
			if (builder == null)
			{
				throw new System.ArgumentNullException(nameof(builder));
			}
			if (builder.Products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StandInStore store = new StandInStore(listener, builder);
			listener.OnInitialized(store, store);
		}
	}
}
