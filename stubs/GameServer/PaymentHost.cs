// Stand-in for the game's portal/server: pay2.garvotia.example, the payment host. The item list
// (android_def.php, iphone_def.php) and the receipt checks (android_cb.php, iphone_cb.php). Only a receipt that
// the IAP stand-in's pay mode made (see StandInReceipt) for a listed item credits the player (chips, or gold for
// gold items, by the item's amount with its bonus); anything else is refused.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class PaymentHost
{
	public const string Name = "pay2.garvotia.example";

	/// <summary>The receipt feeds' secret (the client's IAPReceiptFeed.GetSecret); signed requests carry "sig".</summary>
	public const string Secret = "PAYMENT_SECRET_PLACEHOLDER";

	public const string DefaultAppName = "com.example.poker.texas";

	private static int _creditCount;

	/// <summary>How many purchases were credited since start.</summary>
	public static int CreditCount
	{
		get { return _creditCount; }
	}

	public static async Task HandleAsync(HttpContext context)
	{
		string path = context.Request.Path.Value ?? "/";
		FormData query = FormData.FromQuery(context.Request);
		switch (path)
		{
			case "/":
			case "/android_def.php":
			case "/iphone_def.php":
				await Router.WriteAsync(context, 200, "text/xml", ItemsXml(query));
				break;
			case "/android_cb.php":
				await Router.WriteAsync(context, 200, "application/json", AndroidReceipt(await FormData.FromBodyAsync(context.Request)));
				break;
			case "/iphone_cb.php":
				await Router.WriteAsync(context, 200, "text/plain", IosReceipt(query, await FormData.FromBodyAsync(context.Request)));
				break;
			default:
				await Router.NotFoundAsync(context);
				break;
		}
	}

	/// <summary>The items on sale for app_name: chips (in_app_type normal) and gold (service 6).</summary>
	public static List<PaymentItem> Items(string appName)
	{
		if (string.IsNullOrEmpty(appName))
		{
			appName = DefaultAppName;
		}
		return new List<PaymentItem>
		{
			new PaymentItem(appName + ".chips1", 50000, 0, false),
			new PaymentItem(appName + ".chips2", 150000, 0, false),
			new PaymentItem(appName + ".chips3", 500000, 10, false),
			new PaymentItem(appName + ".chips4", 1500000, 20, false),
			new PaymentItem(appName + ".gold1", 50, 0, true),
			new PaymentItem(appName + ".gold2", 200, 10, true),
			new PaymentItem(appName + ".bundle1", 1000000, 0, false, "bundle"),
			new PaymentItem(appName + ".offer1", 100000, 0, false, "subscribe_offer"),
		};
	}

	/// <summary>
	/// &lt;items&gt;&lt;item id APPLE_ID amount value service in_app_type promotion_type bonus_percent
	/// timestamp_start_next timestamp_end_current/&gt;...&lt;/items&gt;; a bonus runs for the day of the request.
	/// </summary>
	private static string ItemsXml(FormData query)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		long dayEnd = now - now % 86400 + 86400;
		StringBuilder builder = new StringBuilder("<items>");
		foreach (PaymentItem item in Items(query["app_name"]))
		{
			builder.Append("<item");
			Attribute(builder, "id", item.Id);
			Attribute(builder, "APPLE_ID", item.Id);
			Attribute(builder, "amount", item.Amount.ToString());
			Attribute(builder, "value", item.Amount.ToString());
			Attribute(builder, "service", item.Service.ToString());
			Attribute(builder, "in_app_type", item.Gold ? "gold" : "normal");
			Attribute(builder, "promotion_type", item.PromotionType ?? (item.Gold ? "gold" : "normal"));
			Attribute(builder, "bonus_percent", item.BonusPercent.ToString());
			Attribute(builder, "timestamp_start_next", item.BonusPercent > 0 ? (dayEnd + 86400).ToString() : "0");
			Attribute(builder, "timestamp_end_current", item.BonusPercent > 0 ? dayEnd.ToString() : "0");
			builder.Append("/>");
		}
		builder.Append("</items>");
		return builder.ToString();
	}

	/// <summary>{"array":[{"orderId","status":"ok"|"refused","description"}]} for the signed form of android_cb.php.</summary>
	private static string AndroidReceipt(FormData form)
	{
		string orderId;
		string result;
		if (!form.HasValidSignature(Secret))
		{
			orderId = string.Empty;
			result = "bad signature";
		}
		else
		{
			StandInReceipt receipt = StandInReceipt.ParseAndroid(form.Get("signed_data"), form.Get("signature"));
			orderId = receipt == null ? string.Empty : receipt.OrderId;
			result = Credit(form.GetInt("pid"), form.Get("app_name"), null, receipt);
		}
		Dictionary<string, object> entry = new Dictionary<string, object>
		{
			{ "orderId", orderId },
			{ "status", result == null ? "ok" : "refused" },
			{ "description", result ?? "credited" },
		};
		return JsonSerializer.Serialize(new Dictionary<string, object> { { "array", new List<object> { entry } } });
	}

	/// <summary>"OK", or "ERROR: reason", for iphone_cb.php (signed query, body receiptdata).</summary>
	private static string IosReceipt(FormData query, FormData form)
	{
		if (!query.HasValidSignature(Secret))
		{
			return "ERROR: bad signature";
		}
		string result = Credit(query.GetInt("pid"), query.Get("app_name"), query.Get("product_id"), StandInReceipt.ParseIos(form.Get("receiptdata")));
		return result == null ? "OK" : "ERROR: " + result;
	}

	/// <summary>Credits the item of a stand-in receipt to the player; null when done, else the reason of refusal.</summary>
	private static string Credit(int playerId, string appName, string productId, StandInReceipt receipt)
	{
		if (receipt == null)
		{
			return "not a receipt of the stand-in store";
		}
		if (receipt.PackageName != null && !string.IsNullOrEmpty(appName) && receipt.PackageName != appName)
		{
			return "receipt is for another app";
		}
		if (productId != null && productId != receipt.ProductId)
		{
			return "receipt is for another product";
		}
		PaymentItem item = Items(appName).Find(i => i.Id == receipt.ProductId);
		if (item == null)
		{
			return "unknown product " + receipt.ProductId;
		}
		Account account = AccountStore.FindById(playerId);
		if (account == null)
		{
			return "unknown player " + playerId;
		}
		lock (AccountStore.SyncRoot)
		{
			if (receipt.OrderId != null && !account.CreditedOrders.Add(receipt.OrderId))
			{
				// Already credited: confirmed again, not credited twice.
				return null;
			}
			if (item.Gold)
			{
				account.Gold += (int)item.AmountWithBonus;
			}
			else
			{
				account.Chips += item.AmountWithBonus;
			}
			_creditCount++;
		}
		Console.WriteLine("GameServer: " + item.Id + " credited to " + account.Id + " (+" + item.AmountWithBonus + (item.Gold ? " gold" : " chips") + ")");
		LobbyOffers.Credited(account, item);
		LobbyUserCommands.SendTokensToPlayer(account.Id);
		return null;
	}

	private static void Attribute(StringBuilder builder, string name, string value)
	{
		builder.Append(' ').Append(name).Append("=\"").Append(SecurityElement.Escape(value)).Append('"');
	}
}
