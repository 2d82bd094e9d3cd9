// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductType: the kind of a store product.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}
}
