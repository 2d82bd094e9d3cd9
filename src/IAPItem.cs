/*
 * Describes one purchasable store item built from the item feed, and turns the feed's text
 * attributes into the item's type and service number.
 */
using System;

public class IAPItem
{
	public enum ItemType
	{
		UNKNOWN,
		GAME_CHIPS,
		GOLD,
		FIRST_TIME_OFFER,
		SUBSCRIBE_OFFER,
		GRIND_CASE,
		BUNDLE,
		CRM_PROMO
	}

	public string ID;

	public int Service;

	public ItemType Type;

	public long Value;

	public int BonusPercent;

	public long TimestampStartBonus;

	public long TimestampEndBonus;

	/// <summary>
	/// Integer math truncates the bonus: Value 1000 with BonusPercent 15 gives 1000 + 15000/100 =
	/// 1150, while Value 10 gives 10 + 150/100 = 11.
	/// </summary>
	public long ValueWithBonus
	{
		get
		{
			return Value + Value * BonusPercent / 100;
		}
	}

	public long ValueWithoutBonus
	{
		get
		{
			return Value;
		}
	}

	public static ItemType ParseType(string type, string promotion_type)
	{
		if (string.IsNullOrEmpty(type))
		{
			return ItemType.UNKNOWN;
		}
		// A non-empty promotion_type overrides type, but an empty type gives UNKNOWN whatever the
		// promotion.
		if (string.IsNullOrEmpty(promotion_type))
		{
			switch (type)
			{
			case "normal":
				return ItemType.GAME_CHIPS;
			case "gold":
				return ItemType.GOLD;
			default:
				return ItemType.UNKNOWN;
			}
		}
		switch (promotion_type)
		{
		case "normal":
			return ItemType.GAME_CHIPS;
		case "gold":
			return ItemType.GOLD;
		case "subscribe_offer":
			return ItemType.SUBSCRIBE_OFFER;
		case "grind_case":
			return ItemType.GRIND_CASE;
		case "bundle":
			return ItemType.BUNDLE;
		case "crm_promo":
			return ItemType.CRM_PROMO;
		default:
			return ItemType.UNKNOWN;
		}
	}

	public static int ParseService(string service, string type)
	{
		if (!string.IsNullOrEmpty(service))
		{
			// int.Parse throws on non-numeric text; without a service value, gold items get 6 and
			// all others 0.
			return int.Parse(service);
		}
		return (type == "gold") ? 6 : 0;
	}
}
