/*
 * Fills a first-time offer tile from the shared dashboard model with price, chips, gift points,
 * VIP points, an installment description and a combined bonus percentage. A button click becomes
 * an OnClick call that carries the offer's item ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FirstTimeOfferShopTile : MonoBehaviour 
{
	public Action<string> OnClick;
	[SerializeField]
	private Text _bonus;
	[SerializeField]
	private Text _vipPoint;
	[SerializeField]
	private Text _chipsValue;
	[SerializeField]
	private Text _goldValue;
	[SerializeField]
	private LocalizableText _bonusDescription;
	[SerializeField]
	private Button _button;
	[SerializeField]
	private Text _buttonLabel;

	public void UpdateData()
	{
		FirstTimeOfferModel firstTimeOfferModel = Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel;
		_buttonLabel.text = firstTimeOfferModel.ShopItemDetails.Price;
		_chipsValue.text =  Utilities.FormatMoneyDelimiter (firstTimeOfferModel.ShopItemDetails.ValueWithBonus);
		_goldValue.text = Utilities.FormatMoneyDelimiter (firstTimeOfferModel.FirstTimeOfferData.prizes.Find (x => x.type == "gift_points").value);
		_bonusDescription.SetParameter (0, Utilities.FormatMoneyDelimiter(firstTimeOfferModel.FirstTimeOfferData.installment_amount));
		_bonusDescription.SetParameter (1, firstTimeOfferModel.FirstTimeOfferData.installment_count.ToString());
		// The int cast turns the installment frequency into whole hours.
		int hours = (int)(firstTimeOfferModel.FirstTimeOfferData.installment_frequency / TimeUtils.SECOND_PER_HOUR);
		_bonusDescription.SetParameter (2, hours.ToString());

		_vipPoint.text = "+" + firstTimeOfferModel.VipBundle.vip_points.ToString();
		long totalChipValue = firstTimeOfferModel.FirstTimeOfferData.installment_amount * firstTimeOfferModel.FirstTimeOfferData.installment_count 
			+ firstTimeOfferModel.ShopItemDetails.ValueWithBonus;
		// The bonus counts all installments plus the upfront chips against the value without
		// bonus. For example, 5 installments of 1000 plus 10000 with bonus, over 5000 without,
		// gives 15000/5000 - 1 = 2, shown as +200%.
		int percent = (int)((totalChipValue / (float)firstTimeOfferModel.ShopItemDetails.ValueWithoutBonus - 1f) * 100);
		_bonus.text = "+" + percent + "%";
		// Removed first, so a repeated call leaves one listener and a click fires once.
		_button.onClick.RemoveListener (OnButtonClick);
		_button.onClick.AddListener (OnButtonClick);
	}

	private void OnDestroy()
	{
		_button.onClick.RemoveListener (OnButtonClick);
		OnClick = null;
	}

	private void OnButtonClick()
	{
		// Without a subscriber nothing happens, not even closing the views; the ID is read from
		// the model at click time.
		if (OnClick != null) 
		{
			OnClick (Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.ShopItemDetails.ID);
			Singleton<SpecialOfferManager>.Instance.RemoveFirstTimeOfferViews ();
		}
	}
}
