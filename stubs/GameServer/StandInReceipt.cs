// Stand-in for the game's portal/server: reads a purchase receipt of the IAP stand-in's pay mode. Android: the
// signed data is the purchase JSON (orderId, packageName, productId, ...) and the signature is the base64 SHA-256
// of that text, as the stand-in store signs it. iOS: the receipt data is the product id. Anything else is not a
// receipt of that store.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public class StandInReceipt
{
	/// <summary>The order id (Android), or null (iOS receipts carry none).</summary>
	public string OrderId;

	public string ProductId;

	public string PackageName;

	/// <summary>The Android receipt, or null when the signature or the data is not the stand-in store's.</summary>
	public static StandInReceipt ParseAndroid(string signedData, string signature)
	{
		if (string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature))
		{
			return null;
		}
		string expected = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(signedData)));
		if (signature != expected)
		{
			return null;
		}
		try
		{
			using (JsonDocument document = JsonDocument.Parse(signedData))
			{
				JsonElement root = document.RootElement;
				if (root.ValueKind != JsonValueKind.Object)
				{
					return null;
				}
				StandInReceipt receipt = new StandInReceipt
				{
					OrderId = Text(root, "orderId"),
					ProductId = Text(root, "productId"),
					PackageName = Text(root, "packageName"),
				};
				return string.IsNullOrEmpty(receipt.OrderId) || string.IsNullOrEmpty(receipt.ProductId) ? null : receipt;
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>The iOS receipt (its data is the product id), or null when empty.</summary>
	public static StandInReceipt ParseIos(string receiptData)
	{
		return string.IsNullOrEmpty(receiptData) ? null : new StandInReceipt { ProductId = receiptData };
	}

	private static string Text(JsonElement root, string name)
	{
		JsonElement value;
		return root.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
	}
}
