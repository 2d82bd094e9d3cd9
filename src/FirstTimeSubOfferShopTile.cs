/*
 * Shows the installment stage of a first-time offer: chips per installment, a countdown to the
 * next installment, a claimed/total count and one ClaimIcon per installment. A TimerService
 * subscription refreshes the countdown; when it runs out, the button is locked and the offer
 * status is requested. The button claims the current prize. Icons are built in Awake and refreshed
 * by UpdateData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FirstTimeSubOfferShopTile : MonoBehaviour
{
	[SerializeField]
	private Text _chipsValue;
	[SerializeField]
	private Button _button;
	[SerializeField]
	private RectTransform _claimPanel;
	[SerializeField]
	private Text _claimDescription;
	[SerializeField]
	private Text _timer;
	[SerializeField]
	private ClaimIcon _claimPrefab;

	/// <summary>
	/// Icon i stands for installment i; UpdateIcons passes each icon its own index.
	/// </summary>
	private List<ClaimIcon> _icons = new List<ClaimIcon> ();

	public void UnsubscribeTimer()
	{
		if (Singleton<TimerService>.Instance != null)
		{
			Singleton<TimerService>.Instance.Unsubscribe (UpdateTimers);
		}
	}

	public void UpdateData()
	{
		_button.interactable = true;
		_chipsValue.text = Utilities.FormatMoneyDelimiter (Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.installment_amount);
		long currentServerTime = TimeUtils.GetCurrentServerTime ();
		long timeRemaining = Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.next_installment_timestamp - currentServerTime;
		_timer.text = TimeUtils.ConvertTimestampToSignificantParts (timeRemaining);
		// Counts the true entries in installment_claimed, so claims of [true, true, false, false,
		// false] with a count of 5 read 2/5.
		_claimDescription.text = Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.installment_claimed.FindAll (x => x).Count.ToString () + "/";
		_claimDescription.text += Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.installment_count.ToString ();
		Singleton<TimerService>.Instance.Subscribe (UpdateTimers, false);
		UpdateIcons();
		// The button is enabled only when an installment is ready to collect or the offer has
		// finished.
		_button.interactable = Singleton<SpecialOfferManager>.Instance.IsFirstTimeSubOfferActiveReadyToCollect() || Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.status == "finished";
		_button.onClick.RemoveListener (OnButtonClick);
		_button.onClick.AddListener (OnButtonClick);
	}

	private void UpdateTimers(long serverTime)
	{
		_timer.text = TimeUtils.ConvertTimestampToSignificantParts (Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.next_installment_timestamp - serverTime);

		// Once the next installment time is reached or passed, the tile disables its button and
		// requests a fresh status.
		if (Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.next_installment_timestamp - serverTime <= 0) {
			EndTimeAction ();
		}
	}


	private void OnButtonClick()
	{
		// A non-interactable button fires no onClick, so further clicks are ignored until
		// UpdateData enables it again.
		DeactivateTile ();
		Singleton<SpecialOfferManager>.Instance.ClaimFirstTimeSubOfferPrize ();
	}

	private void EndTimeAction()
	{
		DeactivateTile ();
		Singleton<SpecialOfferManager>.Instance.GetFirstTimeOfferStatus ();
	}

	private void DeactivateTile()
	{
		_button.interactable = false;
	}

	private void OnDestroy()
	{
		UnsubscribeTimer ();
		_button.onClick.RemoveListener (OnButtonClick);
	}

	private void Awake()
	{
		CreateClaimIcons ();
	}


	private void UpdateIcons()
	{
		FirstTimeOfferData data = Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData;
		for (int i = 0; i < _icons.Count; i++) 
		{
			_icons [i].UpdateData (i, data);
		}
	}

	private void CreateClaimIcons()
	{
		// Starts from the current icon count, so only the icons missing up to installment_count
		// are added.
		for (int i = _icons.Count; i < Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.installment_count; i++)
		{
			CreateIcon (i);
		}
	}

	private void CreateIcon(int i)
	{
		GameObject obj = Instantiate (_claimPrefab.gameObject);
		obj.transform.SetParent (_claimPanel, false);
		Utilities.ResetTransform (obj.transform);
		_icons.Add (obj.GetComponent<ClaimIcon>());
	}
}
