/*
 * Holds the shop category that ShopView scrolls to, starting at special offers.
 */
using UnityEngine;

public class ShopModel : Model
{
    public enum ShopCategory
    {
        NONE,
        SPECIAL_OFFER,
        GAMECHIPS,
        GOLD,
        VIP,
    }

    public ObservableField< ShopCategory> ActiveShopType = new ObservableField<ShopCategory>(ShopCategory.SPECIAL_OFFER);

}
