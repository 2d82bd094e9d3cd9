/*
 * Drives the local player's own seat view at a game table, on top of the shared player slot view.
 * Binding subscribes to the model's DealCards field and redraws the current hand at once. Later
 * changes to that field either deal the cards out from the dealer button or fold them back. The
 * slot state decides whether the dealer's cards or the player's card set is visible, and the base
 * info panel update is suppressed. Card taps in DRAW_CARDS are passed to the controller to toggle.
 */
using UnityEngine;

public class GameTableHeroSlotView : GameTablePlayerSlotView
{
	protected override void Awake()
	{
		base.Awake();
		_scalePanel.gameObject.SetActive(true);
	}

	protected override void Bind()
	{
		base.Bind();
		Model.DealCards.AddListener(DealCards);
		// This call differs from the one in DealCards only in passing no dealer-button origin and
		// false as the fifth argument, so binding redraws the hand without the deal-from-dealer
		// animation.
		GetActiveCardSetRenderer().DealCardsAnimation(Model.ShowCards.Value, null, Model.AnimationDelayCount, Model.PlayersInGame, false, string.Empty);
	}

	protected override void Unbind()
	{
		base.Unbind();
		Model.DealCards.RemoveAllListeners(this);
	}

	/// <summary>
	/// Left empty so the base info panel update never runs for this seat.
	/// </summary>
	protected override void UpdateInfoPanel()
	{
	}

	protected override void UpdateCards()
	{
		// Dealer cards are hidden up front, so only the DEALER_CARD case turns them back on.
		_dealerCardsRenderer.gameObject.SetActive(false);
		switch (CurrentState)
		{
		case SlotState.CLEAN:
		case SlotState.SITTING_DOWN:
			GetActiveCardSetRenderer().gameObject.SetActive(false);
			break;
		case SlotState.DEALER_CARD:
			_dealerCardsRenderer.gameObject.SetActive(true);
			GetActiveCardSetRenderer().gameObject.SetActive(false);
			break;
		default:
			GetActiveCardSetRenderer().gameObject.SetActive(true);
			break;
		}
	}

	protected override void UpdateContextMenu()
	{
		base.UpdateContextMenu();
		// The setting is sent only while sitting down, and only when the connection found for this
		// table's GID is a TableConnection.
		if (_currentState == SlotState.SITTING_DOWN && Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID.Value) is TableConnection tableConnection)
		{
			bool hsmActive = Singleton<ClientSettingsService>.Instance.HSMActive.Value;
			tableConnection.SetHandStrengthMeter(hsmActive);
			// When the meter is switched off, the local meter model is also set to DISABLED, if a
			// model exists.
			if (!hsmActive && Model.HandStrengthMeterModel != null)
			{
				Model.HandStrengthMeterModel.State.Value = HandStrengthMeterStateType.DISABLED;
			}
		}
	}

	protected override void StopTimer()
	{
		base.StopTimer();
		// The timer sound fade is keyed by this table's GID.
		Singleton<SoundManager>.Instance.FadeOutToStopSound(SoundName.slot_timer, Model.TableGID.Value);
	}

	/// <summary>
	/// Only acts in DRAW_CARDS; the card shown on the tapped rectTransform is passed to the
	/// controller to toggle.
	/// </summary>
	internal void ToggleCardSelection(RectTransform rectTransform)
	{
		if (Model.SlotState.Value != SlotState.DRAW_CARDS)
		{
			return;
		}
		// Matches by reference, so only the exact Card instance that the renderer maps to the
		// tapped transform is toggled; GetCard is called again for every card in the set.
		foreach (Card card in _cards5CardsDrawRenderer.CardSet)
		{
			if (ReferenceEquals(card, _cards5CardsDrawRenderer.GetCard(rectTransform)))
			{
				Controller.ToggleCardSelection(card);
			}
		}
	}

	private void DealCards(bool value)
	{
		GameTableView gameTableView = Singleton<TableManager>.Instance.GetGameTableView(Model.TableGID.Value);
		RectTransform dealerButtonPosition = gameTableView.GetDealerButtonPosition(gameTableView.AbsoluteToRelativePosition(Model.DealerPosition));
		// A missing dealer button stops only a deal; a fold still runs with a null position.
		if (dealerButtonPosition == null && value)
		{
			return;
		}
		if (value)
		{
			GetActiveCardSetRenderer().DealCardsAnimation(Model.ShowCards.Value, dealerButtonPosition, Model.AnimationDelayCount, Model.PlayersInGame, true, string.Empty);
		}
		else
		{
			GetActiveCardSetRenderer().FoldCardsAnimation(dealerButtonPosition);
		}
	}
}
