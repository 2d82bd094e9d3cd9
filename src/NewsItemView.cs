/*
 * Base for news items: hands the news panel each item's transform for placement and carries a
 * promotion ID that NewsView reads back for analytics.
 */
using UnityEngine;

public abstract class NewsItemView<TModel, TController> : View<TModel, TController>, INewsItemView where TController : Controller<TModel> where TModel : Model
{
	private string _promotionID;

	public Transform GetTransform()
	{
		return transform;
	}

	public string GetPromotionID()
	{
		return _promotionID;
	}

	public void SetPromotionID(string promotionID)
	{
		_promotionID = promotionID;
	}
}
