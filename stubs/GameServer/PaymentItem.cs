// Stand-in for the game's portal/server: an item of the payment host's list.
public class PaymentItem
{
	public readonly string Id;
	public readonly long Amount;
	public readonly int BonusPercent;
	public readonly bool Gold;
	/// <summary>The feed's promotion_type when not plain chips or gold ("bundle", "subscribe_offer").</summary>
	public readonly string PromotionType;

	public PaymentItem(string id, long amount, int bonusPercent, bool gold, string promotionType = null)
	{
		PromotionType = promotionType;
		Id = id;
		Amount = amount;
		BonusPercent = bonusPercent;
		Gold = gold;
	}

	/// <summary>6 for gold, 0 for chips, as the client's IAPItem.ParseService expects.</summary>
	public int Service
	{
		get { return Gold ? 6 : 0; }
	}

	public long AmountWithBonus
	{
		get { return Amount + Amount * BonusPercent / 100; }
	}
}
