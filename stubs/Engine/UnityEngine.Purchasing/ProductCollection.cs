// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection: the store's products by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private readonly Dictionary<string, Product> _byId = new Dictionary<string, Product>();

		internal void Add(Product product)
		{
			_byId[product.definition.id] = product;
		}

		/// <summary>The product with this id, or null when the store has none.</summary>
		public Product WithID(string id)
		{
			Product product;
			if (id != null && _byId.TryGetValue(id, out product))
			{
				return product;
			}
			return null;
		}
	}
}
