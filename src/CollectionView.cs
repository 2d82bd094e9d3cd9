/*
 * Builds and refreshes the collection grid for two grinds, cash and jackpot arena, from
 * GrindManager data. On Start it fills in whatever grind data already exists and subscribes to
 * both change events, and it unsubscribes on destroy. Each refresh walks the grind's item list.
 * For each item it reuses the button in _buttons with the same kind and index, or instantiates a
 * new one, then sets it locked, unlocked or in progress. Buttons are only ever added, so tiles for
 * items missing from a later list stay in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectionView : MonoBehaviour {
	[SerializeField] private GameObject _buttonPrefab;
	[SerializeField] private RectTransform _buttonContent;

	/// <summary>
	/// Holds buttons of both kinds. Lookups match kind and index together because the same indexes
	/// occur in both kinds.
	/// </summary>
	private List<CollectionButton> _buttons = new List<CollectionButton>();

	private const string COLOR_PREFIX = "<color=#ffcd47ff>";
	private const string COLOR_POSTFIX = "</color>";

	/// <summary>
	/// The initial fill only runs when the manager and its grind data exist, and the event
	/// subscriptions below only when the manager exists.
	/// </summary>
	private void Start () {
		
		if (Singleton<GrindManager>.Instance != null && Singleton<GrindManager>.Instance.CashGrind != null) {
			UpdateCashGrindCollection(Singleton<GrindManager>.Instance.CashGrind);
		}
		if (Singleton<GrindManager>.Instance != null && Singleton<GrindManager>.Instance.JackpotArenaGrind != null) {
			UpdateJackpotArenaGrindCollection();
		}
		if (Singleton<GrindManager>.Instance != null) {
			Singleton<GrindManager>.Instance.OnCashGrindChanged += UpdateCashGrindCollection;
			Singleton<GrindManager>.Instance.OnJackpotArenaGrindChanged += UpdateJackpotArenaGrindCollection;
		}
	}

	private void OnDestroy () {
		if (Singleton<GrindManager>.Instance != null) {
			Singleton<GrindManager>.Instance.OnCashGrindChanged -= UpdateCashGrindCollection;
			Singleton<GrindManager>.Instance.OnJackpotArenaGrindChanged -= UpdateJackpotArenaGrindCollection;
		}
	}

	private void UpdateJackpotArenaGrindCollection () {
		var jackpotArenaGrind = Singleton<GrindManager>.Instance.JackpotArenaGrind;
		for (int i = 0; i < jackpotArenaGrind.arena_collection.Count; i++) {
			var arenaItem = jackpotArenaGrind.arena_collection[i];
			var button = _buttons.Find(x => x.ButtonId == i && x.ButtonType == CollectionButton.CollectionButtonType.JACKPOT_ARENA_GRIND);
			if (button == null) {
				CreateJackpotArenaGrindButton(arenaItem, jackpotArenaGrind, i);
			} else {
				UpdateJackpotArenaButtonData(arenaItem, button, jackpotArenaGrind);
			}
		}
	}

	private void UpdateJackpotArenaButtonData (JackpotArenaGrindCollectionItem item, CollectionButton button, JackpotArenaGrind jackpotArenaGrind) {
		// An item is locked only when it is unclaimed and is not the current milestone, so the
		// current milestone is unlocked even before it is claimed.
		if (!item.claimed && jackpotArenaGrind.GetCurrentMilestone() != button.ButtonId) {
			button.Locked();
		} else {
			button.Unlocked();
			// Progress shows only on the current milestone and only while the collection is
			// unfinished; once the collection is complete, every tile shows as plainly unlocked.
			// The percent is colored and followed by a % sign.
			if (jackpotArenaGrind.GetCurrentMilestone() == button.ButtonId && !jackpotArenaGrind.IsCollectionCompleted()) {
				var progress = COLOR_PREFIX + jackpotArenaGrind.GetCurrentMilestonePercent() + COLOR_POSTFIX + "%";
				button.UpdateProgress(jackpotArenaGrind.GetCurrentMilestonePercent() / 100f, progress);
			}
		}
	}

	private void CreateJackpotArenaGrindButton (JackpotArenaGrindCollectionItem item, JackpotArenaGrind jackpotArenaGrind, int itemID) {
		var button = CreateButton(CollectionButton.CollectionButtonType.JACKPOT_ARENA_GRIND, itemID);
		UpdateJackpotArenaButtonData(item, button, jackpotArenaGrind);
	}

	private void CreateCashGrindButton (CashGrindCollectionItem item, CashGrind cashGrind, int itemID) {
		var button = CreateButton(CollectionButton.CollectionButtonType.CASH_GRIND, itemID);
		UpdateCashGrindButtonData(item, button, cashGrind);
	}

	private void UpdateCashGrindCollection (CashGrind cashGrind) {
		for (int i = 0; i < cashGrind.collection.Count; i++) {
			var cashItem = cashGrind.collection[i];
			var button = _buttons.Find(x => x.ButtonId == i && x.ButtonType == CollectionButton.CollectionButtonType.CASH_GRIND);
			if (button == null) {
				CreateCashGrindButton(cashItem, cashGrind, i);
			} else {
				UpdateCashGrindButtonData(cashItem, button, cashGrind);
			}
		}
	}

	private void UpdateCashGrindButtonData (CashGrindCollectionItem item, CollectionButton button, CashGrind cashGrind) {
		if (!item.claimed && cashGrind.GetCurrentMilestone() != button.ButtonId) {
			button.Locked();
		} else {
			button.Unlocked();
			if (cashGrind.GetCurrentMilestone() == button.ButtonId && !cashGrind.IsCollectionCompleted()) {
				// The text reads current level over level count, e.g. 4/10 with the 4 colored, and
				// the fill is 4/10 = 0.4. The float cast avoids integer division.
				var progress = COLOR_PREFIX + cashGrind.GetCurrentLevel() + COLOR_POSTFIX + "/" + item.levels_count;
				button.UpdateProgress(cashGrind.GetCurrentLevel() / (float) item.levels_count, progress);
			}
		}
	}

	private CollectionButton CreateButton (CollectionButton.CollectionButtonType type, int index) {
		var button = Instantiate(_buttonPrefab);
		// SetParent with worldPositionStays false keeps the reset local transform under the
		// content rect.
		Utilities.ResetTransform(button.transform);
		button.transform.SetParent(_buttonContent, false);

		var collectionItem = button.GetComponent<CollectionButton>();
		collectionItem.UpdateData(type, index);
		// Registering the button here lets the next refresh find and reuse it instead of creating
		// another.
		_buttons.Add(collectionItem);
		return collectionItem;
	}
}
