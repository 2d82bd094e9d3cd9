/*
 * Holds the serializable state of one table seat. Plain fields carry slot, timing, game and
 * animation data that are read directly. The ObservableField members are the values views listen
 * to for changes.
 */
using System;

[Serializable]
public class GameTablePlayerSlotModel : Model
{
	public int SlotID;

	public ulong LastMoveStartTime;

	public ulong TimeSlots;

	public int MaxTimeToMove;

	public int PlayerID;

	public GameType GameType;

	public int DealerPosition;

	public HandStrengthMeterModel HandStrengthMeterModel;

	public bool PlayerTakePartInGame;

	public int AnimationDelayCount;

	public int PlayersInGame;

	/// <summary>
	/// Starts true, so animation is on unless set otherwise.
	/// </summary>
	public bool WithAnimation = true;

	public SlotState SlotStateBeforeClean;

	public ObservableField<CardSet> ShowCards = new ObservableField<CardSet>();

	/// <summary>
	/// Starts true; the hero seat view deals on true and folds on false.
	/// </summary>
	public ObservableField<bool> DealCards = new ObservableField<bool>(initialValue: true);

	public ObservableField<bool> OddsVisible = new ObservableField<bool>(initialValue: false);

	public ObservableField<bool> FoldCards = new ObservableField<bool>(initialValue: false);

	public ObservableField<float> WinPercent = new ObservableField<float>(0f);

	public ObservableField<string> TableGID = new ObservableField<string>();

	public ObservableField<string> Nick = new ObservableField<string>(string.Empty);

	public ObservableField<long> Money = new ObservableField<long>();

	public ObservableField<long> BetsHand = new ObservableField<long>();

	public ObservableField<string> Avatar = new ObservableField<string>(string.Empty);

	/// <summary>
	/// Starts EMPTY; global:: is needed because this field has the same name as the SlotState enum.
	/// </summary>
	public ObservableField<SlotState> SlotState = new ObservableField<SlotState>(global::SlotState.EMPTY);

	public ObservableField<CardSet> WinningCards = new ObservableField<CardSet>();

	public ObservableField<CardSet> DealerCards = new ObservableField<CardSet>();
}
