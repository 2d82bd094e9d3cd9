/*
 * Gathers VIP bundle data for the shop and reports when the shop can be opened. When IAPManager
 * reports READY, bundle requests with the store item values go out for gamechips and gold;
 * UpdateVipData stores each reply and raises OnShopReady once both currencies have arrived while
 * IAP is still READY. It also lists store items, sends purchase requests as JSON through an
 * external call, and tracks successful store purchases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class ShopService : Singleton<ShopService>
{
	public const string GAMECHIPS_CURRENCY = "gc";
	public const string GOLD_CURRENCY = "gift_points";

	/// <summary>
	/// One list holds bundles of both currencies; GetBundle returns the first one matching both
	/// value and currency.
	/// </summary>
	List<VipBundle> _vipBundles = new List<VipBundle>();

	public System.Action OnShopReady;
	/// <summary>
	/// Chooses the send route in BuyItem; nothing in this class sets it.
	/// </summary>
	public bool _inGameShop = false;
	public ShopModel.ShopCategory ShopTypeToOpen;
	bool _gamechipsBundleReady = false;
	bool _goldBundleReady = false;

	public bool IsShopReadyToShow()
	{
		// All three conditions are needed, and the two flags are never reset here, so once both
		// replies have arrived readiness depends only on the IAP status.
		return Singleton<IAPManager>.Instance.Status == IAPStatus.READY && _gamechipsBundleReady && _goldBundleReady;
	}

	public void UpdateVipData(List<VipBundle> vipBundles)
	{
		if (vipBundles == null || vipBundles.Count == 0)
		{
			return;
		}

		// The first bundle's currency labels the whole reply, and any currency other than gc
		// counts as gold.
		bool gamechipsCall = vipBundles[0].currency == GAMECHIPS_CURRENCY;
		bool goldCall = !gamechipsCall;

		if ((gamechipsCall && _gamechipsBundleReady) ||
			(goldCall && _goldBundleReady))
		{
			//prevent duplicated request
			return;
		}

		foreach (VipBundle bundle in vipBundles)
		{
			_vipBundles.Add(bundle);
		}

		if (gamechipsCall)
		{
			_gamechipsBundleReady = true;
		}
		else
		{
			_goldBundleReady = true;
		}
		
		if (IsShopReadyToShow() && OnShopReady != null)
		{
			OnShopReady();
		}
	}

	public VipBundle GetBundle(long value, string currency)
	{
		return _vipBundles.Find(x => x.value == value && x.currency == currency);
	}

	public void Awake()
	{
		Singleton<IAPManager>.Instance.OnStatusChange += OnIAPStatusChange;
		Singleton<IAPManager>.Instance.OnPurchaseResult += UpdatePurchaseResult;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Singleton<IAPManager>.Instance != null)
		{
			Singleton<IAPManager>.Instance.OnStatusChange -= OnIAPStatusChange;
			Singleton<IAPManager>.Instance.OnPurchaseResult -= UpdatePurchaseResult;
		}
	}

	public void Initialize()
	{
	}

	public bool InGameShop()
	{
		return _inGameShop;
	}

	//if all items should be shown, pass "-1" as maxCount
	public List<IAPItemDetails> GetItems(IAPItem.ItemType type, int maxCount = -1)
	{
		var infos = Singleton<IAPManager>.Instance.GetItems(item => item.Type == type)
			.OrderBy(x => x.Value).ToList();

		if (maxCount >= 0)
		{
			// The list is in ascending value order, so this keeps the maxCount highest: 6 items
			// with maxCount 2 keep the last two. A maxCount above the item count gives Skip a
			// negative count, which keeps all items.
			infos = infos.Skip(infos.Count - maxCount).ToList();
		}

		return infos;
	}

	public void GetShopBundle(long[] values, string currency)
	{
		// A null or empty list falls back to the single value 1000, so the request never goes out
		// without values.
		if (values == null || values.Length <= 0)
			values = new long[] { 1000 };

		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage("vip_program_request", JsonConvert.SerializeObject(new { request_type = "bundles", currency, values }));
	}

	public void GetGrindCase()
	{
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage("get_grind_case", "{}");
	}

	/// <summary>
	/// additionalParams both for logic and statistic
	/// Pass additional params only with count > 0
	/// </summary>
	public void BuyItem(string itemUrl, params string[] additionalParams)
	{
		// Package data
		string requestStr = "{\"itemUrl\":\"" + itemUrl + "\"";
		if (additionalParams.Length > 0)
		{
			requestStr += ",\"params\":{\"";

			foreach (string param in additionalParams)
			{
				requestStr += param + "\":1,";
			}

			requestStr = requestStr.TrimEnd(',');

			requestStr += "}";
		}
		// Closes the top-level object; the string is then sent through Application.ExternalCall
		// when _inGameShop is set, or through the Utilities interface otherwise, both with the
		// payments and getExternalShop arguments.
		requestStr += "}";

		// Send package
		if (Singleton<ShopService>.Instance.InGameShop())
			Application.ExternalCall("gd.unityGame.execute", "payments", "getExternalShop", requestStr);
		else
			Utilities.ExecuteGarvoTiaInterface("payments", "getExternalShop", requestStr);
	}

	/// <summary>
	/// Only successful purchases of items that IAPManager can still find are passed to AppsFlyer
	/// tracking.
	/// </summary>
	void UpdatePurchaseResult(string id, IAPPurchaseResult result)
	{
		if (result == IAPPurchaseResult.OK)
		{
			var item = Singleton<IAPManager>.Instance.GetItem(id);
			if (item != null)
			{
				Singleton<AppsFlyerManager>.Instance.TrackPurchase(item);
			}
		}
	}

	void OnIAPStatusChange(IAPStatus status)
	{
		// Bundle requests go out only once IAP reports READY, with the values of the store
		// items.
		if (status != IAPStatus.READY) return;

		// The item values for each currency become that currency's bundle request; an empty list
		// falls back to 1000 in GetShopBundle.
		List<IAPItemDetails> gamechipDetails = Singleton<IAPManager>.Instance.GetItems(item => item.Service == IAPService.Gamechips);
		GetShopBundle(gamechipDetails.ConvertAll(x => x.Value).ToArray(), GAMECHIPS_CURRENCY);

		List<IAPItemDetails> goldDetails = Singleton<IAPManager>.Instance.GetItems(item => item.Service == IAPService.Gift_Gold);
		GetShopBundle(goldDetails.ConvertAll(x => x.Value).ToArray(), GOLD_CURRENCY);
	}
}
