/*
 * Lets a news item expose its transform and get or set its promotion ID.
 */
using UnityEngine;

public interface INewsItemView
{
    Transform GetTransform();
    
    string GetPromotionID();
    
    void SetPromotionID(string promotionID);
}
