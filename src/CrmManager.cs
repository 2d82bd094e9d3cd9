/*
 * Tracks server-sent promotions by id, shows each one as a news view, and carries out a
 * promotion's action when its button is pressed. Initialize must run first: it subscribes to IAP
 * status changes and to fully loaded promotions, then asks the server for promotion status. A
 * BUY_ITEM promotion that arrives before IAP is READY waits in _deferredPromotions and is replayed
 * once READY is reported. Other promotions are stored or replaced in _promotions, and only new ids
 * get a view. A button press runs the action, claims the promotion if its payload asks for that,
 * and sends an analytics event.
 */
using System.Collections.Generic;

public class CrmManager : Singleton<CrmManager>
{
	/// <summary>
	/// Holds the promotions that have a view in _newsViews, keyed by id; AddPromotion adds an entry
	/// together with its view, and RemovePromotion removes both.
	/// </summary>
	private readonly Dictionary<int, PromotionInfo> _promotions = new Dictionary<int, PromotionInfo>();
	private readonly Dictionary<int, INewsItemView> _newsViews = new Dictionary<int, INewsItemView>();
	/// <summary>
	/// Holds the BUY_ITEM promotions received while IAP is not READY; a repeated id overwrites the
	/// waiting entry.
	/// </summary>
	private readonly Dictionary<int, PromotionInfo> _deferredPromotions = new Dictionary<int, PromotionInfo>();

	public void Initialize()
	{
		IAPManager.Instance.OnStatusChange += OnIAPStatusChange;
		CrmService.Instance.OnPromotionInfoFullDataReceived += OnPromotionInfoFullDataReceived;

		CrmService.Instance.RequestPromotionStatus();
	}

	private void OnIAPStatusChange(IAPStatus status)
	{
		//Show promotion which have not been added yet because of no Item Details
		if (status == IAPStatus.READY)
		{
			foreach (var keyValuePair in _deferredPromotions)
			{
				OnPromotionInfoFullDataReceived(keyValuePair.Value);
			}

			// Cleared only after every deferred entry is added; a deferred id already in
			// _promotions replaces the shown one's data, as a resent promotion does.
			_deferredPromotions.Clear();
		}
	}

	private void CrmButtonClick(int promotionId, string source)
	{
		PromotionInfo promotionInfo;

		// An unknown id skips the action but still reaches Claim, which also finds nothing, and
		// the analytics event is sent anyway.
		if (_promotions.TryGetValue(promotionId, out promotionInfo))
		{
			switch (promotionInfo.Action)
			{
				case PromotionInfo.ACTION_BUY_ITEM:
					IAPManager.Instance.Purchase(promotionInfo.Payload.FollowUpAction);
					break;

				case PromotionInfo.ACTION_OPEN_SHOP:
					OpenShop(promotionInfo.Item);
					break;

				case PromotionInfo.ACTION_OPEN_URL:
					OpenlUrl(promotionInfo.Payload.FollowUpAction);
					break;

				case PromotionInfo.ACTION_OPEN_LOCATION:
					OpenLocation(promotionInfo.Payload.Location, promotionInfo.Payload.LocationDetails);
					break;
			}
		}

		// Claim runs after the action because it can remove the entry that the action reads.
		Claim(promotionId);

		AnalyticsManager.Instance.Send(EFView.Instance.CreateCrmEvent("use", promotionId, source));
	}

	private void OpenlUrl(string url)
	{
		if (string.IsNullOrEmpty(url) == false)
		{
			Utilities.OpenLinkInNewWindow(url);
		}
	}

	private void OpenShop(string shopItem)
	{
		if (shopItem == PromotionInfo.ITEM_GIFT_POINTS)
		{
			ViewsManager.Instance.ShowGoldShop("crm");
		}
		else
		{
			ViewsManager.Instance.ShowGamechipsShop("crm");
		}
	}

	private void OpenLocation(string location, object details)
	{
		switch (location)
		{
			case PromotionInfo.LOCATION_SHOP_GAMECHIPS:
				ViewsManager.Instance.ShowGamechipsShop("crm");
				break;

			case PromotionInfo.LOCATION_SHOP_GOLD:
				ViewsManager.Instance.ShowGoldShop("crm");
				break;

			case PromotionInfo.LOCATION_TOURNAMENTS:
				// A null details value converts to 0, which opens the general tournaments view
				// instead of one tournament's list.
				int tournamentId = System.Convert.ToInt32(details);

				if (0 != tournamentId)
				{
					ViewsManager.Instance.ShowTournamentListView(tournamentId: tournamentId);
				}
				else
				{
					ViewsManager.Instance.ShowTournamentsView();
				}
				break;

			case PromotionInfo.LOCATION_VIP_STATUS:
			case PromotionInfo.LOCATION_VIP_BENEFITS:
				ViewsManager.Instance.ShowProfileView(ProfileViewTab.VIP_BENEFITS);
				break;

			case PromotionInfo.LOCATION_COLLECTIONS:
				string collectionName = System.Convert.ToString(details);

				if (string.IsNullOrEmpty(collectionName))
				{
					ViewsManager.Instance.ShowProfileView(ProfileViewTab.COLLECTIONS);
				}
				else
				{
					// Collection names other than "cash" and "arena" open nothing.
					switch (collectionName)
					{
						case "cash":
							ViewsManager.Instance.ShowCashGrindCollectionView(GrindManager.Instance.CashGrind.GetCurrentMilestone());
							break;
						case "arena":
							ViewsManager.Instance.ShowArenaGrindCollectionView(GrindManager.Instance.JackpotArenaGrind.GetCurrentMilestone());
							break;
					}
				}
				break;

			case PromotionInfo.OPEN_JACKPOT_ARENA_BRONZE:
			case PromotionInfo.OPEN_JACKPOT_ARENA_SILVER:
			case PromotionInfo.OPEN_JACKPOT_ARENA_GOLDEN:
				PlayArenaUtilities.PlayArena("crm");
				break;

			case PromotionInfo.OPEN_TABLES:
				StakesUtilities.OpenChooseStake(MobileAppParams.Instance.IsTexas ? GameType.POKER_TEXAS : GameType.POKER_OMAHA);
				break;
		}
	}

	public void ConfirmClaim(int promotionId)
	{
		ConnectionManager.Instance.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_PROMOTION_CLAIM, promotionId);
	}

	private void Claim(int promotionId)
	{
		PromotionInfo promotionInfo;

		// Only a promotion whose payload Claim is true is confirmed with the server and removed;
		// Claim starts as true when the JSON leaves it out.
		if (_promotions.TryGetValue(promotionId, out promotionInfo))
		{
			if (promotionInfo.Payload.Claim)
			{
				ConfirmClaim(promotionId);
				RemovePromotion(promotionId);
			}
		}
	}

	private void RemovePromotionView(int promotionId)
	{
		// The indexer throws if no view was stored; RemovePromotion calls this only for ids in
		// _promotions, and AddCrmView stores a view under the id that AddPromotion has just added.
		NewsItemFactory.Instance.RemoveView(_newsViews[promotionId]);
		_newsViews.Remove(promotionId);
	}

	private void OnPromotionInfoFullDataReceived(PromotionInfo promotionInfo)
	{
		//Defer add if IAp details are not loaded

		if (promotionInfo.Action == PromotionInfo.ACTION_BUY_ITEM && IAPManager.Instance.Status != IAPStatus.READY)
		{
			if (_deferredPromotions.ContainsKey(promotionInfo.PromotionId))
			{
				_deferredPromotions[promotionInfo.PromotionId] = promotionInfo;
			}
			else
			{
				_deferredPromotions.Add(promotionInfo.PromotionId, promotionInfo);
			}
		}
		else if (_promotions.ContainsKey(promotionInfo.PromotionId))
		{
			// A resent promotion replaces the stored data but keeps the existing view, so its
			// banner and button stay as first built; the button delegate still looks up the new
			// data by id.
			_promotions[promotionInfo.PromotionId] = promotionInfo;
		}		
		else
		{			
			AddPromotion(promotionInfo);
		}
	}

	private void AddCrmView(PromotionInfo promotionInfo)
	{
		CrmView crmView = NewsItemFactory.Instance.CreateCrmView();

		crmView.SetPromotionID(promotionInfo.PromotionId.ToString());
		crmView.SetTitle(promotionInfo.Banner.Title);
		crmView.SetDescription(promotionInfo.Banner.Description);
		crmView.SetBackground(promotionInfo.Banner.ImageUrl);

		// When the timer expires, the promotion and its view are removed, as Claim does, but no
		// claim is sent to the server.
		crmView.SetTimer(
			promotionInfo.Banner.TimerVisible,
			promotionInfo.EndTimestamp,
			promotionInfo.Banner.TimerColor, delegate { RemovePromotion(promotionInfo.PromotionId); });

		if (promotionInfo.Action == PromotionInfo.ACTION_BUY_ITEM)
		{
			string formatButtonLabel = promotionInfo.Banner.ButtonLabel;
			IAPItemDetails item = IAPManager.Instance.GetItem(promotionInfo.Payload.FollowUpAction);

			if (item != null)
			{
				// ButtonLabel is a format string whose {0} takes the item price; when no item is
				// found, the raw label is shown.
				formatButtonLabel = string.Format(promotionInfo.Banner.ButtonLabel, item.Price);
			}

			crmView.SetButton(formatButtonLabel, promotionInfo.Banner.ButtonColor, true, delegate { CrmButtonClick(promotionInfo.PromotionId, "news"); });
		}
		else
		{
			crmView.SetButton(promotionInfo.Banner.ButtonLabel, promotionInfo.Banner.ButtonColor, false, delegate { CrmButtonClick(promotionInfo.PromotionId, "news"); });
		}

		_newsViews.Add(promotionInfo.PromotionId, crmView);

		NewsItemFactory.Instance.AddView(crmView);
	}

	private void AddPromotion(PromotionInfo promotionInfo)
	{
		_promotions.Add(promotionInfo.PromotionId, promotionInfo);

		AddCrmView(promotionInfo);
	}

	private void RemovePromotion(int promotionId)
	{
		if (_promotions.ContainsKey(promotionId))
		{
			_promotions.Remove(promotionId);

			RemovePromotionView(promotionId);
		}
	}
}
