/*
 * Opens the shop on its special-offer category, tagged with the firstTimeOfferNews source string.
 */
using UnityEngine;

public class FirstTimeOfferController : Controller<FirstTimeOfferModel>
{
	public void BuyItem()
	{
		Singleton<ViewsManager>.Instance.ShowShopView("firstTimeOfferNews", ShopModel.ShopCategory.SPECIAL_OFFER);
	}
}
