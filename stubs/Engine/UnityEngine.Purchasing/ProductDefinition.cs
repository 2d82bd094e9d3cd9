// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductDefinition: the id of a store product.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		internal ProductDefinition(string id)
		{
			this.id = id;
		}

		public string id { get; private set; }
	}
}
