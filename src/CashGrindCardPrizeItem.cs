/*
 * Shows one prize's formatted value with an icon picked by its type string.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashGrindCardPrizeItem : MonoBehaviour
{
	[SerializeField] private Image _iconImage = null;
	[SerializeField] private Text _value = null;
	[SerializeField] private Sprite _gcIcon = null;
	[SerializeField] private Sprite _goldIcon = null;
	[SerializeField] private Sprite _bronzeTicketIcon = null;
	[SerializeField] private Sprite _silverTicketIcon = null;
	[SerializeField] private Sprite _goldenTicketIcon = null;

	public void UpdatePrizeItem(CashGrindPrize prize)
	{
		// The value text is set for every type, including unknown ones.
		_value.text = Utilities.FormatMoneyDelimiter(prize.value);
		// Only the five listed types set an icon; any other type keeps whatever sprite the image
		// already had.
		switch (prize.type)
		{
			case "gc":
				_iconImage.sprite = _gcIcon;
				break;
			case "gift_points":
				_iconImage.sprite = _goldIcon;
				break;
			case "bronze_ticket":
				_iconImage.sprite = _bronzeTicketIcon;
				break;
			case "silver_ticket":
				_iconImage.sprite = _silverTicketIcon;
				break;
			case "golden_ticket":
				_iconImage.sprite = _goldenTicketIcon;
				break;
			default:
				break;
		}
	}
}
