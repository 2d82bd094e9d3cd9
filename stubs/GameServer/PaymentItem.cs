// Stand-in for the game's portal/server: an item of the payment host's list.
public class PaymentItem
{
	public readonly string Id;
	public readonly long Amount;
	public readonly int BonusPercent;
	public readonly bool Gold;

	public PaymentItem(string id, long amount, int bonusPercent, bool gold)
	{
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
