/*
 * Shows the ring that closes a collection row: grey with a padlock while locked, and a claim
 * button while neither locked nor claimed. State changes flip it through RotateCard. Clicks reach
 * OnItemClickAction only while it is active and unclaimed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CashGrindRing : CashGrindItem
{

	public Action OnItemClickAction;

	[SerializeField] private Image _ringImage = null;
	[SerializeField] private Button _claimButton = null;

	public override void SetView(Sprite sprite)
	{
		_ringImage.sprite = sprite;
	}

	protected override void Start()
	{
		_button = GetComponent<Button>();
		if (_button != null)
		{
			_button.onClick.AddListener(OnItemClick);
		}

		_claimButton.onClick.AddListener(OnItemClick);
	}

	protected override void OnDestroy()
	{
		if (_button != null)
		{
			_button.onClick.RemoveAllListeners();
		}

		_claimButton.onClick.RemoveListener(OnItemClick);
		OnItemClickAction = null;
	}

	protected override void OnItemClick()
	{
		if (_active && OnItemClickAction != null && !_claimed)
		{
			OnItemClickAction();
		}
	}

	public void UpdateCardState(bool claimed, bool locked, bool withAnimation = false)
	{
		// Evaluated before the fields change, so the flip plays only when claimed or locked differ
		// from the stored values.
		withAnimation &= _claimed != claimed || _locked != locked;
		_claimed = claimed;
		_locked = locked;
		_active = !_claimed && !_locked;
		if (withAnimation)
		{
			RotateCard();
		}
		else
		{
			UpdateCard();
		}
	}

	protected override void UpdateCard()
	{
		_ringImage.color = _locked ? _inactiveColor : Color.white;

		_padlock.gameObject.SetActive(_locked);
		_claimButton.gameObject.SetActive(_active);

		// Once claimed, the root button loses all click listeners.
		if (_button != null && _claimed)
		{
			_button.onClick.RemoveAllListeners();
		}
	}
}
