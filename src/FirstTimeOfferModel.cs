/// <summary>
/// Data that FirstTimeOfferView binds: offer details, shop item and VIP bundle.
/// </summary>
public class FirstTimeOfferModel : Model
{
	public FirstTimeOfferData FirstTimeOfferData;
	public IAPItemDetails ShopItemDetails;
	public VipBundle VipBundle;
}
