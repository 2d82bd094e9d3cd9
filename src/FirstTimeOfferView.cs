/*
 * Binds a first-time offer model into price, chip, gold, bonus-installment and VIP point texts,
 * and routes the buy button to the controller, which opens the shop. Bind reads every value from
 * the model at once, so the offer data, shop item details and VIP bundle must all be set before it
 * runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeOfferView : NewsItemView<FirstTimeOfferModel, FirstTimeOfferController>
{
	[SerializeField]
	private Text _gamechipsValue;
	[SerializeField]
	private Text _goldValue;
	[SerializeField]
	private Text _oldGamechipsView;
	[SerializeField]
	private Text _bonusGamechipsValue;
	[SerializeField]
	private LocalizableText _bonusDescription;
	[SerializeField]
	private Text _buyValue;
	[SerializeField]
	private Text _vipPoints;
	[SerializeField]
	private Button _buyButton;

	protected override void Bind()
	{
		base.Bind();

		_buyValue.text = Model.ShopItemDetails.Price;
		_gamechipsValue.text = Utilities.FormatMoneyDelimiter(Model.ShopItemDetails.ValueWithBonus);
		_oldGamechipsView.text = Utilities.FormatMoneyDelimiter(Model.ShopItemDetails.ValueWithoutBonus);
		// Takes the first prize whose type is gift_points as the gold amount.
		_goldValue.text = Utilities.FormatMoneyDelimiter(Model.FirstTimeOfferData.prizes.Find(x => x.type == "gift_points").value);

		// The total bonus is amount times count, e.g. 1000 per installment over 5 installments
		// shows 5000.
		_bonusGamechipsValue.text = Utilities.FormatMoneyDelimiter(Model.FirstTimeOfferData.installment_amount * Model.FirstTimeOfferData.installment_count);
		_bonusDescription.SetParameter(0, Utilities.FormatMoneyDelimiter(Model.FirstTimeOfferData.installment_amount));
		_bonusDescription.SetParameter(1, Model.FirstTimeOfferData.installment_count.ToString());
		// The frequency is divided by TimeUtils.SECOND_PER_HOUR and cast to int, dropping any
		// fraction of the quotient.
		_bonusDescription.SetParameter(2, ((int)(Model.FirstTimeOfferData.installment_frequency / TimeUtils.SECOND_PER_HOUR)).ToString());
		_vipPoints.text = "+" + Model.VipBundle.vip_points;

		_buyButton.onClick.AddListener(BuyButtonClick);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_buyButton.onClick.RemoveListener(BuyButtonClick);
	}

	private void BuyButtonClick()
	{
		Controller.BuyItem();
	}
}
