using System;
using System.Collections.Generic;

/// <summary>
/// The state of one table as its server's messages give it: the table's config, the seats, the
/// hand (dealer, board, pots, whose turn) and what the hero may do now. The table handlers fill
/// it; views read it and listen to its fields and events.
/// </summary>
public class GameTableLogic
{
    public const int MAX_SLOTS = 10;

    public string TableGID;
    public int TableID;
    public string TableName = string.Empty;
    public GameType GameType = GameType.UNDEFINED;
    public int SlotCount;
    public long SmallBlind;
    public long BigBlind;
    public long MaxBuyIn;

    public bool IsTournamentTable;
    public bool IsJackpotArena;
    public int TournamentID;
    public int TournamentTemplateId;

    /// <summary>
    /// True once the table's config arrived (IGM_TABLE).
    /// </summary>
    public bool Initialized;

    public bool HSMActive;

    public BuyInWindowModel BuyInWindowModel = new BuyInWindowModel();
    public HandStrengthMeterModel HandStrengthMeterModel = new HandStrengthMeterModel();
    public GameInterfaceConfig GameInterfaceConfig = new GameInterfaceConfig();

    /// <summary>
    /// The hand being played (IGM_POKER_HAND_HISTORY), and the text of the last full hand history.
    /// </summary>
    public HandHistory HandHistory;
    public string FullHandHistory = string.Empty;
    public bool HandRunning;

    public int DealerPosition = -1;

    /// <summary>
    /// The betting round: 0 before the flop, 1 flop, 2 turn, 3 river, 4 showdown.
    /// </summary>
    public int Street;

    /// <summary>
    /// The seat whose turn it is (-1 none) and the seconds it has to act.
    /// </summary>
    public ObservableField<int> ActiveSlotID = new ObservableField<int>(-1);
    public int TimeToMove;

    public ObservableField<CardSet> Board = new ObservableField<CardSet>(new CardSet());
    public List<long> Pots = new List<long>();
    public ObservableField<long> TotalPot = new ObservableField<long>();

    /// <summary>
    /// The question to the hero (IGM_GAME_QUERY): its step and category, the answers allowed (bit =
    /// PokerQueryType), the amount to call and the raise limits. HeroToAct is true while it waits.
    /// </summary>
    public ObservableField<bool> HeroToAct = new ObservableField<bool>(false);
    public int QueryStep;
    public PokerAnswerCategory QueryCategory;
    public BitArray32 AllowedQueries;
    public long CallAmount;
    public long RaiseMin;
    public long RaiseMax;

    /// <summary>
    /// Table buttons the server offers the hero (bit = TablePlayerActionType: rebuy, add-on, ...).
    /// </summary>
    public BitArray32 HeroActionButtons;

    /// <summary>
    /// The seat whose cloud chat panel is open (-1 none) and the player it talks to.
    /// </summary>
    public ObservableField<int> CloudChatSlotID = new ObservableField<int>(-1);
    public int CloudChatPlayerID = -1;

    /// <summary>
    /// The table's config or seats changed.
    /// </summary>
    public Action Changed;
    public Action<PlayerSlotLogic> SlotChanged;
    public Action<HandHistory> HandStarted;
    public Action HandEnded;
    public Action GameStatusChanged;
    public Action QueryReceived;
    public Action<MoneyMove> MoneyMoved;
    /// <summary>
    /// Seat, action and the cards (hidden cards have rank and suit X).
    /// </summary>
    public Action<int, CardsActionType, CardSet> CardsMoved;
    /// <summary>
    /// From player, to player, message.
    /// </summary>
    public Action<int, int, string> ChatMessageReceived;

    private readonly List<PlayerSlotLogic> _slots = new List<PlayerSlotLogic>();

    public GameTableLogic()
    {
        for (int i = 0; i < MAX_SLOTS; i++)
        {
            _slots.Add(new PlayerSlotLogic(i));
        }
    }

    public bool IsCashTable
    {
        get { return !IsTournamentTable; }
    }

    /// <summary>
    /// The hero's seat, or -1 when the hero does not sit at this table.
    /// </summary>
    public int HeroSlotIndex
    {
        get
        {
            int heroId = OurPlayerID;
            if (heroId <= 0)
            {
                return -1;
            }

            return _slots.FindIndex(slot => slot.PlayerID == heroId);
        }
    }

    public PlayerSlotLogic GetPlayerSlotLogic(int slotId)
    {
        if (slotId < 0 || slotId >= _slots.Count)
        {
            return null;
        }

        return _slots[slotId];
    }

    public PlayerSlotLogic GetHeroSlotLogic()
    {
        int heroSlot = HeroSlotIndex;
        return heroSlot >= 0 ? _slots[heroSlot] : null;
    }

    public bool IsHeroOnTable()
    {
        return HeroSlotIndex >= 0;
    }

    /// <summary>
    /// Seated players who are not sitting out or away.
    /// </summary>
    public int GetActivePlayersCount()
    {
        int count = 0;
        for (int i = 0; i < SlotCount && i < _slots.Count; i++)
        {
            PlayerSlotLogic slot = _slots[i];
            if (!slot.IsEmpty && slot.SeatStatus != SeatStatusType.PlayerSitOut && slot.SeatStatus != SeatStatusType.PlayerNotPresent)
            {
                count++;
            }
        }

        return count;
    }

    public bool CanAnswer(PokerQueryType queryType)
    {
        return HeroToAct.Value && AllowedQueries[(int)queryType];
    }

    public int ActiveCloudChatSlotID()
    {
        return CloudChatSlotID.Value;
    }

    /// <summary>
    /// Opens the cloud chat panel at a seat, to talk to the player sitting there.
    /// </summary>
    public void UpdateTableCloudChatSlot(int playerId, int slotId)
    {
        CloudChatPlayerID = playerId;
        CloudChatSlotID.Value = slotId;
    }

    /// <summary>
    /// Closes the cloud chat panel.
    /// </summary>
    public void UpdateTableCloudChatSlot()
    {
        UpdateTableCloudChatSlot(-1, -1);
    }

    /// <summary>
    /// The table's config (IGM_TABLE); the buy-in model takes the table's limits.
    /// </summary>
    public void UpdateTableConfig(string tableGid, int tableId, string name, GameType gameType, int slotCount, long smallBlind,
        long bigBlind, long minBuyIn, long maxBuyIn, int tournamentId, int tournamentTemplateId, bool isJackpotArena)
    {
        TableGID = tableGid;
        TableID = tableId;
        TableName = name ?? string.Empty;
        GameType = gameType;
        SlotCount = Math.Max(0, Math.Min(MAX_SLOTS, slotCount));
        SmallBlind = smallBlind;
        BigBlind = bigBlind;
        MaxBuyIn = maxBuyIn;
        TournamentID = tournamentId;
        TournamentTemplateId = tournamentTemplateId;
        IsTournamentTable = tournamentId > 0;
        IsJackpotArena = isJackpotArena;
        Initialized = true;

        BuyInWindowModel.TableGID = tableGid;
        if (!BuyInWindowModel.Initialized)
        {
            BuyInWindowModel.MinValue.Value = minBuyIn;
            BuyInWindowModel.MaxValue.Value = maxBuyIn;
        }

        if (IsTournamentTable)
        {
            Singleton<EFGame>.Instance.SetTournamentID(this, tournamentId);
            Singleton<EFGame>.Instance.SetTournamentTemplateID(this, tournamentTemplateId);
        }

        Raise(Changed);
    }

    /// <summary>
    /// All seats (IGM_TABLE_SERVER): the seats not listed are empty.
    /// </summary>
    public void UpdateSlots(List<PlayerSlotLogic> slots, int dealerPosition, BitArray32 heroActionButtons)
    {
        var listed = new bool[MAX_SLOTS];
        foreach (PlayerSlotLogic slot in slots)
        {
            if (slot.SlotID >= 0 && slot.SlotID < MAX_SLOTS)
            {
                listed[slot.SlotID] = true;
                _slots[slot.SlotID].CopyFrom(slot);
            }
        }

        for (int i = 0; i < MAX_SLOTS; i++)
        {
            if (!listed[i])
            {
                _slots[i].Clear();
            }
        }

        DealerPosition = dealerPosition;
        HeroActionButtons = heroActionButtons;
        UpdateHeroStack();

        foreach (PlayerSlotLogic slot in _slots)
        {
            RaiseSlotChanged(slot);
        }

        Raise(Changed);
    }

    /// <summary>
    /// One seat (IGM_TABLE_SERVER_SHORT).
    /// </summary>
    public void UpdateSlot(PlayerSlotLogic slot)
    {
        if (slot.SlotID < 0 || slot.SlotID >= MAX_SLOTS)
        {
            return;
        }

        PlayerSlotLogic target = _slots[slot.SlotID];
        target.CopyFrom(slot);
        if (target.IsEmpty)
        {
            target.Clear();
        }

        UpdateHeroStack();
        RaiseSlotChanged(target);
        Raise(Changed);
    }

    /// <summary>
    /// A hand starts (IGM_GAME): its game, dealer and the seats that take part. Cards, board, pots
    /// and the last actions of the previous hand are cleared.
    /// </summary>
    public void StartGame(GameType gameType, int dealerPosition, BitArray32 playersInGame, long smallBlind, long bigBlind)
    {
        GameType = gameType;
        DealerPosition = dealerPosition;
        SmallBlind = smallBlind;
        BigBlind = bigBlind;
        Street = 0;
        HandRunning = true;

        GameInterfaceConfig.GameType = (int)gameType;
        for (int i = 0; i < MAX_SLOTS; i++)
        {
            bool inGame = playersInGame[i];
            GameInterfaceConfig.PlayersTakePartInGame[i] = inGame;
            PlayerSlotLogic slot = _slots[i];
            slot.TakesPartInHand = inGame && !slot.IsEmpty;
            slot.LastAction = GameActionType.NONE;
            slot.BetsHand = 0;
            slot.Cards = new CardSet();
        }

        Pots.Clear();
        TotalPot.Value = 0;
        Board.Value = new CardSet();
        ClearQuery();

        Singleton<EFGame>.Instance.UpdateGameConfig(this, GameInterfaceConfig, HeroSlotIndex);
        Raise(Changed);
    }

    /// <summary>
    /// The hand's id and blinds (IGM_POKER_HAND_HISTORY).
    /// </summary>
    public void StartHand(HandHistory handHistory)
    {
        HandHistory = handHistory;
        HandRunning = true;
        Singleton<EFGame>.Instance.StartNewHand(this, handHistory);
        SendHandStartedAnalytics();

        if (HandStarted != null)
        {
            HandStarted(handHistory);
        }
    }

    /// <summary>
    /// The hand is over (IGM_POKER_FULL_HAND_HISTORY): its full history text.
    /// </summary>
    public void EndHand(string fullHandHistory)
    {
        FullHandHistory = fullHandHistory ?? string.Empty;
        HandRunning = false;
        ActiveSlotID.Value = -1;
        ClearQuery();
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGame>.Instance.CreateHandEndedEvent(this));
        Raise(HandEnded);
    }

    /// <summary>
    /// The state of the running hand (IGM_GAME_STATUS): whose turn, the street, the pots and each
    /// seat's stack, bet and last action.
    /// </summary>
    public void UpdateGameStatus(int activeSlot, int timeToMove, int street, List<long> pots, List<PlayerSlotLogic> seats)
    {
        TimeToMove = timeToMove;
        Street = street;
        Pots.Clear();
        Pots.AddRange(pots);

        long total = 0;
        foreach (long pot in pots)
        {
            total += pot;
        }

        foreach (PlayerSlotLogic seat in seats)
        {
            PlayerSlotLogic slot = GetPlayerSlotLogic(seat.SlotID);
            if (slot == null)
            {
                continue;
            }

            slot.Money = seat.Money;
            slot.BetsHand = seat.BetsHand;
            slot.LastAction = seat.LastAction;
            total += seat.BetsHand;
        }

        TotalPot.Value = total;
        ActiveSlotID.Value = activeSlot;
        if (activeSlot != HeroSlotIndex)
        {
            ClearQuery();
        }

        UpdateHeroStack();
        Singleton<EFGame>.Instance.UpdateGameStatus(this);
        SendHandStartedAnalytics();

        foreach (PlayerSlotLogic seat in seats)
        {
            RaiseSlotChanged(GetPlayerSlotLogic(seat.SlotID));
        }

        Raise(GameStatusChanged);
    }

    /// <summary>
    /// A question to the hero (IGM_GAME_QUERY). The table gets an event, so that auto-switch can
    /// bring it forward.
    /// </summary>
    public void SetQuery(int step, PokerAnswerCategory category, BitArray32 allowedQueries, long callAmount, long raiseMin,
        long raiseMax, int time)
    {
        QueryStep = step;
        QueryCategory = category;
        AllowedQueries = allowedQueries;
        CallAmount = callAmount;
        RaiseMin = raiseMin;
        RaiseMax = raiseMax;
        HeroToAct.Value = true;

        TriggerTableEvent(true);
        Raise(QueryReceived);
    }

    /// <summary>
    /// The question is over (answered, or the turn moved on); its table event is cleared too.
    /// </summary>
    public void ClearQuery()
    {
        AllowedQueries = new BitArray32(0);
        if (HeroToAct.Value)
        {
            HeroToAct.Value = false;
            TriggerTableEvent(false);
        }
    }

    /// <summary>
    /// The hero's answer to the current question: sent to the table as a PokerQuery, and the
    /// table's event is cleared. False when the question does not allow that answer.
    /// </summary>
    public bool Answer(PokerQueryType queryType, long moneyCount)
    {
        if (!CanAnswer(queryType))
        {
            return false;
        }

        TableConnection connection = Singleton<ConnectionManager>.Instance.GetTableConnection(TableGID);
        if (connection == null)
        {
            return false;
        }

        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGame>.Instance.CreateHandActionEvent(this, queryType, moneyCount, false));
        connection.SendPokerQueryMessage(new PokerQuery()
        {
            QueryType = queryType,
            Step = QueryStep,
            AnswerCategory = QueryCategory,
            MoneyCount = moneyCount
        });

        ClearQuery();
        return true;
    }

    /// <summary>
    /// The window that asks "check instead of fold?" for the current question; it closes when
    /// foldButtonState changes.
    /// </summary>
    public CheckFoldWindowView ShowCheckFoldWindow(ObservableField<bool> foldButtonState)
    {
        CheckFoldWindowView window = Singleton<WindowViewFactory>.Instance.CreateCheckFoldWindowView(QueryStep, QueryCategory, TableGID,
            foldButtonState ?? new ObservableField<bool>());
        if (window != null)
        {
            Singleton<WindowsManager>.Instance.ShowWindow(window, TableGID);
        }

        return window;
    }

    public void UpdateFromPokerBoardData(PokerBoardData boardData)
    {
        var board = new CardSet();
        foreach (byte card in boardData.Cards)
        {
            board.Add(new Card(card));
        }

        Board.Value = board;
    }

    /// <summary>
    /// Cards dealt, shown or mucked at a seat (IGM_POKER_CARDS_MOVE).
    /// </summary>
    public void MoveCards(int slotId, CardsActionType action, CardSet cards)
    {
        PlayerSlotLogic slot = GetPlayerSlotLogic(slotId);
        if (slot == null)
        {
            return;
        }

        switch (action)
        {
            case CardsActionType.DEAL:
            case CardsActionType.SHOW:
                slot.Cards = cards;
                break;
            case CardsActionType.MUCK:
                slot.Cards = new CardSet();
                break;
        }

        if (CardsMoved != null)
        {
            CardsMoved(slotId, action, cards);
        }

        RaiseSlotChanged(slot);
    }

    /// <summary>
    /// Chips moved between the bets and a pot (IGM_POKER_MONEY_MOVE). A move from a pot pays the
    /// winners; the hero's share counts as winnings.
    /// </summary>
    public void MoveMoney(MoneyMove moneyMove)
    {
        if (moneyMove.Animation == MoneyMoveAnimationType.ANIMATION_INTO_POT)
        {
            Singleton<EFGame>.Instance.AddPot(this, moneyMove.MoneyInPot);
        }
        else if (moneyMove.Animation == MoneyMoveAnimationType.ANIMATION_FROM_POT)
        {
            int heroSlot = HeroSlotIndex;
            if (heroSlot >= 0 && heroSlot < moneyMove.PlayersMoney.Count && moneyMove.PlayersMoney[heroSlot] > 0)
            {
                Singleton<EFGame>.Instance.AddWinnings(this, moneyMove.PlayersMoney[heroSlot]);
            }
        }

        if (MoneyMoved != null)
        {
            MoneyMoved(moneyMove);
        }
    }

    public void ReceiveChatMessage(int playerIdFrom, int playerIdTo, string message)
    {
        if (ChatMessageReceived != null)
        {
            ChatMessageReceived(playerIdFrom, playerIdTo, message);
        }
    }

    /// <summary>
    /// The hand strength meter switched on or off at this table (IGM_HAND_STRENGTH_METER_STATUS).
    /// </summary>
    public void UpdateHandStrengthMeterStatus(HandStrengthMeterStateType state)
    {
        HSMActive = state == HandStrengthMeterStateType.ACTIVE;
        HandStrengthMeterModel.State.Value = state;
    }

    public void UpdateHandStrengthMeter(int percentage, string bestRank)
    {
        HandStrengthMeterModel.Percentage.Value = percentage;
        HandStrengthMeterModel.BestRank.Value = bestRank ?? string.Empty;
    }

    private static int OurPlayerID
    {
        get
        {
            PlayerManager playerManager = Singleton<PlayerManager>.Instance;
            return playerManager != null ? playerManager.OurPlayerID.Value : 0;
        }
    }

    private void UpdateHeroStack()
    {
        PlayerSlotLogic hero = GetHeroSlotLogic();
        if (hero != null)
        {
            BuyInWindowModel.MoneyOnTable.Value = hero.Money;
            Singleton<EFGame>.Instance.UpdateStack(this, hero.Money, Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value);
        }
    }

    private void TriggerTableEvent(bool active)
    {
        TableManager tableManager = Singleton<TableManager>.Instance;
        if (tableManager != null)
        {
            tableManager.TriggerTableEvent(TableGID, active);
        }
    }

    private void SendHandStartedAnalytics()
    {
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGame>.Instance.CreateHandStartedEvent(this));
    }

    private void RaiseSlotChanged(PlayerSlotLogic slot)
    {
        if (slot != null && SlotChanged != null)
        {
            SlotChanged(slot);
        }
    }

    private static void Raise(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
