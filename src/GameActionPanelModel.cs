/// <summary>
/// What the action panel of one table shows: which panel (actions, auto actions, table actions),
/// which buttons are on and usable, the amounts of the current question and the auto actions the
/// player chose. The table's view fills it from the table logic.
/// </summary>
public class GameActionPanelModel : Model
{
    public string TableGID;

    public ObservableField<GameActionPanelState> ActionPanelState = new ObservableField<GameActionPanelState>(GameActionPanelState.HIDDEN);

    public ObservableField<bool> ActiveCheckButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveFoldButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveRaiseButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveRaiseManualPanelInteractable = new ObservableField<bool>();

    public ObservableField<bool> ActiveRaise12Button = new ObservableField<bool>();
    public ObservableField<bool> ActiveRaise12ButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveRaise34Button = new ObservableField<bool>();
    public ObservableField<bool> ActiveRaise34ButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveRaisePotButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveAllInButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> Active3BBButton = new ObservableField<bool>();
    public ObservableField<bool> Active3BBButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> Active9BBButton = new ObservableField<bool>();
    public ObservableField<bool> Active9BBButtonInteractable = new ObservableField<bool>();

    public ObservableField<bool> ActiveAutoCheckCallButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveAutoFoldButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveAutoCallAnyButtonInteractable = new ObservableField<bool>();
    public ObservableField<bool> ActiveAutoCheckFoldButtonInteractable = new ObservableField<bool>();

    public ObservableField<bool> AutoCheckCallEnabled = new ObservableField<bool>();
    public ObservableField<bool> AutoFoldEnabled = new ObservableField<bool>();
    public ObservableField<bool> AutoCallAnyEnabled = new ObservableField<bool>();
    public ObservableField<bool> AutoCheckFoldEnabled = new ObservableField<bool>();

    /// <summary>
    /// The amount a call costs now (0: a check); the auto check/call label shows it.
    /// </summary>
    public ObservableField<long> AutoCallCost = new ObservableField<long>();

    public ObservableField<bool> ActiveBuyButton = new ObservableField<bool>();
    public ObservableField<bool> ActiveStandUpButton = new ObservableField<bool>();
    public ObservableField<bool> ActiveBackButton = new ObservableField<bool>();
    public ObservableField<bool> ActiveRestButton = new ObservableField<bool>();
    public ObservableField<bool> ActiveWaitingButton = new ObservableField<bool>();
    public ObservableField<bool> ActiveRebuyButton = new ObservableField<bool>();
    public ObservableField<bool> ActiveLeaveTableButton = new ObservableField<bool>();

    public ObservableField<string> RaiseBetButtonLabel = new ObservableField<string>(string.Empty);
    public ObservableField<bool> PlayerIsWaiting = new ObservableField<bool>();
    public ObservableField<string> RebuyButtonLabelIDS = new ObservableField<string>("IDS_BOARD_ACTION_REBUY");

    public long BigBlind;
    public long CallCost;
    public long RaiseMin;
    public long RaiseMax;
    /// <summary>
    /// The raise the panel proposes (the slider's value); the panel writes the player's choice back.
    /// </summary>
    public long RaiseTo;
    public long RaiseTo3BB;
    public long RaiseTo9BB;
    public long RaiseTo12Pot;
    public long RaiseTo34Pot;
    public long RaiseToPot;
}
