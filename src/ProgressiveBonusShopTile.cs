/*
 * Displays the daily progressive bonus as a case that can be claimed, with a countdown to the next
 * bonus. Bind hooks the model's BonusStatusReady event and a per-tick timer. ClaimProgressiveBonus
 * starts an open phase and sends the claim, and each status reply then drives a two-step reveal.
 * The first reply flips the tile to show the won value and, after a pause, asks for the status
 * again; the second reply flips it back to the normal view. A coroutine on a global runner asks
 * for the status when a pending bonus becomes due.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;

public class ProgressiveBonusShopTile : View<ProgressiveBonusModel, EmptyController<ProgressiveBonusModel>>
{
	[SerializeField]
	private Button _button;
	[SerializeField]
	private Text _value;
	[SerializeField]
	private Text _timer;
	[SerializeField]
	private float _scaleAnimationDuration = 0.125f;
	[SerializeField]
	private float _minShowOpenCaseDuration = 4f;
	[SerializeField]
	private Image _icon;
	[SerializeField]
	private Sprite _closedCaseSprite;
	[SerializeField]
	private Sprite _openCaseSprite;
	[SerializeField]
	private GameObject _claimButton;
	[SerializeField]
	private GameObject _claimedButton;
	[SerializeField]
	private GameObject _timerButton;

	private Coroutine _checkStatusCoroutine;

	/// <summary>
	/// The open and close phases are never both true; both false means the idle view.
	/// </summary>
	private bool _duringOpenCaseAnimation;
	private bool _duringCloseCaseAnimation;

	protected override void Bind()
	{
		base.Bind();

		_duringOpenCaseAnimation = false;
		_duringCloseCaseAnimation = false;

		_claimedButton.SetActive(false);

		Model.BonusStatusReady += OnBonusStatusReady;

		UpdateData();

		Singleton<TimerService>.Instance.Subscribe(UpdateTimer, true);

		// The prize for the next claim is the entry in WeekPrizes indexed by DaysClaimed.
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFBonus>.Instance.CreateDailyBonusEvent("open", Model.WeekPrizes[Model.DaysClaimed.Value].Value, Model.CurrentLevel, Model.DaysClaimed.Value));
	}

	protected override void Unbind()
	{
		base.Unbind();

		Model.BonusStatusReady -= OnBonusStatusReady;

		if (Singleton<TimerService>.Instance != null)
		{
			Singleton<TimerService>.Instance.Unsubscribe(UpdateTimer);
		}
	}

	protected override void Start()
	{
		base.Start ();
		_button.onClick.AddListener (ClaimProgressiveBonus);
	}

	protected override void OnDestroy()
	{
		_button.onClick.RemoveListener (ClaimProgressiveBonus);

		if (Singleton<TimerService>.Instance != null)
		{
			Singleton<TimerService>.Instance.Unsubscribe(UpdateTimer);
		}
		base.OnDestroy();
	}

	private void OnBonusStatusReady()
	{
		// Stopping the previous coroutine keeps at most one pending status check.
		if (_checkStatusCoroutine != null)
		{
			Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_checkStatusCoroutine);
		}

		_checkStatusCoroutine = Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(CheckStatusCoroutine());

		if (_duringOpenCaseAnimation)
		{
			Sequence showPrizeSequence = DOTween.Sequence();
			// A 90 degree turn on Y puts the tile edge-on, so the sprite and value swap in the
			// callback happens out of sight before it turns back.
			showPrizeSequence.Append(transform.DOLocalRotate(new Vector3(0f, 90f, 0f), _scaleAnimationDuration));
			showPrizeSequence.AppendCallback(() => {
				_claimedButton.SetActive(true);
				UpdateData();
			});
			showPrizeSequence.Append(transform.DOLocalRotate(Vector3.zero, _scaleAnimationDuration));
			// Holds the revealed prize for _minShowOpenCaseDuration seconds, then enters the close
			// phase and requests the status again; that reply takes the branch below.
			showPrizeSequence.AppendInterval(_minShowOpenCaseDuration);
			showPrizeSequence.AppendCallback(() => {
				_duringOpenCaseAnimation = false;
				_duringCloseCaseAnimation = true;
				CheckBonusStatus();
			});
		}
		else if (_duringCloseCaseAnimation)
		{
			Sequence hidePrizeSequence = DOTween.Sequence();
			hidePrizeSequence.Append(transform.DOLocalRotate(new Vector3(0f, 90f, 0f), _scaleAnimationDuration));
			hidePrizeSequence.AppendCallback(() => {
				_claimedButton.SetActive(false);
				_duringCloseCaseAnimation = false;
				UpdateData();
			});
			hidePrizeSequence.Append(transform.DOLocalRotate(Vector3.zero, _scaleAnimationDuration));
		}
		else
		{
			UpdateData();
		}
	}

	private void UpdateData()
	{
		bool bonusReady = Model.BonusReady.Value;

		ProgressiveBonusPrizeModel prize = Model.WeekPrizes[Model.DaysClaimed.Value];
		// During the open phase the real value shows even for a random prize; otherwise random
		// prizes read ???.
		_value.text = _duringOpenCaseAnimation ? prize.Value.ToString() : 
			(prize.Type == ProgressiveBonusPrizeModelType.EPBPT_RANDOM ? "???" : prize.Value.ToString());

		_button.gameObject.SetActive(bonusReady);
		_icon.sprite = _duringOpenCaseAnimation ? _openCaseSprite : _closedCaseSprite;

		// While either phase runs, both the claim and timer buttons are hidden, whatever the ready
		// state.
		if (_duringOpenCaseAnimation || _duringCloseCaseAnimation)
		{
			_claimButton.gameObject.SetActive(false);
			_timerButton.SetActive(false);
		}
		else
		{
			_claimButton.gameObject.SetActive(bonusReady);
			_timerButton.SetActive(!bonusReady);
		}
	}

	private IEnumerator CheckStatusCoroutine()
	{
		// A ready bonus has nothing to wait for; its status is asked for again after the claim.
		if (Model.BonusReady.Value)
		{
			yield break;
		}

		// Waits out the time left until BonusReadyTimestamp, then asks the server for the status.
		long timeToBonus = Model.BonusReadyTimestamp.Value - TimeUtils.GetTimestampNow();
		yield return new WaitForSeconds(timeToBonus);
		CheckBonusStatus();
	}

	private void UpdateTimer(long serverTime)
	{
		long delta = Model.BonusReadyTimestamp.Value - serverTime;
		// Times already past are clamped to zero: ready at 1000 with the server at 1010 gives -10,
		// shown as 0.
		if (delta < 0)
		{
			delta = 0;
		}
		_timer.text = TimeUtils.ConvertTimestampToSignificantParts(delta);
	}

	public void ClaimProgressiveBonus()
	{
		// Ignored while the open phase runs, so repeated clicks send only one claim.
		if (_duringOpenCaseAnimation)
		{
			return;
		}

		_duringOpenCaseAnimation = true;
		_duringCloseCaseAnimation = false;

		_button.gameObject.SetActive(false);
		_claimButton.SetActive(true);
		_claimedButton.SetActive(false);
		_timerButton.SetActive(false);

		// Cleared locally before any reply, so UpdateData already treats the bonus as not ready.
		Model.BonusReady.Value = false;
		SendClaimMessage();
	}

	private void CheckBonusStatus()
	{
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendProgressiveDailyBonusInfoGetUserCommand();
	}

	private void SendClaimMessage()
	{
		// Pending daily bonus reminders are cancelled before the claim is sent.
		Singleton<MobileNotificationsManager>.Instance.RemoveLocalNotification("daily_bonus");
		Singleton<MobileNotificationsManager>.Instance.RemoveLocalNotification("daily_bonus_reminder_24h");
		Singleton<MobileNotificationsManager>.Instance.RemoveLocalNotification("daily_bonus_reminder_72h");
		Singleton<MobileNotificationsManager>.Instance.RemoveLocalNotification("daily_bonus_reminder_168h");
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_PROGRESSIVE_DAILY_BONUS_CLAIM, 1);
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFBonus>.Instance.CreateDailyBonusEvent("claim", Model.WeekPrizes[Model.DaysClaimed.Value].Value, Model.CurrentLevel, Model.DaysClaimed.Value));
	}
}
