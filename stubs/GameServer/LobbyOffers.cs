// Stand-in for the game server: the shop's offers. VIP bundles (the VIP points and prizes that come with an item
// of the payment host's list: a "bundle" item adds gold), the first-time offer (a CRM promotion of view_type 1,
// FIRST_TIME_OFFER, for a player on a second visit who has bought nothing, and while its instalments run) with
// "first_time_offer_request" {"action":"info"|"claim"} answered under the same command with the client's
// FirstTimeOfferData, and what a credited purchase adds: the bundle's VIP points and prizes, and for the
// "subscribe_offer" item the start of the instalments (one each day, the current day's claimable until the next).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class LobbyOffers
{
	public const string Command = "first_time_offer_request";
	public const int PromotionId = 100;
	public const int InstallmentCount = 5;
	public const long InstallmentAmount = 20000;
	public const long InstallmentFrequency = 86400;
	/// <summary>Gold the first-time offer adds to its chips.</summary>
	public const long OfferGold = 20;

	/// <summary>The first-time offer of a player: visits seen, when bought (0: not), instalments claimed.</summary>
	private class Offer
	{
		public TcpSession LastVisit;
		public int Visits;
		public long BoughtAt;
		public readonly bool[] Claimed = new bool[InstallmentCount];
	}

	private static readonly Dictionary<int, Offer> _offers = new Dictionary<int, Offer>();

	private static Offer Of(Account account)
	{
		lock (LobbyState.SyncRoot)
		{
			if (!_offers.TryGetValue(account.Id, out Offer offer))
			{
				_offers[account.Id] = offer = new Offer();
			}
			return offer;
		}
	}

	/// <summary>VIP points of an item of value in currency "gc" or "gift_points".</summary>
	public static int VipPoints(string currency, long value)
	{
		return currency == "gc" ? (int)(value / 1000) : (int)(value * 2);
	}

	/// <summary>The bundle's prizes: a chips "bundle" item of that value adds one gold per 10 000 chips; others none.</summary>
	public static List<object> Prizes(string currency, long value)
	{
		bool bundle = currency == "gc" && PaymentHost.Items(null).Any(i => i.PromotionType == "bundle" && i.Amount == value);
		return bundle ? new List<object> { new { type = "gift_points", value = value / 10000 } } : new List<object>();
	}

	/// <summary>A credited purchase: the bundle's VIP points and gold, and the first-time offer bought.</summary>
	public static void Credited(Account account, PaymentItem item)
	{
		LobbyPlayer player = LobbyState.Player(account);
		string currency = item.Gold ? "gift_points" : "gc";
		long gold = Prizes(currency, item.Amount).Count > 0 ? item.Amount / 10000 : 0;
		lock (LobbyState.SyncRoot)
		{
			player.VipPoints += VipPoints(currency, item.Amount);
			Offer offer = Of(account);
			if (item.PromotionType == "subscribe_offer" && offer.BoughtAt == 0)
			{
				offer.BoughtAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				gold += OfferGold;
			}
			lock (AccountStore.SyncRoot)
			{
				account.Gold += (int)gold;
			}
		}
		foreach (TcpSession session in LobbyState.LobbySessions(account.Id))
		{
			LobbyGameLogic.SendVipInfo(session);
			SendStatus(session);
		}
	}

	/// <summary>For crm_promotion_info: the first-time offer's CRM promotion while the player may have it (counts visits).</summary>
	public static List<object> Promotions(TcpSession session)
	{
		Offer offer = Of(session.Account);
		lock (LobbyState.SyncRoot)
		{
			if (offer.LastVisit != session)
			{
				offer.LastVisit = session;
				offer.Visits++;
			}
		}
		string status = Status(session.Account, offer);
		if (status != "ready" && status != "active")
		{
			return new List<object>();
		}
		return new List<object> { new Dictionary<string, object>
		{
			{ "promotion_id", PromotionId },
			{ "action_type", "OPEN_SHOP" },
			{ "payload", new Dictionary<string, object> { { "view_type", 1 }, { "location", "OPEN_SHOP_SPECIAL_OFFER" }, { "autoclaim", false }, { "claim", false } } },
			{ "end_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7 * 86400 },
		} };
	}

	/// <summary>first_time_offer_request: "info" answers the state; "claim" pays the current instalment once, then answers.</summary>
	public static void Handle(TcpSession session, string action)
	{
		Offer offer = Of(session.Account);
		if (action == "claim" && Status(session.Account, offer) == "active")
		{
			lock (LobbyState.SyncRoot)
			{
				int current = Current(offer);
				if (!offer.Claimed[current])
				{
					offer.Claimed[current] = true;
					lock (AccountStore.SyncRoot)
					{
						session.Account.Chips += InstallmentAmount;
					}
				}
			}
			LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
		}
		SendStatus(session);
	}

	/// <summary>A day passes for the player (the progress route's expire=1): the instalments move on a day.</summary>
	public static void DayPassed(Account account)
	{
		Offer offer = Of(account);
		lock (LobbyState.SyncRoot)
		{
			if (offer.BoughtAt > 0)
			{
				offer.BoughtAt -= InstallmentFrequency;
			}
		}
		foreach (TcpSession session in LobbyState.LobbySessions(account.Id))
		{
			SendStatus(session);
		}
	}

	/// <summary>
	/// FirstTimeOfferData: {status, prizes, installment_amount, installment_count, installment_frequency,
	/// current_installment, installment_claimed, next_installment_timestamp}; "null" when the player has no offer.
	/// </summary>
	private static void SendStatus(TcpSession session)
	{
		Offer offer = Of(session.Account);
		string status = Status(session.Account, offer);
		string json = "null";
		if (status != null)
		{
			lock (LobbyState.SyncRoot)
			{
				int current = status == "ready" ? 0 : Current(offer);
				json = JsonSerializer.Serialize(new
				{
					status,
					prizes = new[] { new { type = "gift_points", value = OfferGold } },
					installment_amount = InstallmentAmount,
					installment_count = InstallmentCount,
					installment_frequency = InstallmentFrequency,
					current_installment = current,
					installment_claimed = offer.Claimed,
					next_installment_timestamp = offer.BoughtAt == 0 ? 0 : offer.BoughtAt + (current + 1) * InstallmentFrequency,
				});
			}
		}
		session.SendGameLogic(Command, json);
	}

	/// <summary>"ready" (offered, not bought), "active" (instalments running), "finished", or null (not offered).</summary>
	private static string Status(Account account, Offer offer)
	{
		lock (LobbyState.SyncRoot)
		{
			if (offer.BoughtAt > 0)
			{
				long elapsed = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - offer.BoughtAt;
				return offer.Claimed.All(c => c) || elapsed >= InstallmentCount * InstallmentFrequency ? "finished" : "active";
			}
			bool bought;
			lock (AccountStore.SyncRoot)
			{
				bought = account.CreditedOrders.Count > 0;
			}
			return offer.Visits >= 2 && !bought ? "ready" : null;
		}
	}

	/// <summary>The instalment of today: days since the purchase.</summary>
	private static int Current(Offer offer)
	{
		long elapsed = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - offer.BoughtAt;
		return (int)Math.Min(InstallmentCount - 1, elapsed / InstallmentFrequency);
	}
}
