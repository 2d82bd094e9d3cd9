/*
 * Shows one card of a cash grind collection row, with its prizes, VIP points, progress bar and a
 * claim or play button chosen by its claimed, locked and progress state. UpdateCradState stores
 * that state, then either redraws at once or flips the card through the base RotateCard. Clicks
 * reach the owner through OnItemClickAction with the card's item number, but only while the card
 * is ready to claim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CashGrindCard : CashGrindItem
{
	public Action<int> OnItemClickAction;

	[SerializeField] private GameObject _prizeItemsPanel = null;
	[SerializeField] private CardGrindProgressBar _grindProgressBar = null;
	[SerializeField] private Image _cardImage = null;
	[SerializeField] private GameObject _prizeItemPrefab = null;
	[SerializeField] private GameObject _prizePanel = null;
	[SerializeField] private CanvasGroup _prizePanelCanvasGroup = null;
	[SerializeField] private Button _claimButton = null;
	[SerializeField] private Button _playButton = null;
	[SerializeField] private Text _vipPoints = null;
	[SerializeField] private GameObject _line = null;

	private long _points = 0;
	private long _pointsRequired = 0;

	public override void SetView(Sprite sprite)
	{
		_cardImage.sprite = sprite;
	}

	public override void UpdatePrizes(List<CashGrindPrize> prizes)
	{
		// Null or empty lists and claimed cards keep the prizes already shown.
		if (prizes != null && prizes.Count > 0 && !_claimed)
		{
			_prizes = prizes;

			// Destroy removes the old prize items at the end of the frame, after the new ones are
			// added.
			foreach (Transform child in _prizeItemsPanel.transform)
			{
				Destroy(child.gameObject);
			}

			foreach (CashGrindPrize prize in _prizes)
			{
				// VIP points go to their own label in UpdateBonusPoints instead of a prize item.
				if (prize.type == "vip_points")
					continue;

				GameObject prizeObj = Instantiate(_prizeItemPrefab.gameObject);
				RectTransform prizeObjRectTransorm = prizeObj.GetComponent<RectTransform>();
				prizeObjRectTransorm.SetParent(_prizeItemsPanel.transform, false);
				Utilities.ResetTransform(prizeObjRectTransorm);
				prizeObj.GetComponent<CashGrindCardPrizeItem>().UpdatePrizeItem(prize);
			}

			UpdateBonusPoints(prizes);
		}
	}

	public void UpdateProgressBar()
	{
		// Re-applies the stored state without animation.
		UpdateCradState(_claimed, _locked, _points, _pointsRequired);
	}

	public void UpdateCradState(bool claimed, bool locked, long points, long pointsRequired, bool withAnimation = false)
	{
		// For example, 150 of 300 points gives 0.5; a requirement of 0 or below counts as
		// complete, 1.
		_progress = pointsRequired > 0 ? (float)points / pointsRequired : 1f;
		_points = points;
		_pointsRequired = pointsRequired;
		// Compared before the fields are overwritten, so the flip plays only when claimed, locked
		// or readiness actually changes.
		withAnimation &= _claimed != claimed || _locked != locked || (_readyToClaim != (_progress >= 1f));
		_claimed = claimed;
		_locked = locked;
		_active = !_claimed && !_locked;
		_readyToClaim = _progress >= 1f;

		if (withAnimation)
		{
			RotateCard();
		}
		else
		{
			UpdateCard();
		}
	}

	protected override void Start()
	{
		_button = GetComponent<Button>();
		if (_button != null)
		{
			_button.onClick.AddListener(OnItemClick);
		}
		_claimButton.onClick.AddListener(OnItemClick);
		_playButton.onClick.AddListener(OnPlayButtonClick);
	}

	protected override void OnDestroy()
	{
		if (_button != null)
		{
			_button.onClick.RemoveAllListeners();
		}
		_claimButton.onClick.RemoveListener(OnItemClick);
		_playButton.onClick.RemoveListener(OnPlayButtonClick);
		OnItemClickAction = null;
	}

	protected override void OnItemClick()
	{
		// Forwards only for an active, unclaimed card whose progress reached 1.
		if (_active && _readyToClaim && !_claimed && OnItemClickAction != null)
		{
			OnItemClickAction(_itemNumber);
		}
	}

	private void OnPlayButtonClick()
	{
		// From the tables view it just closes the open scroll snap; elsewhere it opens the default
		// stakes table.
		if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.TABLES)
		{
			Singleton<ViewsManager>.Instance.CloseActiveScrollSnap();
		}
		else
		{
			StakesUtilities.OpenDefaultStakesTable();
		}
	}

	private void UpdateBonusPoints(List<CashGrindPrize> prizes)
	{
		CashGrindPrize vipPointsCash = prizes.Find(x => x.type == "vip_points");
		if (vipPointsCash != null && vipPointsCash.value > 0)
		{
			_vipPoints.gameObject.SetActive(true);
			_vipPoints.text = vipPointsCash.value.ToString();
		}
		else
		{
			_vipPoints.gameObject.SetActive(false);
		}
	}

	protected override void UpdateCard()
	{
		_cardImage.color = _locked ? _inactiveColor : Color.white;
		_line.SetActive(_active);
		_prizePanel.SetActive(_active);
		_vipPoints.gameObject.SetActive(_active);
		_padlock.gameObject.SetActive(_locked);
		_grindProgressBar.gameObject.SetActive(_active);
		_grindProgressBar.SetLevelAndProgress(_progress);
		// The claim button shows once progress reaches 1 until claimed; the play button shows only
		// while unclaimed, unlocked and not yet full.
		_claimButton.gameObject.SetActive(_readyToClaim && !_claimed);
		_playButton.gameObject.SetActive(!_readyToClaim && !_claimed && !_locked);

		// A claimed card drops every click listener on its root button.
		if (_button != null && _claimed)
		{
			_button.onClick.RemoveAllListeners();
		}
	}
}
