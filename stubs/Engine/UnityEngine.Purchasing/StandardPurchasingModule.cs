// Stand-in for Unity IAP's UnityEngine.Purchasing.StandardPurchasingModule: the default store module (one
// instance; the stand-in store behind it is UnityPurchasing's own).
namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : IPurchasingModule
	{
		private static StandardPurchasingModule _instance;

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			if (_instance == null)
			{
				_instance = new StandardPurchasingModule();
			}
			return _instance;
		}
	}
}
