/*
 * Keeps one table's on-screen views in step with that table's GameTableLogic. Bind makes a model
 * for every possible seat, plus models for the pots, the cloud chat, the action panel and the
 * table info, and then subscribes to the logic's events and fields. Each event runs the matching
 * Update methods, which copy the logic's state into those models. UpdateTable runs the whole pass
 * in a fixed order: the layout, the seat rotation, the seats, the pots, the action panel and the
 * table info. The hero's auto actions are stored in the action panel model and are answered from
 * OnQueryReceived. Unbind removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One open table on screen: its seats, the board cards, the pots, the dealer button and the cloud
/// chat. It listens to the table's logic and keeps the models of these views (and of the shared
/// action panel, hand strength meter and table info that TablesView binds for the current table) in
/// step with it. Seats are turned so that the hero's seat is shown at view position 0, where the
/// hero slot view takes the place of the plain seat view.
/// </summary>
public class GameTableView : View<GameTableModel, EmptyController<GameTableModel>>
{
    /// <summary>
    /// Seconds shown on a seat's move timer when the logic's TimeToMove is zero or less.
    /// </summary>
    private const int DEFAULT_TIME_TO_MOVE = 15;
    /// <summary>
    /// Scale applied to each seat's position to place the dealer button. A seat at (200, -100) puts
    /// the button at (140, -70).
    /// </summary>
    private const float DEALER_BUTTON_DISTANCE = 0.7f;

    [SerializeField] private GameTablePlayerSlotView _playerSlotPrefab;
    [SerializeField] private GameTableHeroSlotView _heroSlot;
    [SerializeField] private RectTransform _slotsPanel;
    [SerializeField] private GameTablePotsView _potsView;
    [SerializeField] private CardSetRenderer _boardCardsRenderer;
    [SerializeField] private RectTransform _dealerButton;
    [SerializeField] private GameTableCloudChatContainerView _cloudChatContainer;

    /// <summary>
    /// One model per logic seat, indexed by board seat and never by view position. Bind always
    /// fills it up to GameTableLogic.MAX_SLOTS.
    /// </summary>
    private readonly List<GameTablePlayerSlotModel> _slotModels = new List<GameTablePlayerSlotModel>();
    /// <summary>
    /// Seat views indexed by view position. This list only grows; UpdateLayout hides and unbinds
    /// the views beyond the current seat count.
    /// </summary>
    private readonly List<GameTablePlayerSlotView> _playerSlots = new List<GameTablePlayerSlotView>();
    /// <summary>
    /// Board seats paid from a pot in this hand. ViewSlotState shows them as WIN until StartHand
    /// clears the set.
    /// </summary>
    private readonly HashSet<int> _winners = new HashSet<int>();
    /// <summary>
    /// Board seats that showed their cards in this hand, cleared by StartHand.
    /// </summary>
    private readonly HashSet<int> _shownCards = new HashSet<int>();
    private readonly GameActionPanelController<GameActionPanelModel> _actionPanelController = new GameActionPanelController<GameActionPanelModel>();

    private GameTableLogic _logic;
    private string _tableGID;
    private GameTablePotsModel _potsModel;
    private GameTableCloudChatContainerModel _cloudChatModel;
    private GameActionPanelModel _actionPanelModel;
    private TableInfoModel _tableInfoModel;
    private TransformSet _seatTransforms;
    private TransformSet _dealerTransforms;
    /// <summary>
    /// Starts as NONE, so the first UpdateLayout for a table with seats always builds the layout.
    /// </summary>
    private TableSlotCount _slotCount = TableSlotCount.NONE;
    /// <summary>
    /// View position 0 shows this board seat. UpdateLayout sets it to -1 so that the next
    /// UpdateSeatOffset always rebinds the seat views.
    /// </summary>
    private int _seatOffset;
    /// <summary>
    /// Board seat of the hero, or -1 while the hero is not seated inside the layout.
    /// </summary>
    private int _heroSeat = -1;
    /// <summary>
    /// Seat whose move timer runs, together with its start time in Unix seconds. It is -1 between
    /// hands.
    /// </summary>
    private int _timerSeat = -1;
    private ulong _timerStartTime;
    /// <summary>
    /// The call amount at the moment auto check/call was turned on. A later, higher call amount
    /// cancels that auto action.
    /// </summary>
    private long _autoCheckCallCost;
    /// <summary>
    /// The street on which the auto actions were chosen. A different street clears them.
    /// </summary>
    private int _autoActionsStreet = -1;
    /// <summary>
    /// Whether this view has already run StartHand for the current hand. Both OnTableChanged and
    /// OnHandStarted check it, so a hand is started once.
    /// </summary>
    private bool _handRunning;

    /// <summary>
    /// The action panel's model for this table (TablesView binds it while the table is current).
    /// </summary>
    public GameActionPanelModel ActionPanelModel
    {
        get { return _actionPanelModel; }
    }

    /// <summary>
    /// Null before Bind and after Unbind, and also when the table has no logic.
    /// </summary>
    public HandStrengthMeterModel HandStrengthMeterModel
    {
        get { return _logic != null ? _logic.HandStrengthMeterModel : null; }
    }

    public TableInfoModel TableInfoModel
    {
        get { return _tableInfoModel; }
    }

    /// <summary>
    /// The view position of a board seat; -1 for no seat.
    /// </summary>
    public int AbsoluteToRelativePosition(int position)
    {
        // Negative positions, such as a dealer position of -1, are kept out of the rotation and
        // give -1.
        if (position < 0)
        {
            return -1;
        }

        return GameTableViewUtilities.BoardIndexToViewIndexTransform(position, _seatOffset, _slotCount);
    }

    /// <summary>
    /// Where the dealer button stands in front of the seat at a view position; null when there is
    /// no such seat.
    /// </summary>
    public RectTransform GetDealerButtonPosition(int relativePosition)
    {
        if (_dealerTransforms == null || _dealerTransforms.Transforms == null || relativePosition < 0 ||
            relativePosition >= _dealerTransforms.Transforms.Length)
        {
            return null;
        }

        return _dealerTransforms.Transforms[relativePosition];
    }

    /// <summary>
    /// The seat view at a view position (the hero slot at position 0 while the hero sits).
    /// </summary>
    public GameTablePlayerSlotView GetSlotView(int relativePosition)
    {
        // While the hero sits, view position 0 belongs to the hero slot. The plain seat view at
        // index 0 is hidden there.
        if (relativePosition == 0 && _heroSeat >= 0)
        {
            return _heroSlot;
        }

        return relativePosition >= 0 && relativePosition < _playerSlots.Count ? _playerSlots[relativePosition] : null;
    }

    protected override void Awake()
    {
        // Both templates start hidden. The hero slot is shown only by UpdateSeatOffset, once the
        // hero has a seat.
        base.Awake();
        // The seat prefab is only a template.
        _playerSlotPrefab.gameObject.SetActive(false);
        _heroSlot.gameObject.SetActive(false);
    }

    protected override void Bind()
    {
        base.Bind();

        _tableGID = Model.TableGID.Value;
        // Registers this view for the table. Unbind removes the registration only if it still
        // points to this view.
        Singleton<TableManager>.Instance.SetGameTableView(_tableGID, this);
        _logic = Singleton<TableManager>.Instance.GetGameTableLogic(_tableGID);

        // All seat models are made up front, one per possible seat, whatever the table's own seat
        // count. UpdateLayout and ViewSlotState decide which of them are shown.
        _slotModels.Clear();
        for (int i = 0; i < GameTableLogic.MAX_SLOTS; i++)
        {
            GameTablePlayerSlotModel slotModel = new GameTablePlayerSlotModel();
            slotModel.SlotID = i;
            slotModel.TableGID.Value = _tableGID;
            slotModel.GameType = GameType.POKER_TEXAS;
            _slotModels.Add(slotModel);
        }

        _potsModel = new GameTablePotsModel();
        _potsModel.TableGID = _tableGID;
        _potsView.Model = _potsModel;

        _cloudChatModel = new GameTableCloudChatContainerModel();
        _cloudChatModel.TableGID = _tableGID;

        // The action panel model is made before the logic check, so ActionPanelModel and
        // TableInfoModel are never null after Bind, even for a table without logic.
        _actionPanelModel = new GameActionPanelModel();
        _actionPanelModel.TableGID = _tableGID;
        _actionPanelController.Model = _actionPanelModel;
        // Each auto action toggle reports which field changed, so OnAutoActionChanged can switch
        // off the other three.
        _actionPanelModel.AutoCheckCallEnabled.AddListener(value => OnAutoActionChanged(_actionPanelModel.AutoCheckCallEnabled, value));
        _actionPanelModel.AutoFoldEnabled.AddListener(value => OnAutoActionChanged(_actionPanelModel.AutoFoldEnabled, value));
        _actionPanelModel.AutoCallAnyEnabled.AddListener(value => OnAutoActionChanged(_actionPanelModel.AutoCallAnyEnabled, value));
        _actionPanelModel.AutoCheckFoldEnabled.AddListener(value => OnAutoActionChanged(_actionPanelModel.AutoCheckFoldEnabled, value));

        _tableInfoModel = new TableInfoModel();

        // Without logic, the models stay empty and the cloud chat view is left without a model.
        if (_logic == null)
        {
            return;
        }

        // Takes over the logic's hand state. A hand already running at Bind is therefore not
        // started again, and its winner and shown-card sets stay empty.
        _handRunning = _logic.HandRunning;
        _cloudChatContainer.Model = _cloudChatModel;

        _logic.Changed += OnTableChanged;
        _logic.SlotChanged += OnSlotChanged;
        _logic.GameStatusChanged += OnGameStatusChanged;
        _logic.QueryReceived += OnQueryReceived;
        _logic.HandStarted += OnHandStarted;
        _logic.HandEnded += OnHandEnded;
        _logic.MoneyMoved += OnMoneyMoved;
        _logic.CardsMoved += OnCardsMoved;
        _logic.ChatMessageReceived += OnChatMessageReceived;
        _logic.Board.AddListener(OnBoardChanged, true);
        _logic.ActiveSlotID.AddListener(OnActiveSlotChanged);
        _logic.HeroToAct.AddListener(OnHeroToActChanged);
        _logic.TotalPot.AddListener(OnTotalPotChanged);
        _logic.CloudChatSlotID.AddListener(OnCloudChatSlotChanged);

        // The first full pass. It builds the layout and rotates the seats before any event
        // arrives.
        UpdateTable();
    }

    protected override void Unbind()
    {
        base.Unbind();

        if (_logic != null)
        {
            _logic.Changed -= OnTableChanged;
            _logic.SlotChanged -= OnSlotChanged;
            _logic.GameStatusChanged -= OnGameStatusChanged;
            _logic.QueryReceived -= OnQueryReceived;
            _logic.HandStarted -= OnHandStarted;
            _logic.HandEnded -= OnHandEnded;
            _logic.MoneyMoved -= OnMoneyMoved;
            _logic.CardsMoved -= OnCardsMoved;
            _logic.ChatMessageReceived -= OnChatMessageReceived;
            _logic.Board.RemoveAllListeners(this);
            _logic.ActiveSlotID.RemoveAllListeners(this);
            _logic.HeroToAct.RemoveAllListeners(this);
            _logic.TotalPot.RemoveAllListeners(this);
            _logic.CloudChatSlotID.RemoveAllListeners(this);
        }

        _actionPanelModel.AutoCheckCallEnabled.RemoveAllListeners(this);
        _actionPanelModel.AutoFoldEnabled.RemoveAllListeners(this);
        _actionPanelModel.AutoCallAnyEnabled.RemoveAllListeners(this);
        _actionPanelModel.AutoCheckFoldEnabled.RemoveAllListeners(this);

        // Another view may have registered for the same table since this one did. Only this view's
        // own registration is cleared.
        if (Singleton<TableManager>.Instance != null && ReferenceEquals(Singleton<TableManager>.Instance.GetGameTableView(_tableGID), this))
        {
            Singleton<TableManager>.Instance.SetGameTableView(_tableGID, null);
        }

        _logic = null;
    }

    #region Logic events

    private void OnTableChanged()
    {
        // A hand the logic reports as running, but which this view has not yet started, resets the
        // per-hand state before the full update.
        if (_logic.HandRunning && !_handRunning)
        {
            StartHand();
        }

        UpdateTable();
    }

    private void OnSlotChanged(PlayerSlotLogic slot)
    {
        // A new hero seat changes the rotation of every seat, so one seat's update would not be
        // enough.
        if (HeroSeatChanged())
        {
            UpdateTable();
            return;
        }

        UpdateSlot(slot.SlotID);
        UpdatePots();
        UpdateActionPanel();
    }

    private void OnGameStatusChanged()
    {
        UpdateAllSlots();
        UpdatePots();
        UpdateActionPanel();
    }

    private void OnHandStarted(HandHistory handHistory)
    {
        if (!_handRunning)
        {
            StartHand();
        }
    }

    private void OnHandEnded()
    {
        // The winner and shown-card sets stay as they are until the next StartHand, so the result
        // stays on screen between hands.
        _handRunning = false;
        _timerSeat = -1;
        ClearAutoActions();
        UpdateAllSlots();
        UpdateActionPanel();
    }

    private void OnQueryReceived()
    {
        UpdateActionPanel();
        AnswerWithAutoAction();
    }

    private void OnHeroToActChanged(bool value)
    {
        // Redraws the hero's seat, because ViewSlotState gives the hero DRAW_CARDS only while the
        // hero has to act on a draw question.
        UpdateSlot(_heroSeat);
        UpdateActionPanel();
        if (!value)
        {
            // Tells a window waiting on the fold button (check instead of fold?) that the question is over.
            _actionPanelModel.ActiveFoldButtonInteractable.ForceValue = _actionPanelModel.ActiveFoldButtonInteractable.Value;
        }
    }

    private void OnActiveSlotChanged(int slotId)
    {
        // Restarts the move timer for the newly active seat. UpdateSlot passes this start time
        // only to that seat.
        _timerSeat = slotId;
        _timerStartTime = UnixTime();
        UpdateAllSlots();
        UpdateActionPanel();
    }

    private void OnTotalPotChanged(long value)
    {
        UpdatePots();
    }

    private void OnBoardChanged(CardSet board)
    {
        // Works on a copy, so the renderer never holds the logic's own card set. A missing board
        // becomes an empty set.
        CardSet cards = board != null ? board.Clone() : new CardSet();
        if (_boardCardsRenderer.CardSet != null && cards.Count > _boardCardsRenderer.CardSet.Count)
        {
            // Only the new cards fly in; the cards already on the board stay.
            _boardCardsRenderer.DealCardsAnimation(cards, null, 0, 1, false, _tableGID);
        }
        else
        {
            _boardCardsRenderer.CardSet = cards;
        }

        UpdateActionPanel();
    }

    /// <summary>
    /// Cards dealt, shown or mucked at a seat.
    /// </summary>
    private void OnCardsMoved(int slotId, CardsActionType action, CardSet cards)
    {
        // Seat ids outside the seat models are ignored.
        if (slotId < 0 || slotId >= _slotModels.Count)
        {
            return;
        }

        GameTablePlayerSlotModel slotModel = _slotModels[slotId];
        switch (action)
        {
            case CardsActionType.DEAL:
                // UpdateSlot runs first, because it would otherwise replace the dealt cards set on
                // the next line with the slot's own cards.
                UpdateSlot(slotId);
                slotModel.ShowCards.Value = cards != null ? cards.Clone() : new CardSet();
                slotModel.FoldCards.Value = false;
                slotModel.DealCards.ForceValue = true;
                break;
            case CardsActionType.SHOW:
                // Recorded before UpdateSlot, so ViewSlotState already returns SHOW_CARDS for the
                // seat.
                _shownCards.Add(slotId);
                slotModel.ShowCards.Value = cards != null ? cards.Clone() : new CardSet();
                UpdateSlot(slotId);
                break;
            case CardsActionType.MUCK:
                slotModel.FoldCards.Value = true;
                UpdateSlot(slotId);
                break;
        }
    }

    /// <summary>
    /// Chips moved between the bets and the pots; seats paid from a pot win.
    /// </summary>
    private void OnMoneyMoved(MoneyMove moneyMove)
    {
        // Only money paid out of a pot marks winners. The index in PlayersMoney is taken as the
        // board seat.
        if (moneyMove.Animation == MoneyMoveAnimationType.ANIMATION_FROM_POT)
        {
            for (int i = 0; i < moneyMove.PlayersMoney.Count; i++)
            {
                if (moneyMove.PlayersMoney[i] > 0)
                {
                    _winners.Add(i);
                }
            }
        }

        // Handed to the pots view with ForceValue, so every move is passed on, even one equal to
        // the previous one.
        _potsModel.MoneyMoves.ForceValue = moneyMove;
        UpdateAllSlots();
    }

    private void OnCloudChatSlotChanged(int slotId)
    {
        _cloudChatModel.MessageToPlayerID = _logic.CloudChatPlayerID;
        _cloudChatModel.ActiveSlotID.Value = slotId;
    }

    private void OnChatMessageReceived(int playerIdFrom, int playerIdTo, string message)
    {
        // Messages from a player who has no seat at this table are dropped.
        int fromSeat = FindSeat(playerIdFrom);
        if (fromSeat < 0)
        {
            return;
        }

        // The message fields are filled before MessageFromSlotID, the field that is forced last,
        // so its listeners read the whole message.
        _cloudChatModel.SendedMessage = message;
        _cloudChatModel.MessageToPlayerID = playerIdTo;
        // A target player id of zero or less marks a message to the whole table.
        _cloudChatModel.IsGlobalMessage = playerIdTo <= 0;
        _cloudChatModel.MessageFromSlotID.ForceValue = fromSeat;
    }

    #endregion

    #region Table

    private void UpdateTable()
    {
        if (_logic == null)
        {
            return;
        }

        // Layout comes first, because the rotation needs the seat count and the seat views that
        // UpdateLayout makes.
        UpdateLayout();
        UpdateSeatOffset();
        UpdateAllSlots();
        UpdatePots();
        UpdateActionPanel();
        UpdateTableInfo();

        _cloudChatModel.IsHeroOnTable.Value = _heroSeat >= 0;
    }

    private void StartHand()
    {
        _handRunning = true;
        _winners.Clear();
        _shownCards.Clear();
        ClearAutoActions();
        // Clears what the last hand left on each seat: winning cards, folded cards and odds.
        foreach (GameTablePlayerSlotModel slotModel in _slotModels)
        {
            slotModel.WinningCards.Value = null;
            slotModel.FoldCards.Value = false;
            slotModel.OddsVisible.Value = false;
        }

        UpdateAllSlots();
        UpdateActionPanel();
    }

    /// <summary>
    /// The seat layouts follow the table's seat count (2, 6 or 10 seats).
    /// </summary>
    private void UpdateLayout()
    {
        // Up to 2 seats use the 2-seat layout, up to 6 the 6-seat layout, and more the 10-seat
        // layout. A table of 4 therefore uses the 6-seat layout. Nothing is rebuilt while that
        // layout stays the same.
        TableSlotCount slotCount = ToTableSlotCount(_logic.SlotCount);
        if (slotCount == _slotCount)
        {
            return;
        }

        _slotCount = slotCount;
        // Without a slots panel, the seats are placed under this view's own transform.
        Transform slotsParent = _slotsPanel != null ? (Transform)_slotsPanel : transform;
        // The seats stand round the table (no layout prefab: the positions are laid out).
        _seatTransforms = GameTableViewUtilities.CreateSlotTransforms(_seatTransforms, slotCount, null, null, null, slotsParent);
        _dealerTransforms = GameTableViewUtilities.CreateSlotTransforms(_dealerTransforms, slotCount, null, null, null, slotsParent);
        // The dealer button stands between a seat and the middle of the table.
        foreach (RectTransform dealerPosition in _dealerTransforms.Transforms)
        {
            dealerPosition.localPosition = dealerPosition.localPosition * DEALER_BUTTON_DISTANCE;
        }

        int count = (int)slotCount;
        // Seat views are only ever added. After a switch from 10 to 6 seats, views 6 to 9 stay in
        // the list but are unbound and hidden.
        while (_playerSlots.Count < count)
        {
            GameObject slotObject = Instantiate(_playerSlotPrefab.gameObject, slotsParent, false);
            slotObject.name = "PlayerSlot" + _playerSlots.Count;
            slotObject.SetActive(true);
            _playerSlots.Add(slotObject.GetComponent<GameTablePlayerSlotView>());
        }

        for (int i = 0; i < _playerSlots.Count; i++)
        {
            GameTablePlayerSlotView slotView = _playerSlots[i];
            if (i < count)
            {
                slotView.transform.localPosition = _seatTransforms.Transforms[i].localPosition;
                slotView.SetIndexAndSlotCount(i, slotCount);
            }
            else
            {
                slotView.Model = null;
                slotView.gameObject.SetActive(false);
            }
        }

        // The hero slot is moved under the same parent and onto seat position 0, so it lines up
        // with the plain seat view it replaces.
        _heroSlot.transform.SetParent(slotsParent, false);
        if (count > 0)
        {
            _heroSlot.transform.localPosition = _seatTransforms.Transforms[0].localPosition;
            _heroSlot.SetIndexAndSlotCount(0, slotCount);
        }

        _potsModel.SlotCount.Value = slotCount;
        // The bet list only grows. UpdatePots fills in every entry it holds.
        while (_potsModel.PlayerBets.Count < count)
        {
            _potsModel.PlayerBets.Add(0);
        }

        _cloudChatModel.SlotCount.Value = slotCount;
        _seatOffset = -1;
    }

    private bool HeroSeatChanged()
    {
        return _logic != null && _logic.HeroSlotIndex != _heroSeat;
    }

    /// <summary>
    /// The hero's seat is shown at view position 0; the seat views are bound to the seats they show.
    /// </summary>
    private void UpdateSeatOffset()
    {
        int heroSeat = _logic.HeroSlotIndex;
        int count = (int)_slotCount;
        // A hero seat outside the current layout counts as not seated, which avoids indexing past
        // the seat views.
        if (heroSeat >= count)
        {
            heroSeat = -1;
        }

        // Rotates by the hero's board seat. With the hero at seat 3 of 6, the offset is 3 and seat
        // 3 appears at view 0. Without a hero, the offset is 0.
        int offset = heroSeat >= 0 ? heroSeat : 0;
        // Returns early when nothing has changed. This keeps seat views bound to the same models
        // across updates.
        if (offset == _seatOffset && heroSeat == _heroSeat)
        {
            return;
        }

        _seatOffset = offset;
        _heroSeat = heroSeat;

        for (int i = 0; i < count && i < _playerSlots.Count; i++)
        {
            GameTablePlayerSlotView slotView = _playerSlots[i];
            bool heroPlace = i == 0 && heroSeat >= 0;
            slotView.gameObject.SetActive(!heroPlace);
            GameTablePlayerSlotModel slotModel = heroPlace ? null : _slotModels[GameTableViewUtilities.ViewIndexToBoardIndexTransform(i, offset, _slotCount)];
            // A view's model is assigned only when it actually differs from the current one.
            if (!ReferenceEquals(slotView.Model, slotModel))
            {
                slotView.Model = slotModel;
            }
        }

        if (heroSeat >= 0)
        {
            _heroSlot.gameObject.SetActive(true);
            if (!ReferenceEquals(_heroSlot.Model, _slotModels[heroSeat]))
            {
                _heroSlot.Model = _slotModels[heroSeat];
            }
        }
        else
        {
            _heroSlot.Model = null;
            _heroSlot.gameObject.SetActive(false);
        }

        _potsModel.SlotSeatOffset.Value = offset;
        _cloudChatModel.SlotSeatOffset.Value = offset;
        _cloudChatModel.IsHeroOnTable.Value = heroSeat >= 0;
    }

    private void UpdateAllSlots()
    {
        for (int i = 0; i < _slotModels.Count; i++)
        {
            UpdateSlot(i);
        }

        UpdateDealerButton();
    }

    /// <summary>
    /// A seat's model from the seat's logic. The state is set last, as it makes the seat view redraw.
    /// </summary>
    private void UpdateSlot(int seat)
    {
        // Returns early for seats the logic does not have and for seats past the seat models.
        PlayerSlotLogic slot = _logic != null ? _logic.GetPlayerSlotLogic(seat) : null;
        if (slot == null || seat >= _slotModels.Count)
        {
            return;
        }

        GameTablePlayerSlotModel slotModel = _slotModels[seat];
        bool isHero = seat == _heroSeat;
        slotModel.SlotID = seat;
        slotModel.PlayerID = slot.PlayerID;
        slotModel.GameType = ViewGameType(_logic.GameType);
        slotModel.DealerPosition = _logic.DealerPosition;
        slotModel.HandStrengthMeterModel = isHero ? _logic.HandStrengthMeterModel : null;
        slotModel.PlayerTakePartInGame = slot.TakesPartInHand;
        // Every seat model gets the same count of players in the hand, and its own place in the
        // dealing order. The seat view uses that place to delay the deal animation.
        slotModel.PlayersInGame = CountPlayersInGame();
        slotModel.AnimationDelayCount = DealOrder(seat);
        slotModel.MaxTimeToMove = _logic.TimeToMove > 0 ? _logic.TimeToMove : DEFAULT_TIME_TO_MOVE;
        // Only the seat on the timer gets the real start time. Every other seat gets the current
        // time.
        slotModel.LastMoveStartTime = _timerSeat == seat ? _timerStartTime : UnixTime();
        slotModel.TimeSlots = 0;

        slotModel.Nick.Value = slot.Nick ?? string.Empty;
        slotModel.Avatar.Value = slot.Avatar ?? string.Empty;
        // The seat view shows Money - BetsHand, the chips still in front of the player.
        slotModel.Money.Value = slot.Money + slot.BetsHand;
        slotModel.BetsHand.Value = slot.BetsHand;
        slotModel.ShowCards.Value = slot.IsEmpty || slot.Cards == null ? null : slot.Cards.Clone();

        // Fold is only ever set to true here. StartHand and a fresh deal set it back to false.
        if (slot.IsFolded && !slotModel.FoldCards.Value)
        {
            slotModel.FoldCards.Value = true;
        }

        SlotState state = ViewSlotState(seat, slot);
        // Remembers the last state that was not CLEAN, so it is still at hand once the seat turns
        // CLEAN.
        if (state != SlotState.CLEAN)
        {
            slotModel.SlotStateBeforeClean = state;
        }

        slotModel.SlotState.Value = state;
    }

    private SlotState ViewSlotState(int seat, PlayerSlotLogic slot)
    {
        // The checks run in this priority order, and the first one that matches wins. An all-in
        // winner therefore shows WIN, and a seat past the layout shows NONE.
        if (seat >= (int)_slotCount)
        {
            return SlotState.NONE;
        }

        if (slot.IsEmpty)
        {
            // Empty seats offer a sit-down only at a cash table where the hero is not seated yet.
            return _heroSeat < 0 && _logic.IsCashTable ? SlotState.SIT_DOWN : SlotState.EMPTY;
        }

        // While the hero is asked which cards to change, the hero's cards can be picked.
        if (seat == _heroSeat && _logic.HeroToAct.Value && _logic.QueryCategory == PokerAnswerCategory.DRAW)
        {
            return SlotState.DRAW_CARDS;
        }

        if (_logic.ActiveSlotID.Value == seat && slot.TakesPartInHand)
        {
            return SlotState.TIMER;
        }

        if (_winners.Contains(seat))
        {
            return SlotState.WIN;
        }

        if (_shownCards.Contains(seat))
        {
            return SlotState.SHOW_CARDS;
        }

        if (slot.IsAllIn)
        {
            return SlotState.ALL_IN;
        }

        return slot.SlotState;
    }

    private void UpdateDealerButton()
    {
        // A dealer position of -1, or one outside the layout, hides the button.
        RectTransform position = GetDealerButtonPosition(AbsoluteToRelativePosition(_logic.DealerPosition));
        _dealerButton.gameObject.SetActive(position != null);
        if (position != null)
        {
            _dealerButton.position = position.position;
        }
    }

    private void UpdatePots()
    {
        if (_logic == null)
        {
            return;
        }

        _potsModel.TotalPot.Value = _logic.TotalPot.Value;
        // Only the first three pots get a field of their own. Any later pot is counted only in
        // TotalPot.
        _potsModel.MainPot.Value = _logic.Pots.Count > 0 ? _logic.Pots[0] : 0;
        _potsModel.SidePot1.Value = _logic.Pots.Count > 1 ? _logic.Pots[1] : 0;
        _potsModel.SidePot2.Value = _logic.Pots.Count > 2 ? _logic.Pots[2] : 0;

        for (int i = 0; i < _potsModel.PlayerBets.Count; i++)
        {
            PlayerSlotLogic slot = _logic.GetPlayerSlotLogic(i);
            long bet = slot != null ? slot.BetsHand : 0;
            // A bet entry is written only when it changes. The list is sized by the layout and not
            // by the logic's seat count, so entries past the table's seats get 0 when the logic
            // has no slot for them.
            if (_potsModel.PlayerBets[i] != bet)
            {
                _potsModel.PlayerBets.Update(i, bet);
            }
        }
    }

    private void UpdateTableInfo()
    {
        _tableInfoModel.SmallBlind = _logic.SmallBlind;
        _tableInfoModel.BigBlind = _logic.BigBlind;
        _tableInfoModel.TournamentName = _logic.TableName;
        // The tournament fields are filled only when tournament data is found. Otherwise they keep
        // their earlier values.
        TournamentData tournament = _logic.IsTournamentTable ? Singleton<TournamentsManager>.Instance.GetTournamentData(_logic.TournamentID) : null;
        if (tournament != null)
        {
            _tableInfoModel.TournamentPrize.Value = tournament.PotTotal;
            _tableInfoModel.TournamentStatus.Value = tournament.TournamentStatus;
        }
        _tableInfoModel.TableGID.Value = _tableGID;
    }

    #endregion

    #region Action panel

    /// <summary>
    /// The action panel from the table's question: the actions while the hero has to act, the auto
    /// actions while the hero plays a hand, else the table actions.
    /// </summary>
    private void UpdateActionPanel()
    {
        if (_logic == null)
        {
            return;
        }

        GameActionPanelModel model = _actionPanelModel;
        PlayerSlotLogic hero = _logic.GetHeroSlotLogic();
        bool seated = hero != null;
        bool toAct = seated && _logic.HeroToAct.Value;
        // Auto actions are offered only while the hero still plays the hand: seated, in a running
        // hand, and neither folded nor all in.
        bool inHand = seated && _logic.HandRunning && hero.TakesPartInHand && !hero.IsFolded && !hero.IsAllIn;
        bool preflop = _logic.Street == 0;
        long heroBet = seated ? hero.BetsHand : 0;
        // While the hero has to act, the logic's call amount is used. Otherwise the cost is
        // estimated from the bets on the table, so the auto-call amount can be shown ahead of
        // time.
        long callCost = toAct ? _logic.CallAmount : CallCostNow(hero);

        bool canRaise = toAct && (_logic.CanAnswer(PokerQueryType.RAISE) || _logic.CanAnswer(PokerQueryType.RAISE_DOUBLE)) && _logic.RaiseMax > 0;
        long raiseMin = toAct ? _logic.RaiseMin : 0;
        // Raising the max to at least the min keeps the range [min, max] from being empty. When
        // the hero does not have to act, both are 0.
        long raiseMax = toAct ? Math.Max(_logic.RaiseMax, _logic.RaiseMin) : 0;
        // The pot is counted as if the hero had already called. Example: a pot of 1000 with 200 to
        // call gives 1200, so half pot with no bet of one's own is a raise to 0 + 200 + 600 = 800.
        long pot = _logic.TotalPot.Value + callCost;
        long bigBlind = _logic.BigBlind > 0 ? _logic.BigBlind : 1;

        model.TableGID = _tableGID;
        model.BigBlind = bigBlind;
        model.CallCost = callCost;
        // Resets the chosen amount to the minimum whenever the bounds change or the amount falls
        // outside them.
        if (model.RaiseMin != raiseMin || model.RaiseMax != raiseMax || model.RaiseTo < raiseMin || model.RaiseTo > raiseMax)
        {
            model.RaiseTo = raiseMin;
        }

        model.RaiseMin = raiseMin;
        model.RaiseMax = raiseMax;
        long raiseTo3BB = 3 * bigBlind;
        long raiseTo9BB = 9 * bigBlind;
        long raiseTo12Pot = heroBet + callCost + pot / 2;
        long raiseTo34Pot = heroBet + callCost + pot * 3 / 4;
        long raiseToPot = heroBet + callCost + pot;
        // Every preset is kept within the bounds. The half-pot example of 800 with bounds 400 to
        // 5000 stays 800, and 3 big blinds of 100 (300) becomes 400.
        model.RaiseTo3BB = Clamp(raiseTo3BB, raiseMin, raiseMax);
        model.RaiseTo9BB = Clamp(raiseTo9BB, raiseMin, raiseMax);
        model.RaiseTo12Pot = Clamp(raiseTo12Pot, raiseMin, raiseMax);
        model.RaiseTo34Pot = Clamp(raiseTo34Pot, raiseMin, raiseMax);
        model.RaiseToPot = Clamp(raiseToPot, raiseMin, raiseMax);

        model.ActiveCheckButtonInteractable.Value = toAct && (_logic.CanAnswer(PokerQueryType.CHECK) || _logic.CanAnswer(PokerQueryType.CALL));
        model.ActiveFoldButtonInteractable.Value = toAct ? _logic.CanAnswer(PokerQueryType.FOLD) : inHand;
        model.ActiveRaise12Button.Value = !preflop;
        model.ActiveRaise34Button.Value = !preflop;
        model.Active3BBButton.Value = preflop;
        model.Active9BBButton.Value = preflop;
        model.ActiveRaise12ButtonInteractable.Value = canRaise && InRange(raiseTo12Pot, raiseMin, raiseMax);
        model.ActiveRaise34ButtonInteractable.Value = canRaise && InRange(raiseTo34Pot, raiseMin, raiseMax);
        // The pot button needs only to reach the minimum, because Clamp caps its amount at the
        // maximum.
        model.ActiveRaisePotButtonInteractable.Value = canRaise && raiseToPot >= raiseMin;
        model.Active3BBButtonInteractable.Value = canRaise && InRange(raiseTo3BB, raiseMin, raiseMax);
        model.Active9BBButtonInteractable.Value = canRaise && InRange(raiseTo9BB, raiseMin, raiseMax);
        model.ActiveAllInButtonInteractable.Value = canRaise;
        model.RaiseBetButtonLabel.Value = callCost > 0 ? "IDS_BOARD_ACTION_RAISE" : "IDS_BOARD_ACTION_BET";
        model.ActiveRaiseButtonInteractable.ForceValue = canRaise;
        model.ActiveRaiseManualPanelInteractable.Value = canRaise;

        // A new betting round, or a new amount to call, ends the auto actions chosen for the old one.
        if (_autoActionsStreet != _logic.Street || (model.AutoCheckCallEnabled.Value && callCost > _autoCheckCallCost))
        {
            ClearAutoActions();
        }

        model.AutoCallCost.Value = callCost;
        model.ActiveAutoCheckCallButtonInteractable.Value = inHand;
        model.ActiveAutoFoldButtonInteractable.Value = inHand;
        model.ActiveAutoCallAnyButtonInteractable.Value = inHand;
        // Check/fold is offered only when there is nothing to call.
        model.ActiveAutoCheckFoldButtonInteractable.Value = inHand && callCost == 0;

        bool sittingOut = seated && (hero.SeatStatus == SeatStatusType.PlayerSitOut || hero.SeatStatus == SeatStatusType.PlayerNotPresent);
        bool tableFull = IsTableFull();
        bool canRebuy = seated && !inHand && CanRebuy(hero);
        model.ActiveBuyButton.Value = false;
        model.ActiveStandUpButton.Value = seated;
        model.ActiveRestButton.Value = seated && !sittingOut;
        model.ActiveBackButton.Value = sittingOut;
        // The waiting flag is kept only while the hero is still unseated at a full table.
        // Otherwise it is set to false.
        bool waiting = model.PlayerIsWaiting.Value && !seated && tableFull;
        SetLabelledButton(model.ActiveWaitingButton, !seated && tableFull && _logic.IsCashTable, () => model.PlayerIsWaiting.Value = waiting);
        string rebuyLabel = _logic.IsTournamentTable && _logic.HeroActionButtons[(int)TablePlayerActionType.ADDON]
            ? "IDS_BOARD_ACTION_ADDON"
            : "IDS_BOARD_ACTION_REBUY";
        SetLabelledButton(model.ActiveRebuyButton, canRebuy, () => model.RebuyButtonLabelIDS.Value = rebuyLabel);
        model.ActiveLeaveTableButton.ForceValue = true;

        // The settings' game page shows the same for this table: rebuy, the meter, leaving or sitting out next hand.
        SettingsModel settings = Singleton<DashboardModelsContainer>.Instance.SettingsModel;
        // A hero who sits out at a tournament table cannot choose to leave next hand.
        bool canLeaveNextHand = seated && !(sittingOut && _logic.IsTournamentTable);
        settings.UpdateRebuyAvailable(_tableGID, canRebuy);
        settings.UpdateHSMAvailable(_tableGID, _logic.HandStrengthMeterModel.State.Value != HandStrengthMeterStateType.DISABLED);
        settings.UpdateLeaveTableData(_tableGID, canLeaveNextHand, !canLeaveNextHand, sittingOut ? LeaveTableActionType.STAND_UP_NEXT_HAND : LeaveTableActionType.SIT_OUT_NEXT_HAND);

        GameActionPanelState state;
        if (toAct)
        {
            // Priority of the panel states: a draw question, then preflop or postflop actions
            // while the hero has to act, then auto actions during the hand, and FOLD otherwise.
            state = _logic.QueryCategory == PokerAnswerCategory.DRAW ? GameActionPanelState.DRAW
                : preflop ? GameActionPanelState.PREFLOP : GameActionPanelState.POSTFLOP;
        }
        else if (inHand)
        {
            state = GameActionPanelState.AUTO;
        }
        else
        {
            state = GameActionPanelState.FOLD;
        }

        model.ActionPanelState.Value = state;
    }

    /// <summary>
    /// The action panel finds a button's label only while the button is shown, so a label changes
    /// while its button is shown: before hiding it, or after showing it.
    /// </summary>
    private static void SetLabelledButton(ObservableField<bool> active, bool show, Action setLabel)
    {
        // When hiding, the label is written only if the button was shown, and always before it is
        // hidden.
        if (show)
        {
            active.Value = true;
            setLabel();
        }
        else
        {
            if (active.Value)
            {
                setLabel();
            }

            active.Value = false;
        }
    }

    /// <summary>
    /// The action panel's model again from the table's logic (after the panel was bound to it).
    /// </summary>
    public void RefreshActionPanel()
    {
        UpdateActionPanel();
    }

    /// <summary>
    /// Turning an auto action on turns the others off; the amount to call is kept for auto
    /// check/call.
    /// </summary>
    private void OnAutoActionChanged(ObservableField<bool> field, bool value)
    {
        // Turning an action off does nothing here. This also stops the loop below from calling
        // back into itself when it switches the others off.
        if (!value || _logic == null)
        {
            return;
        }

        // Records the street and the call amount that the chosen action applies to.
        // UpdateActionPanel compares against both of them.
        _autoActionsStreet = _logic.Street;
        _autoCheckCallCost = _actionPanelModel.AutoCallCost.Value;
        foreach (ObservableField<bool> other in AutoActions())
        {
            if (!ReferenceEquals(other, field))
            {
                other.Value = false;
            }
        }
    }

    /// <summary>
    /// A question to the hero is answered at once when an auto action fits it.
    /// </summary>
    private void AnswerWithAutoAction()
    {
        GameActionPanelModel model = _actionPanelModel;
        if (!_logic.HeroToAct.Value)
        {
            return;
        }

        // Checked in this priority order: fold, check/fold, call any, check/call. Each branch
        // clears the auto actions first, so one question is answered only once.
        long callCost = _logic.CallAmount;
        bool canCheck = _logic.CanAnswer(PokerQueryType.CHECK) && callCost <= 0;
        if (model.AutoFoldEnabled.Value)
        {
            ClearAutoActions();
            // The fold click is always passed an amount of at least 1, both here and in the
            // check/fold branch.
            _actionPanelController.OnFoldClick(callCost > 0 ? callCost : 1);
        }
        else if (model.AutoCheckFoldEnabled.Value)
        {
            ClearAutoActions();
            if (canCheck)
            {
                _actionPanelController.OnCheckClick(0);
            }
            else
            {
                _actionPanelController.OnFoldClick(Math.Max(callCost, 1));
            }
        }
        else if (model.AutoCallAnyEnabled.Value)
        {
            ClearAutoActions();
            _actionPanelController.OnCheckClick(callCost);
        }
        else if (model.AutoCheckCallEnabled.Value)
        {
            ClearAutoActions();
            // When the amount to call has grown beyond the kept one, the auto action is cleared
            // without an answer, and the hero decides.
            if (callCost <= _autoCheckCallCost)
            {
                _actionPanelController.OnCheckClick(callCost);
            }
        }
    }

    private void ClearAutoActions()
    {
        foreach (ObservableField<bool> field in AutoActions())
        {
            field.Value = false;
        }

        // Stores the current street, so the next UpdateActionPanel does not count the cleared
        // state as a street change. Without logic it stores -1.
        _autoActionsStreet = _logic != null ? _logic.Street : -1;
    }

    private IEnumerable<ObservableField<bool>> AutoActions()
    {
        yield return _actionPanelModel.AutoCheckCallEnabled;
        yield return _actionPanelModel.AutoFoldEnabled;
        yield return _actionPanelModel.AutoCallAnyEnabled;
        yield return _actionPanelModel.AutoCheckFoldEnabled;
    }

    /// <summary>
    /// What calling the highest bet would cost the hero now (at most the hero's stack).
    /// </summary>
    private long CallCostNow(PlayerSlotLogic hero)
    {
        // Without a hero the cost is 0.
        if (hero == null)
        {
            return 0;
        }

        long highestBet = 0;
        for (int i = 0; i < _logic.SlotCount; i++)
        {
            PlayerSlotLogic slot = _logic.GetPlayerSlotLogic(i);
            if (slot != null && !slot.IsEmpty && slot.BetsHand > highestBet)
            {
                highestBet = slot.BetsHand;
            }
        }

        // Capped at the hero's stack and never negative. Example: a highest bet of 500, a hero bet
        // of 100 and a stack of 300 give min(400, 300) = 300.
        return Math.Max(0, Math.Min(highestBet - hero.BetsHand, hero.Money));
    }

    /// <summary>
    /// At a cash table, while the stack is under the table's maximum buy-in; at a tournament table,
    /// while the table offers a rebuy or an add-on.
    /// </summary>
    private bool CanRebuy(PlayerSlotLogic hero)
    {
        if (_logic.IsTournamentTable)
        {
            BitArray32 buttons = _logic.HeroActionButtons;
            return buttons[(int)TablePlayerActionType.REBUY] || buttons[(int)TablePlayerActionType.REBUY_DOUBLE] ||
                   buttons[(int)TablePlayerActionType.ADDON] || buttons[(int)TablePlayerActionType.REBUY_PLUS_ADDON];
        }

        // A cash-table rebuy counts chips in front of the player as well. A stack of 600 plus a
        // bet of 100 is 700, which is under a max buy-in of 1000. A max buy-in of 0 allows no
        // rebuy.
        return _logic.MaxBuyIn > 0 && hero.Money + hero.BetsHand < _logic.MaxBuyIn;
    }

    #endregion

    #region Helpers

    private bool IsTableFull()
    {
        for (int i = 0; i < _logic.SlotCount; i++)
        {
            PlayerSlotLogic slot = _logic.GetPlayerSlotLogic(i);
            // Any seat the logic does not have, or an empty one, means the table is not full.
            if (slot == null || slot.IsEmpty)
            {
                return false;
            }
        }

        // A table with no seats is never full.
        return _logic.SlotCount > 0;
    }

    private int CountPlayersInGame()
    {
        int count = 0;
        for (int i = 0; i < _logic.SlotCount; i++)
        {
            PlayerSlotLogic slot = _logic.GetPlayerSlotLogic(i);
            if (slot != null && slot.TakesPartInHand)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// The seat's place in the dealing order, which starts left of the dealer.
    /// </summary>
    private int DealOrder(int seat)
    {
        int count = _logic.SlotCount;
        if (count <= 0)
        {
            return 0;
        }

        int order = 0;
        for (int step = 1; step <= count; step++)
        {
            // Walks the seats clockwise from the one after the dealer, counting the players in the
            // hand who come before the given seat. Example: dealer 2 of 6 seats, seats 3 and 4 in
            // the hand, seat 5 gives 2. A dealer of -1 is treated as seat 0.
            int index = ((_logic.DealerPosition < 0 ? 0 : _logic.DealerPosition) + step) % count;
            if (index == seat)
            {
                return order;
            }

            PlayerSlotLogic slot = _logic.GetPlayerSlotLogic(index);
            if (slot != null && slot.TakesPartInHand)
            {
                order++;
            }
        }

        return order;
    }

    private int FindSeat(int playerId)
    {
        // Player ids of zero or less never match a seat.
        if (playerId <= 0)
        {
            return -1;
        }

        for (int i = 0; i < _logic.SlotCount; i++)
        {
            PlayerSlotLogic slot = _logic.GetPlayerSlotLogic(i);
            if (slot != null && slot.PlayerID == playerId)
            {
                return i;
            }
        }

        return -1;
    }

    private static TableSlotCount ToTableSlotCount(int slotCount)
    {
        if (slotCount <= 0)
        {
            return TableSlotCount.NONE;
        }

        if (slotCount <= 2)
        {
            return TableSlotCount.SLOTS2;
        }

        return slotCount <= 6 ? TableSlotCount.SLOTS6 : TableSlotCount.SLOTS10;
    }

    /// <summary>
    /// The seat views have card renderers for Hold'em, Omaha and five card draw; other games show as
    /// Hold'em.
    /// </summary>
    private static GameType ViewGameType(GameType gameType)
    {
        // Omaha hi-lo is shown as plain Omaha. Any game not listed is shown as Hold'em.
        switch (gameType)
        {
            case GameType.POKER_OMAHA:
            case GameType.POKER_OMAHA_HI_LOW:
                return GameType.POKER_OMAHA;
            case GameType.POKER_5CARD_DRAW:
                return GameType.POKER_5CARD_DRAW;
            default:
                return GameType.POKER_TEXAS;
        }
    }

    private static long Clamp(long value, long min, long max)
    {
        // The min is applied after the max, so the min wins when min is greater than max.
        if (value > max)
        {
            value = max;
        }

        return value < min ? min : value;
    }

    private static bool InRange(long value, long min, long max)
    {
        return value >= min && value <= max;
    }

    private static ulong UnixTime()
    {
        // Whole seconds of Unix time, with any fraction of a second cut off.
        return (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    #endregion
}
