/*
 * Shows one purchase suggestion, in game chips or gold, sized to the player's balance and buy-in.
 * Awake builds a locked placeholder panel and, through CreateView, the tiles for the current
 * category. It then listens to the player's balances and to shop readiness. Those events,
 * UpdateBuyIn and SetOfferCategory all lead into UpdateOffer, which hides everything and then
 * shows either one filled tile for the shop item nearest a target amount or the locked panel. A
 * click on any tile passes its item ID to the purchase manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ContextualOffer : MonoBehaviour
{
	[SerializeField]
	private GameObject _lockedStatePanelPrefab;
	[SerializeField]
	private ShopTile _gamechipsTilePrefab;
	[SerializeField]
	private BundleShopTile _bundleTilePrefab;
	[SerializeField]
	private ShopTile _goldTilePrefab;

	[SerializeField]
	private ShopModel.ShopCategory _offerCategory;

	/// <summary>
	/// A value of -1 means not yet known; UpdateOffer offers nothing until at least one of these
	/// two is zero or more.
	/// </summary>
	private long _bankroll = -1;
	private long _buyIn = -1;

	private GameObject _lockedStatePanel;
	private ShopTile _gamechipsTile;
	private BundleShopTile _bundleTile;
	private ShopTile _goldTile;

	/// <summary>
	/// Holds the item last chosen by UpdateOffer; it is used to detect a change of choice and to
	/// build the analytics item type.
	/// </summary>
	private IAPItemDetails _item;

	public void UpdateBuyIn(long buyIn)
	{
		_buyIn = buyIn;
		UpdateOffer();
	}

	public void SetOfferCategory(ShopModel.ShopCategory shopCategory)
	{
		_offerCategory = shopCategory;

		// Handlers are detached before the tiles are destroyed so the old tiles no longer hold
		// Purchase; CreateView then builds and wires the tiles for the new category.
		if (_gamechipsTile != null)
		{
			_gamechipsTile.OnClick -= Purchase;
		}

		if (_bundleTile != null)
		{
			_bundleTile.OnClick -= Purchase;
		}

		if (_goldTile != null)
		{
			_goldTile.OnClick -= Purchase;
		}

		Destroy(_gamechipsTile != null ? _gamechipsTile.gameObject : null);
		Destroy(_bundleTile != null ? _bundleTile.gameObject : null);
		Destroy(_goldTile != null ? _goldTile.gameObject : null);

		_gamechipsTile = null;
		_bundleTile = null;
		_goldTile = null;

		CreateView();
		UpdateOffer();
	}

	public void SendAnalytic()
	{
		if (_item != null)
		{
			string itemType = ("tier_" + _item.ID + "_" + _offerCategory);
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFShop>.Instance.CreateShowContextOfferEvent(itemType));
		}
	}

	protected virtual void Awake()
	{
		// The panel has to exist before CreateView runs, because CreateView switches it on.
		_lockedStatePanel = Instantiate(_lockedStatePanelPrefab);

		_lockedStatePanel.transform.SetParent(transform, false);
		_lockedStatePanel.transform.localScale = Vector3.one;
		_lockedStatePanel.SetActive(true);

		CreateView();

		Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.AddListener(OnPlayerMoneyValueChange, true);
		Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.AddListener(OnPlayerGoldValueChange, true);

		Singleton<ShopService>.Instance.OnShopReady += OnShopReady;
	}

	protected virtual void OnDestroy()
	{
		if (Singleton<PlayerManager>.Instance != null)
		{
			Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.RemoveListener(OnPlayerMoneyValueChange);
			Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.RemoveListener(OnPlayerGoldValueChange);
		}

		if (Singleton<ShopService>.Instance != null)
		{
			Singleton<ShopService>.Instance.OnShopReady -= OnShopReady;
		}
	}

	protected void Start()
	{
		UpdateOffer();
	}

	private void OnShopReady()
	{
		UpdateOffer();
	}

	private void Purchase(string id)
	{
		Singleton<IAPManager>.Instance.Purchase(id);
	}

	private void OnPlayerMoneyValueChange(long money)
	{
		if (_offerCategory == ShopModel.ShopCategory.GAMECHIPS)
		{
			_bankroll = money;
			UpdateOffer();
		}
	}

	private void OnPlayerGoldValueChange(int gold)
	{
		if (_offerCategory == ShopModel.ShopCategory.GOLD)
		{
			_bankroll = gold;
			UpdateOffer();
		}
	}

	private void UpdateOffer()
	{
		DisableTiles();

		// Only the chips and gold categories get an offer, and only once the shop can be shown;
		// otherwise the locked panel is turned back on.
		if ((_offerCategory == ShopModel.ShopCategory.GAMECHIPS || _offerCategory == ShopModel.ShopCategory.GOLD) && Singleton<ShopService>.Instance.IsShopReadyToShow())
		{
			long minOffer = MinOfferAmount();
			if (_bankroll >= 0 || _buyIn >= 0)
			{
				var items = Singleton<ShopService>.Instance.GetItems(_offerCategory == ShopModel.ShopCategory.GAMECHIPS ? IAPItem.ItemType.GAME_CHIPS : IAPItem.ItemType.GOLD);
				if (_offerCategory == ShopModel.ShopCategory.GAMECHIPS)
				{
					items.AddRange(Singleton<ShopService>.Instance.GetItems(IAPItem.ItemType.BUNDLE));
				}

				if (items != null && items.Count > 0)
				{
					// Picks the item whose value is nearest the target. With a target of 2000 and
					// values 1000, 2500 and 5000, the distances are 1000, 500 and 3000, so 2500
					// wins; ties keep list order, with chips before bundles.
					IAPItemDetails selectedItem = items
						.OrderBy(x => Mathf.Abs(x.Value - minOffer))
						.First();

					if (_item == null || selectedItem.ID != _item.ID)
					{
						SendAnalytic();
						_item = selectedItem;
					}

					_lockedStatePanel.SetActive(false);

					// Bundle data is looked up by the item's value, with the key gift_points for
					// gold and gc otherwise, and supplies the VIP points shown on every tile.
					VipBundle bundle = Singleton<ShopService>.Instance.GetBundle(selectedItem.Value, selectedItem.Type == IAPItem.ItemType.GOLD ? "gift_points" : "gc");

					if (_offerCategory == ShopModel.ShopCategory.GAMECHIPS)
					{
						// A bundle with at least one prize uses the bundle tile, which also shows
						// the summed value of its gift_points prizes; anything else uses the plain
						// chips tile.
						bool hasBonus = (selectedItem.Type == IAPItem.ItemType.BUNDLE) && (bundle.prizes != null) && (bundle.prizes.Count > 0);

						if (!hasBonus)
						{
							_gamechipsTile.gameObject.SetActive(true);
							_gamechipsTile.SetData(selectedItem.ID, selectedItem.BonusPercent, bundle.vip_points, selectedItem.Price, selectedItem.ValueWithoutBonus, selectedItem.ValueWithBonus);
						}
						else
						{
							_bundleTile.gameObject.SetActive(true);
							_bundleTile.SetData(selectedItem.ID, selectedItem.BonusPercent, bundle.vip_points, selectedItem.Price, selectedItem.ValueWithoutBonus, selectedItem.ValueWithBonus, bundle.prizes.FindAll(x => x.type == "gift_points").Sum(x => x.value));
						}
					}
					else
					{
						_goldTile.gameObject.SetActive(true);
						_goldTile.SetData(selectedItem.ID, selectedItem.BonusPercent, bundle.vip_points, selectedItem.Price, selectedItem.ValueWithoutBonus, selectedItem.ValueWithBonus);
					}

					return;
				}

				return;
			}
		}

		_lockedStatePanel.SetActive(true);
	}

	private long MinOfferAmount()
	{
		// The target is the larger of twice the bankroll and five buy-ins. A bankroll of 1000 with
		// an unknown buy-in (-1) gives max(2000, -5) = 2000; a buy-in of 500 with a bankroll of
		// 300 gives max(600, 2500) = 2500.
		return Math.Max(_bankroll * 2, _buyIn * 5);
	}

	private void CreateView()
	{
		if (_offerCategory == ShopModel.ShopCategory.GAMECHIPS)
		{
			_gamechipsTile = Instantiate(_gamechipsTilePrefab);
			_gamechipsTile.transform.SetParent(transform, false);
			_gamechipsTile.transform.localScale = Vector3.one;

			_bundleTile = Instantiate(_bundleTilePrefab);
			_bundleTile.transform.SetParent(transform, false);
			_bundleTile.transform.localScale = Vector3.one;
		}
		else if (_offerCategory == ShopModel.ShopCategory.GOLD)
		{
			_goldTile = Instantiate(_goldTilePrefab);
			_goldTile.transform.SetParent(transform, false);
			_goldTile.transform.localScale = Vector3.one;
		}
		DisableTiles();
		_lockedStatePanel.SetActive(true);

		if (_gamechipsTile != null)
		{
			_gamechipsTile.OnClick += Purchase;
		}

		if (_bundleTile != null)
		{
			_bundleTile.OnClick += Purchase;
		}

		if (_goldTile != null)
		{
			_goldTile.OnClick += Purchase;
		}
	}

	/// <summary>
	/// Also hides the locked panel, so after this call the caller decides which single element
	/// becomes visible.
	/// </summary>
	private void DisableTiles()
	{
		if (_gamechipsTile != null)
		{
			_gamechipsTile.gameObject.SetActive(false);
		}

		if (_bundleTile != null)
		{
			_bundleTile.gameObject.SetActive(false);
		}

		if (_goldTile != null)
		{
			_goldTile.gameObject.SetActive(false);
		}

		if (_lockedStatePanel != null)
		{
			_lockedStatePanel.SetActive(false);
		}
	}
}
