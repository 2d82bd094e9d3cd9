/*
 * Shop tile for bundle offers: SetData passes the shared offer fields to the nine-argument SetData
 * overload, then also shows the bundle's gold amount formatted with delimiters.
 */
using UnityEngine;
using UnityEngine.UI;

public class BundleShopTile : ShopTile
    {
        [SerializeField]
        private Text _goldValue = null;

        public void SetData(string id, int bonusPercent, int vipPoints, string price, long oldValue, long newValue, long goldValue, bool isMostPopular = false, bool isBestValue = false, int index = -1)
        {
            SetData(id, bonusPercent, vipPoints, price, oldValue, newValue, isMostPopular, isBestValue, index);
            _goldValue.text = Utilities.FormatMoneyDelimiter(goldValue, "undefined");
        }
    }
