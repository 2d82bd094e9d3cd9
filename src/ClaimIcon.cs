/*
 * Renders one installment slot of a multi-payment offer by comparing index i with the offer's
 * current installment to pick the background colour and one of four sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClaimIcon : MonoBehaviour 
{
	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Image _bgImage;

	[SerializeField]
	private Sprite _collectedIcon;

	[SerializeField]
	private Sprite _collectIcon;

	[SerializeField]
	private Sprite _loseIcon;

	[SerializeField]
	private Sprite _lockIcon;

	[SerializeField]
	private Color _normalColor;

	[SerializeField]
	private Color _activeColor;

	public void UpdateData(int i, FirstTimeOfferData firstTimeOfferData)
	{
		_bgImage.color = (firstTimeOfferData.current_installment == i) ? _activeColor : _normalColor;

		// The current slot shows collect until it is claimed, then lock; earlier slots show lost
		// if never claimed and collected otherwise; later slots stay locked.
		if (firstTimeOfferData.current_installment == i)
		{
			_icon.sprite = (!firstTimeOfferData.installment_claimed[i]) ? _collectIcon : _lockIcon;
		}
		else if (firstTimeOfferData.current_installment > i)
		{
			_icon.sprite = (!firstTimeOfferData.installment_claimed[i]) ? _loseIcon : _collectedIcon;
		}
		else
		{
				_icon.sprite = _lockIcon;
		}
	}
}
