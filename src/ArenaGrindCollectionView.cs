/*
 * Shows one grind collection level of the jackpot arena. Its name and icon come from inspector
 * arrays indexed by the model's Level, and the panel shows either a claimed state or the current
 * milestone's progress, percent and prize list. The model is shared through
 * DashboardModelsContainer, so the controller's GoToNextLevel and this view work on the same Level
 * value. A Level change or a GrindManager grind or claim event redraws the panel through a fade:
 * the details fade out, UpdateView runs while they are hidden, and they fade back in. Bind and
 * Unbind add and remove the same handlers in matching pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;

/// <summary>
/// This is grind collection panel. It shows current collection progress and milestone amounts, also allows to claim reward for current collection after it's completed.
/// </summary>
public class ArenaGrindCollectionView : View<ArenaGrindCollectionModel, ArenaGrindCollectionController>
{
	#region Inspector Variables
	[SerializeField]
	private Image _icon = null;
	[SerializeField]
	private Color _disabledTint = default(Color);
	[SerializeField]
	private LocalizableText _levelName = null;
	[SerializeField]
	private Text _progressPoints = null;
	[SerializeField]
	private Text _progressPercent = null;
	[SerializeField]
	private Image _progressFill = null;
	[SerializeField]
	private ListPanel _prizes = null;
	[SerializeField]
	private Button _playMore = null;
	[SerializeField]
	private Button _claim = null;
	[SerializeField]
	private Button _goToNextLevel = null;
	[SerializeField]
	private GameObject _progressPanel = null;
	[SerializeField]
	private GameObject _prizesPanel = null;
	[SerializeField]
	private Color _highlightedTextColor;
	[SerializeField]
	private CanvasGroup _levelDetailsCanvasGroup = null;
	[SerializeField]
	private string[] _arenaGrindIds;
	[SerializeField]
	private Sprite[] _arenaGrindIcons;
	[SerializeField]
	private float _levelDetailsFadeDuration = 0.25f;
	#endregion

	protected override void Awake()
	{
		base.Awake();

		// The model must be assigned here, before Bind runs, because Bind subscribes to
		// Model.Level.
		this.Model = Singleton<DashboardModelsContainer>.Instance.ArenaGrindCollectionModel;
	}

	protected override void Bind()
	{
		base.Bind();

		Singleton<GrindManager>.Instance.OnJackpotArenaGrindChanged += OnJackpotArenaGrindChanged;
		Singleton<GrindManager>.Instance.OnJackpotArenaGrindMilestoneClaimChanged += OnJackpotArenaGrindMilestoneClaimChanged;

		_playMore.onClick.AddListener(OnPlayMoreClick);
		_claim.onClick.AddListener(OnClaimClick);
		_goToNextLevel.onClick.AddListener(OnGoToNextCollectionClick);

		this.Model.Level.AddListener(OnLevelChanged, false);

		// Update view state on bind
		UpdateView();
	}

	protected override void Unbind()
	{
		base.Unbind();

		// GrindManager handlers are removed only when its instance is present; the button and
		// Level handlers are removed in every case.
		if (Singleton<GrindManager>.Instance)
		{
			Singleton<GrindManager>.Instance.OnJackpotArenaGrindChanged -= OnJackpotArenaGrindChanged;
			Singleton<GrindManager>.Instance.OnJackpotArenaGrindMilestoneClaimChanged -= OnJackpotArenaGrindMilestoneClaimChanged;
		}

		_playMore.onClick.RemoveListener(OnPlayMoreClick);
		_claim.onClick.RemoveListener(OnClaimClick);
		_goToNextLevel.onClick.RemoveListener(OnGoToNextCollectionClick);

		this.Model.Level.RemoveListener(OnLevelChanged);
	}

	private void OnLevelChanged(int value)
	{
		FadeDetailsCanvasWithAction(UpdateView);
	}

	#region Event Listeners
	private void OnPlayMoreClick()
	{
		this.Controller.PlayMore();
	}

	private void OnClaimClick()
	{
		// Disabled at once so repeated taps cannot claim twice; the next UpdateView sets it
		// interactable again.
		_claim.interactable = false;
		this.Controller.ClaimMilestone();
	}

	private void OnJackpotArenaGrindChanged()
	{
		FadeDetailsCanvasWithAction(UpdateView);
	}

	private void OnJackpotArenaGrindMilestoneClaimChanged()
	{
		FadeDetailsCanvasWithAction(UpdateView);
	}
	#endregion

	private void OnGoToNextCollectionClick()
	{
		this.Controller.GoToNextLevel();
	}

	/// <summary>
	/// Fades the details out over _levelDetailsFadeDuration, runs the action at zero alpha, then
	/// fades back in over the same time. With the default of 0.25 the whole change takes half a
	/// second.
	/// </summary>
	private void FadeDetailsCanvasWithAction(Action action)
	{
		Sequence sequence = DOTween.Sequence();
		// Stops tweens already targeting the canvas group before the new fades are appended, so a
		// redraw that starts mid-fade begins from the current alpha.
		_levelDetailsCanvasGroup.DOKill();
		sequence.Append(_levelDetailsCanvasGroup.DOFade(0f, _levelDetailsFadeDuration));
		sequence.AppendCallback(() =>
		{
			if (action != null)
			{
				action();
			}
		});
		sequence.Append(_levelDetailsCanvasGroup.DOFade(1f, _levelDetailsFadeDuration));
	}

	#region View
	private void UpdateView()
	{
		// Level is used as an index into both _arenaGrindIds and _arenaGrindIcons, so it must lie
		// within the range of both arrays.
		_levelName.IDS = _arenaGrindIds[Model.Level.Value];
		JackpotArenaGrind grind = Singleton<GrindManager>.Instance.JackpotArenaGrind;
		bool milestoneIsClaimed = grind.IsMilestoneClaimed(Model.Level.Value);

		_icon.sprite = _arenaGrindIcons[Model.Level.Value];
		_icon.color = milestoneIsClaimed ? Color.white : _disabledTint;

		// Every redraw re-enables all three buttons, which undoes the disabling done in
		// OnClaimClick.
		_playMore.interactable = true;
		_claim.interactable = true;
		_goToNextLevel.interactable = true;

		if (milestoneIsClaimed)
		{
			_progressPanel.SetActive(false);
			_prizesPanel.SetActive(false);

			_playMore.gameObject.SetActive(false);
			_claim.gameObject.SetActive(false);

			// For a claimed level, Next is offered only while the level is below the grind's
			// current milestone. For example, level 1 with current milestone 3 shows it, and level
			// 3 does not.
			_goToNextLevel.gameObject.SetActive(Model.Level.Value < grind.GetCurrentMilestone());
		}
		else
		{
			// The unclaimed branch shows the figures of the grind's current milestone, not figures
			// looked up by Level.
			int milestonePercent = grind.GetCurrentMilestonePercent();
			// Claim appears from 100 percent on; Play more is shown otherwise.
			bool milestoneIsCompleted = milestonePercent >= 100;

			_progressPanel.SetActive(true);
			_prizesPanel.SetActive(true);

			_playMore.gameObject.SetActive(!milestoneIsCompleted);
			_claim.gameObject.SetActive(milestoneIsCompleted);

			_goToNextLevel.gameObject.SetActive(false);

			// Only the earned points and the percent number get the highlight color. For example,
			// 150 earned of 200 required gives a colored "150" followed by "/200".
			_progressPoints.text = GetTextWithColor(grind.GetCurrentMilestonePoints().ToString(), _highlightedTextColor) + "/" + grind.GetCurrentMilestonePointsRequired();
			_progressPercent.text = GetTextWithColor(milestonePercent.ToString(), _highlightedTextColor) + "%";
			// The percent is mapped to the 0 to 1 fill range, so 75 gives a fill of 0.75.
			_progressFill.fillAmount = milestonePercent / 100f;

			UpdatePrizes();
		}
	}

	private void UpdatePrizes()
	{
		// Clears the old prize items, then requests one item per current prize in the order
		// GetCurrentPrizes returns them. Each prize type is converted with
		// TournamentPayoutLine.ParseTournamentPrizeType.
		_prizes.ClearItems();
		List<Tuple<TournamentPrizeType, long>> list = new List<Tuple<TournamentPrizeType, long>>();
		List<CashGrindPrize> prizes = Singleton<GrindManager>.Instance.JackpotArenaGrind.GetCurrentPrizes();

		for (int i = 0; i < prizes.Count; i++)
		{
			CashGrindPrize prize = prizes[i];

			list.Add(
				new Tuple<TournamentPrizeType, long>
				(
					TournamentPayoutLine.ParseTournamentPrizeType(prize.type),
					prize.value
				)
			);
		}

		foreach (var item in list)
		{
			_prizes.RequestItem().GetComponent<PrizeItem>().SetPrize(item.Item1, item.Item2);
		}
	}

	private string GetTextWithColor(string text, Color color)
	{
		// ToHtmlStringRGBA gives eight hex digits without a leading '#', so the tag adds it before
		// wrapping the text in a rich-text color tag.
		string htmlString = ColorUtility.ToHtmlStringRGBA(color);
		return "<color=#" + htmlString + ">" + text + "</color>";
	}
	#endregion
}
