/// <summary>
/// Forwards a card claim, with its number, and a collection ring claim to the GrindManager
/// singleton.
/// </summary>
public class CashGrindCollectionController : Controller<CashGrindCollectionModel>
{
	public void ClaimCashGrindLevel(int cardNumber)
	{
		Singleton<GrindManager>.Instance.ClaimCashGrindLevel(cardNumber);
	}

	public void ClaimMilestone()
	{
		Singleton<GrindManager>.Instance.ClaimCashGrindMilestone();
	}
}
