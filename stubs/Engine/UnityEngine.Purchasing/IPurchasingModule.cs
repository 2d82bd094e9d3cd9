// Stand-in for Unity IAP's UnityEngine.Purchasing.IPurchasingModule: a store module given to ConfigurationBuilder.
namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}
}
