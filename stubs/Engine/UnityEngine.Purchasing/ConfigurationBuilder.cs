// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder: collects the products the client
// wants to sell before UnityPurchasing.Initialize.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ConfigurationBuilder
	{
		private readonly List<IPurchasingModule> _modules = new List<IPurchasingModule>();
		private readonly List<KeyValuePair<string, ProductType>> _products = new List<KeyValuePair<string, ProductType>>();

		private ConfigurationBuilder()
		{
		}

		/// <summary>The products added so far, in order (an id added twice is kept once).</summary>
		internal IReadOnlyList<KeyValuePair<string, ProductType>> Products
		{
			get { return _products; }
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			if (first == null)
			{
				throw new ArgumentNullException(nameof(first));
			}
			ConfigurationBuilder builder = new ConfigurationBuilder();
			builder._modules.Add(first);
			if (rest != null)
			{
				builder._modules.AddRange(rest);
			}
			return builder;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("A product needs an id", nameof(id));
			}
			_products.RemoveAll(p => p.Key == id);
			_products.Add(new KeyValuePair<string, ProductType>(id, type));
			return this;
		}
	}
}
