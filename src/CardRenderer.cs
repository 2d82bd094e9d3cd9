/*
 * Shows a Card on a Unity Image, drawing either its face or the back sprite that DeckManager
 * returns for the X, X card. Setting Card reloads the face sprite, and the back sprite too when a
 * back image is assigned. Setting Reverse switches which of the two image objects is active.
 * UpdateSprite reapplies the stored Reverse value, so a new card keeps its side. FadeCard tweens
 * the alpha of both images and can play a sound when the fade starts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CardRenderer : MonoBehaviour
{
	[SerializeField] private CardSizeType _cardSizeType;
	[SerializeField] private Image _cardImage;
	[SerializeField] private Image _cardReverseImage;

	private Card _card;
	private bool _reverse;

	public Card Card
	{
		get
		{
			return _card;
		}
        set
        {
			_card = value;

			UpdateSprite();
		}
	}
	
	public bool Reverse
	{
		get
		{
			return _reverse;
		}
		set
		{
			_reverse = value;

			SetReverseVisible(value);
		}
	}

	public Image CardReverseImage
	{
		get
		{
			return _cardReverseImage;
		}
	}

	public Image CardImage
	{
		get
		{
			return _cardImage;
		}
	}

	public virtual void Awake()
	{
		// This runs before UpdateSprite, which ends by reapplying _reverse, so the face shows
		// unless Reverse was set earlier.
		SetReverseVisible();
		UpdateSprite();
	}

	public void FadeCard(float targetAlpha, float animationTime, float animationDelay, string tableGID = "", SoundName name = SoundName.empty)
	{
		if (_card == null)
			return;

		if(_cardImage != null)
		{
			// Passing true completes any running tween on the image first, so the new fade starts
			// from that tween's end alpha.
			_cardImage.DOKill(true);
			_cardImage.DOFade(targetAlpha, animationTime).SetEase(Ease.Linear).SetDelay(animationDelay).OnStart(() =>
			{
				if (tableGID != string.Empty)
				Singleton<SoundManager>.Instance.PlaySound(name, SoundType.SFX, tableGID);
			});
		}

		if(_cardReverseImage != null)
		{
			_cardReverseImage.DOKill(true);
			_cardReverseImage.DOFade(targetAlpha, animationTime).SetEase(Ease.Linear).SetDelay(animationDelay);
		}
	}

	public virtual void UpdateSprite()
	{
		if (_card == null)
		{
			_cardImage.sprite = null;
		}
		else
		{
			_cardImage.sprite = DeckManager.Instance.GetCardSprite(_card, _cardSizeType);
		}

		if (_cardReverseImage != null)
		{
			if (_card == null)
			{
				_cardReverseImage.sprite = null;
			}
			else
			{
				_cardReverseImage.sprite = DeckManager.Instance.GetCardSprite(new Card(Card.RankType.X, Card.SuitType.X), _cardSizeType);
			}
		}

		SetReverseVisible(_reverse);
	}

	private void SetReverseVisible(bool mode = false)
	{
		if (_cardReverseImage != null)
		{
			_cardReverseImage.gameObject.SetActive(mode);
			_cardImage.gameObject.SetActive(!mode);
		}
	}
}
