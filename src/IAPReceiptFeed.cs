/*
 * Sends a completed store purchase to the payment host for verification and reports the outcome
 * through onSuccess or onFailure. RequestFeedDataAsync decodes the Unity IAP receipt. Fake-store
 * receipts then short-circuit through a coroutine; other receipts are posted via
 * DataFeedDownloader with player and price details, in a layout that differs by platform. Each
 * platform's reply goes to its own parser, which decides success.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPReceiptFeed : DataFeedBase
{
	/// <summary>
	/// Matches the JSON envelope of product.receipt; only Store and Payload are read here.
	/// </summary>
	public class PurchaseReceipt
	{
		public string Store;

		public string TransactionID;

		public string Payload;
	}

	/// <summary>
	/// On Android the receipt's Payload is itself JSON holding the signed purchase data and its
	/// signature.
	/// </summary>
	public class GooglePlayPayload
	{
		public string json;

		public string signature;
	}

	public class GooglePlayResponseItem
	{
		public string orderId;

		public string status;

		public string description;
	}

	/// <summary>
	/// Expected Android reply; only the first item's status is checked.
	/// </summary>
	public class GooglePlayResponse
	{
		public GooglePlayResponseItem[] array;
	}

	private int _playerId;

	private int _gameNumber;

	private int _affiliateId;

	private string _siteUrl;

	private const string ANDROID_PAYMENT_VERIFICATION_API_VERSION = "4.0";

	private const string IOS_PAYMENT_VERIFICATION_API_VERSION = "6.0";

	public IAPReceiptFeed(string xmlHost, int gameNumber, int affiliateId, int playerId)
		: base(xmlHost)
	{
		_playerId = playerId;
		_gameNumber = gameNumber;
		_affiliateId = affiliateId;
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			_siteUrl = "iphone_cb.php";
			break;
		case RuntimePlatform.Android:
			_siteUrl = "android_cb.php";
			break;
		default:
			_siteUrl = string.Empty;
			break;
		}
	}

	public void RequestFeedDataAsync(Product product, int service, Action<Product> onSuccess, Action<Product, string> onFailure)
	{
		SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
		SortedDictionary<string, List<string>> postParams = new SortedDictionary<string, List<string>>();
		PurchaseReceipt purchaseReceipt = JsonConvert.DeserializeObject<PurchaseReceipt>(product.receipt);
		// Fake-store receipts never reach the server and succeed after the end of the current
		// frame.
		if (purchaseReceipt.Store == "fake")
		{
			Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(FakeStoreProcess(product, onSuccess));
		}
		else
		{
			// iOS puts all identifying fields in the query and only the receipt payload, as
			// receiptdata, in the POST body.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				urlParams.Add("api_ver", GetSingleURLElement("6.0"));
				urlParams.Add("app_name", GetSingleURLElement(Application.identifier));
				urlParams.Add("app_ver", GetSingleURLElement(Application.version));
				urlParams.Add("pid", GetSingleURLElement(_playerId.ToString()));
				urlParams.Add("gg", GetSingleURLElement(Utilities.GameNumberToGG(_gameNumber).ToString()));
				urlParams.Add("aff", GetSingleURLElement(_affiliateId.ToString()));
				urlParams.Add("service", GetSingleURLElement(service.ToString()));
				urlParams.Add("user_currency", GetSingleURLElement(product.metadata.isoCurrencyCode));
				urlParams.Add("user_price", GetSingleURLElement(product.metadata.localizedPrice.ToString()));
				urlParams.Add("product_id", GetSingleURLElement(product.definition.id));
				postParams.Add("receiptdata", GetSingleURLElement(purchaseReceipt.Payload));
				string postData = FormatPostData(postParams, true, false);
				string url = FormatFeedURL(urlParams, true);
				Singleton<DataFeedDownloader>.Instance.PostDataAsync(url, delegate(string response)
				{
					ParseResponseIos(response, product, onSuccess, onFailure);
				}, postData);
			}
			// Android sends everything in the POST body, and its URL is formatted from the
			// still-empty query parameters. The two platform checks exclude each other; on any
			// other platform no request is sent and neither callback fires.
			if (Application.platform == RuntimePlatform.Android)
			{
				postParams.Add("api_ver", GetSingleURLElement("4.0"));
				postParams.Add("app_name", GetSingleURLElement(Application.identifier));
				postParams.Add("app_ver", GetSingleURLElement(Application.version));
				postParams.Add("pid", GetSingleURLElement(_playerId.ToString()));
				postParams.Add("gg", GetSingleURLElement(Utilities.GameNumberToGG(_gameNumber).ToString()));
				postParams.Add("aff", GetSingleURLElement(_affiliateId.ToString()));
				postParams.Add("service", GetSingleURLElement(service.ToString()));
				postParams.Add("user_currency", GetSingleURLElement(product.metadata.isoCurrencyCode));
				postParams.Add("user_price", GetSingleURLElement(product.metadata.localizedPrice.ToString()));
				// The store payload is unwrapped so the signed data and its signature travel as
				// separate fields.
				GooglePlayPayload googlePlayPayload = JsonConvert.DeserializeObject<GooglePlayPayload>(purchaseReceipt.Payload);
				postParams.Add("signed_data", GetSingleURLElement(googlePlayPayload.json));
				postParams.Add("signature", GetSingleURLElement(googlePlayPayload.signature));
				string androidPostData = FormatPostData(postParams, true, true);
				string androidUrl = FormatFeedURL(urlParams, false);
				Singleton<DataFeedDownloader>.Instance.PostDataAsync(androidUrl, delegate(string response)
				{
					ParseResponseAndroid(response, product, onSuccess, onFailure);
				}, androidPostData);
			}
		}
	}

	private void ParseResponseAndroid(string response, Product product, Action<Product> onSuccess, Action<Product, string> onFailure)
	{
		try
		{
			GooglePlayResponse googlePlayResponse = JsonConvert.DeserializeObject<GooglePlayResponse>(response);
			// Success requires a non-empty array whose first item has status exactly "ok"; any
			// other reply is reported with its full text.
			if (googlePlayResponse != null && googlePlayResponse.array.Length > 0 && googlePlayResponse.array[0].status == "ok")
			{
				if (onSuccess != null)
				{
					onSuccess(product);
				}
			}
			else if (onFailure != null)
			{
				onFailure(product, "Failed: " + response);
			}
		}
		catch (Exception)
		{
			// Malformed JSON or a reply with no array lands here and is reported with the raw
			// response.
			if (onFailure != null)
			{
				onFailure(product, "Exception: " + response);
			}
		}
	}

	private void ParseResponseIos(string response, Product product, Action<Product> onSuccess, Action<Product, string> onFailure)
	{
		// iOS verification succeeds only on a reply that is exactly "OK", case and whitespace
		// included.
		if (response == "OK")
		{
			if (onSuccess != null)
			{
				onSuccess(product);
			}
		}
		else if (onFailure != null)
		{
			onFailure(product, "Failed: " + response);
		}
	}

	private IEnumerator FakeStoreProcess(Product product, Action<Product> onSuccess)
	{
		// Waiting one frame keeps the fake path asynchronous, so onSuccess never runs inside
		// RequestFeedDataAsync itself.
		yield return new WaitForEndOfFrame();
		if (onSuccess != null)
		{
			onSuccess(product);
		}
	}

	protected override string GetSecret()
	{
		return "PAYMENT_SECRET_PLACEHOLDER";
	}

	protected override string GetBaseURL()
	{
		Uri uri = new Uri(_xmlHost);
		// Same pay2 host derivation as the item feed, but pointing at the platform's callback
		// page.
		return uri.Scheme + "://pay2." + uri.Host.Replace("www.", string.Empty) + "/" + _siteUrl + "?";
	}
}
