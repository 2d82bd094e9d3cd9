/*
 * Drives one tile in a grind collection list. The owner calls UpdateData to set the grind kind and
 * index, then calls Locked, Unlocked or UpdateProgress to set the tile's state. The index selects
 * the background sprite from the matching sprite list and also the suffix of the localization key.
 * A click opens the collection view for that kind and index, then sends an analytics event with
 * the completion percent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionButton : MonoBehaviour {
	[SerializeField] private Image _background;
	[SerializeField] private LocalizableText _buttonName;

	[SerializeField] private GameObject _locked ;
	[SerializeField] private GameObject _progress;
	[SerializeField] private Image _progressFill;
	[SerializeField] private Text _progressDescription;

	[SerializeField] private Button _button;

	[SerializeField] private List<Sprite> _cashGrindSprites;
	[SerializeField] private List<Sprite> _arenaGrindSprites;

	private CollectionButtonType _buttonType;

	private int _buttonId;

	private const string CASH_GRIND_IDS = "IDS_MOBILE_RING_NAME_";
	private const string TROPHY_GRIND_IDS = "IDS_MOBILE_ARENA_TROPHY_";

	public enum CollectionButtonType {
		CASH_GRIND,
		JACKPOT_ARENA_GRIND
	}


	public CollectionButtonType ButtonType {
		get { return _buttonType; }
	}

	public int ButtonId {
		get { return _buttonId; }
	}

	public void UpdateData (CollectionButtonType type, int index) {
		_buttonType = type;
		_buttonId = index;
		// The index is zero-based into the chosen sprite list, so that list must hold at least
		// index plus one sprites.
		_background.sprite = (_buttonType == CollectionButtonType.CASH_GRIND ? _cashGrindSprites : _arenaGrindSprites)[_buttonId];
		// Keys are one-based, so index 0 gives the prefix followed by 1.
		_buttonName.IDS = (_buttonType == CollectionButtonType.CASH_GRIND ? CASH_GRIND_IDS : TROPHY_GRIND_IDS) + (ButtonId + 1);
	}

	public void Locked () {
		_locked.SetActive(true);
		_progress.SetActive(false);
		_button.interactable = false;
	}

	public void Unlocked () {
		_locked.SetActive(false);
		_progress.SetActive(false);
		_button.interactable = true;
	}

	/// <summary>
	/// Turns on the progress bar without touching the lock overlay. Fill uses the 0 to 1 range of
	/// fillAmount, and the button stays clickable.
	/// </summary>
	public void UpdateProgress (float fill, string description) {
		_progress.SetActive(true);
		_progressFill.fillAmount = fill;
		_progressDescription.text = description;
		_button.interactable = true;
	}

	private void Start () {
		_button.onClick.AddListener(OnClick);
	}

	private void OnDestroy () {
		_button.onClick.RemoveListener(OnClick);
	}

	private void OnClick () {
		switch (_buttonType) {
			case CollectionButtonType.CASH_GRIND:
				Singleton<ViewsManager>.Instance.ShowCashGrindCollectionView(_buttonId);
				CreateCashGrindAnalyticEvent();
				break;
			case CollectionButtonType.JACKPOT_ARENA_GRIND:
				Singleton<ViewsManager>.Instance.ShowArenaGrindCollectionView(_buttonId);
				CreateJackpotArenaGrindAnalyticEvent();
				break;
		}
	}

	public void CreateJackpotArenaGrindAnalyticEvent () {
		var arenaGrind = Singleton<GrindManager>.Instance.JackpotArenaGrind;
		// Only the current milestone reports its live percent; any other index is reported as 100.
		var percent = ButtonId == arenaGrind.GetCurrentMilestone() ? arenaGrind.GetCurrentMilestonePercent() : 100;
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFView>.Instance.CreateOpenGrindCollectionEvent(ButtonId, percent, false));
	}

	public void CreateCashGrindAnalyticEvent () {
		var cashGrind = Singleton<GrindManager>.Instance.CashGrind;
		var levelsCount = cashGrind.collection[ButtonId].levels_count;
		// The percent is claimed levels over total levels: 3 claimed of 10 sends 30. Milestones
		// other than the current one count as fully claimed.
		var claimedLevel = ButtonId == cashGrind.GetCurrentMilestone() ? cashGrind.GetCurrentMilestoneClaimedLevels() : levelsCount;
		Singleton<AnalyticsManager>.Instance.Send(Singleton<EFView>.Instance.CreateOpenGrindCollectionEvent(ButtonId, (int)(100f * ((float)claimedLevel / levelsCount)), true));
	}
}
