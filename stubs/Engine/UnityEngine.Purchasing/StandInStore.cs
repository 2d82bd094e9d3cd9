// Stand-in for the store behind Unity IAP (not a Unity type): the controller and extensions that
// UnityPurchasing.Initialize hands to the listener. Purchases fail with PaymentDeclined unless
// UnityPurchasing.StandInPays is set; a paid purchase carries a JSON receipt
// {"Store":"StandIn","TransactionID":"<guid>","Payload":...} and stays pending until ConfirmPendingPurchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		internal const decimal Price = 0.99m;
		internal const string CurrencyCode = "USD";

		// Plain JSON text (quotes escaped as \", not \u0022), as stores write their receipts.
		private static readonly JsonSerializerOptions ReceiptJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private readonly IStoreListener _listener;
		private readonly ProductCollection _products = new ProductCollection();
		private readonly HashSet<string> _pending = new HashSet<string>();
		private Action<Product> _deferredListener;

		internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
		{
			_listener = listener;
			foreach (KeyValuePair<string, ProductType> entry in builder.Products)
			{
				_products.Add(MakeProduct(entry.Key, true));
			}
		}

		public ProductCollection products
		{
			get { return _products; }
		}

		public void InitiatePurchase(string productId, string payload)
		{
			Product product = _products.WithID(productId);
			if (product == null || !product.availableToPurchase)
			{
				_listener.OnPurchaseFailed(product ?? MakeProduct(productId, false), PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (_pending.Contains(productId))
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				return;
			}
			if (!UnityPurchasing.StandInPays)
			{
				Debug.Log("Stand-in store: purchase of " + productId + " declined (unpaid)");
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			string transactionId = Guid.NewGuid().ToString();
			var receipt = new Dictionary<string, string>
			{
				{ "Store", "StandIn" },
				{ "TransactionID", transactionId },
				{ "Payload", ReceiptPayload(productId, transactionId, payload) }
			};
			product.receipt = JsonSerializer.Serialize(receipt, ReceiptJson);
			_pending.Add(productId);
			Debug.Log("Stand-in store: purchase of " + productId + " paid, payload " + payload);
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		/// <summary>Ends a pending purchase; the consumed product has no receipt afterwards.</summary>
		public void ConfirmPendingPurchase(Product product)
		{
			if (product == null)
			{
				throw new ArgumentNullException(nameof(product));
			}
			if (_pending.Remove(product.definition.id))
			{
				product.receipt = null;
			}
			else
			{
				Debug.LogWarning("Stand-in store: no pending purchase of " + product.definition.id);
			}
		}

		public T GetExtension<T>()
		{
			if (this is T extension)
			{
				return extension;
			}
			return default(T);
		}

		/// <summary>Nothing was bought outside this session, so restoring succeeds with nothing to hand back.</summary>
		public void RestoreTransactions(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}

		/// <summary>Kept; the stand-in store never defers a purchase, so it is not called.</summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback)
		{
			_deferredListener = callback;
		}

		/// <summary>
		/// The store's payload of the receipt. On Android it is, as that store gives it, a JSON object whose
		/// "json" is the purchase data (orderId, packageName, productId, purchaseTime, developerPayload) and
		/// whose "signature" is the base64 SHA-256 of that text (the stand-in store's own signature); on other
		/// platforms it is the product id.
		/// </summary>
		private static string ReceiptPayload(string productId, string transactionId, string developerPayload)
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				return productId;
			}
			var purchase = new Dictionary<string, object>
			{
				{ "orderId", transactionId },
				{ "packageName", Application.identifier },
				{ "productId", productId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "developerPayload", developerPayload ?? string.Empty }
			};
			string json = JsonSerializer.Serialize(purchase, ReceiptJson);
			string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", signature } }, ReceiptJson);
		}

		private static Product MakeProduct(string id, bool available)
		{
			ProductMetadata metadata = new ProductMetadata(
				"$" + Price.ToString("0.00", CultureInfo.InvariantCulture),
				TitleFromId(id),
				"Stand-in store product " + id,
				CurrencyCode,
				Price);
			return new Product(new ProductDefinition(id), metadata, available);
		}

		/// <summary>"com.example.poker.chips_100k" gives "Chips 100k".</summary>
		private static string TitleFromId(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Empty;
			}
			string last = id.Substring(id.LastIndexOf('.') + 1).Replace('_', ' ').Trim();
			if (last.Length == 0)
			{
				return id;
			}
			return char.ToUpperInvariant(last[0]) + last.Substring(1);
		}
	}
}
