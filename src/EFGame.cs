/*
 * Builds "game" category analytics events and keeps state for each table so that hand_started and
 * hand_ended are each built once per hand, and only after the data they need has arrived. Game
 * code feeds each table's EFGameTableInfo through StartNewHand, UpdateGameConfig,
 * UpdateGameStatus, UpdateStack and the rake, winnings and pot setters; these create the table's
 * entry on first use. CreateHandStartedEvent checks readiness and records the hand ID as sent.
 * CreateHandEndedEvent needs that same hand ID to have been sent and both rake values to be set,
 * then calls Reset to prepare for the next hand. CloseTable drops a table's state, while rebuy,
 * change-table and add-on events are built from their arguments alone.
 */
using System;
using System.Collections.Generic;

public class EFGame : EventFactoryBase<EFGame>
{
    /// <summary>
    /// State for each table, keyed by the table logic object; entries are added by CheckTable and
    /// removed only by CloseTable.
    /// </summary>
    private Dictionary<GameTableLogic, EFGameTableInfo> _tables = new Dictionary<GameTableLogic, EFGameTableInfo>();

    private long _freeBankroll
    {
        // The free bankroll is the player's game chips, read live from the player manager.
        get { return Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value; }
    }

    private long _totalBankroll
    {
        get
        {
            var bankroll = _freeBankroll;
            // Adds each tracked table's Stack to the free chips; for example 1,000 free chips with
            // stacks of 200 and 300 gives 1,500. Tables not yet present in _tables are not
            // counted.
            foreach (var t in _tables)
            {
                bankroll += t.Value.Stack;
            }

            return bankroll;
        }
    }

    public AnalyticsEvent CreateHandStartedEvent(GameTableLogic gameTableLogic)
    {
        EFGameTableInfo tableInfo;
        // A null return tells the caller there is nothing to send, either because this table was
        // never reported or because the hand is not ready.
        if (!_tables.TryGetValue(gameTableLogic, out tableInfo))
        {
            return null;
        }

        // Stays blocked until StartNewHand, UpdateGameConfig and UpdateGameStatus have all run for
        // this hand, and also once this hand ID has already been sent.
        if (tableInfo.HandStartedReady() == false)
        {
            return null;
        }

        var analyticsEvent = CreateEvent("game", "hand_started");
        analyticsEvent.AddParam("Game_type", AnalyticParamHelper.FormatGameTypeToString(tableInfo.GameType));
        analyticsEvent.AddParam("Mode", AnalyticParamHelper.FormatGameModeToString(tableInfo.GameMode));
        analyticsEvent.AddParam("Hand_ID", tableInfo.handID);
        analyticsEvent.AddParam("Table_ID", gameTableLogic.TableID);
        // Stakes is reported as the small blind.
        analyticsEvent.AddParam("Stakes", tableInfo.SmallBlind);
        analyticsEvent.AddParam("Open_tables", Singleton<TableManager>.Instance.GameTablesModel.Tables.Count);
        analyticsEvent.AddParam("Opponents", tableInfo.OpponentsCount);
        analyticsEvent.AddParam("Is_active", tableInfo.TakePartInGame);
        analyticsEvent.AddParam("Total_bankroll", _totalBankroll);
        analyticsEvent.AddParam("Free_bankroll", _freeBankroll);
        // hand_started reports PlayerMoney from UpdateStack here, whereas hand_ended and
        // hand_action report Stack.
        analyticsEvent.AddParam("Stack", tableInfo.PlayerMoney);
        
        if (tableInfo.Tournament)
        {
            analyticsEvent.AddParam("Tournament_ID", tableInfo.TournamentID);
        }

        analyticsEvent.AddParam("Hsm_free", HandStrengthMeterModel.HandStrengthMeterBonusStatusType == HandStrengthMeterBonusStatusType.AWARDED_FIRST_TIME ||
                                             HandStrengthMeterModel.HandStrengthMeterBonusStatusType == HandStrengthMeterBonusStatusType.AWARDED);
        analyticsEvent.AddParam("Hsm_active", gameTableLogic.HSMActive);
        // Records this hand ID as sent. This stops a second hand_started for the same hand, and
        // HandEndedReady requires it before hand_ended can be built.
        tableInfo.StartSend();

        // High-stakes hands, judged by big blind and game type, are also tracked through
        // AppsFlyer. This happens while the event is being built, before the caller sends it.
        if (Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel.IsStakeGroup(tableInfo.BigBlind, StakeGroup.HIGH, tableInfo.GameType))
        {
            Singleton<AppsFlyerManager>.Instance.TrackStartHandEvent(tableInfo.BigBlind);
        }

        return analyticsEvent;
    }

    public AnalyticsEvent CreateHandEndedEvent(GameTableLogic gameTableLogic)
    {
        EFGameTableInfo tableInfo;
        if (!_tables.TryGetValue(gameTableLogic, out tableInfo))
        {
            return null;
        }

        // Requires that hand_started was built for the same hand and that both TotalRake and
        // HSMRake are non-negative.
        if (tableInfo.HandEndedReady() == false)
        {
            return null;
        }

        var analyticsEvent = CreateEvent("game", "hand_ended");
        analyticsEvent.AddParam("Game_type", AnalyticParamHelper.FormatGameTypeToString(tableInfo.GameType));
        analyticsEvent.AddParam("Mode", AnalyticParamHelper.FormatGameModeToString(tableInfo.GameMode));
        analyticsEvent.AddParam("Hand_ID", tableInfo.handID);
        analyticsEvent.AddParam("Table_ID", gameTableLogic.TableID);
        analyticsEvent.AddParam("Stakes", tableInfo.SmallBlind);
        analyticsEvent.AddParam("Open_tables", Singleton<TableManager>.Instance.GameTablesModel.Tables.Count);
        analyticsEvent.AddParam("Opponents", tableInfo.OpponentsCount);
        analyticsEvent.AddParam("Is_active", tableInfo.TakePartInGame);
        analyticsEvent.AddParam("Total_bankroll", _totalBankroll);
        analyticsEvent.AddParam("Free_bankroll", _freeBankroll);
        // The stack at hand end is the stack from UpdateStack plus the winnings added during the
        // hand; for example 500 plus 120 is reported as 620.
        analyticsEvent.AddParam("Stack", tableInfo.Stack + tableInfo.Winnings);
        analyticsEvent.AddParam("Winnings", tableInfo.Winnings);
        analyticsEvent.AddParam("Pot", tableInfo.Pot);
        analyticsEvent.AddParam("Total_rake", tableInfo.TotalRake);
        
        if (tableInfo.Tournament)
        {
            analyticsEvent.AddParam("Tournament_ID", tableInfo.TournamentID);
        }

        analyticsEvent.AddParam("Hsm_free", HandStrengthMeterModel.HandStrengthMeterBonusStatusType == HandStrengthMeterBonusStatusType.AWARDED_FIRST_TIME ||
                                             HandStrengthMeterModel.HandStrengthMeterBonusStatusType == HandStrengthMeterBonusStatusType.AWARDED);
        analyticsEvent.AddParam("Hsm_active", gameTableLogic.HSMActive);
        analyticsEvent.AddParam("Hsm_rake", tableInfo.HSMRake);
        // Clears the ready flags, winnings, pot and rake so this hand cannot be reported again.
        // handIDSent is kept, so the next hand needs a new ID from StartNewHand.
        tableInfo.Reset();

        return analyticsEvent;
    }

    public AnalyticsEvent CreateRebuyEvent(string source, int tableID, long value, long smallBlind, int tournamentID, long priceGC)
    {
        var analyticsEvent = CreateEvent("game", "rebuy");
        analyticsEvent.AddParam("Source", source);
        analyticsEvent.AddParam("Value", value);
        analyticsEvent.AddParam("Table_ID", tableID);
        analyticsEvent.AddParam("Stake", smallBlind);
        analyticsEvent.AddParam("Tournament_ID", tournamentID);
        analyticsEvent.AddParam("Price_gc", priceGC);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateChangeTableEvent(string source, string state, int tableID)
    {
        var analyticsEvent = CreateEvent("game", "change_table");
        analyticsEvent.AddParam("Source", source);
        analyticsEvent.AddParam("State", state);
        analyticsEvent.AddParam("Table_ID", tableID);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateHandActionEvent(GameTableLogic gameTableLogic, PokerQueryType type, long value, bool autoAction)
    {
        EFGameTableInfo tableInfo;
        if (!_tables.TryGetValue(gameTableLogic, out tableInfo))
        {
            return null;
        }

        string typeString = AnalyticParamHelper.FormatPokerQueryTypeToString(type);
        // Query types that the helper maps to an empty string are not reported.
        if (typeString == String.Empty)
        {
            return null;
        }

        var analyticsEvent = CreateEvent("game", "hand_action");
        analyticsEvent.AddParam("Action", typeString);
        analyticsEvent.AddParam("Hand_ID", tableInfo.handID);
        analyticsEvent.AddParam("Value", value);
        analyticsEvent.AddParam("Stack", tableInfo.Stack);
        analyticsEvent.AddParam("Auto_action", autoAction);

        // Clears the stored raise input method after each reported action.
        SetLastRaiseInputMethod(gameTableLogic, String.Empty);

        return analyticsEvent;
    }
    
    /// <summary>
    /// Uses the same "rebuy" event name as CreateRebuyEvent but sends Type, and no table or stake
    /// parameters.
    /// </summary>
    public AnalyticsEvent CreateRebuyAddonEvent(int tournamentID, string type, long rebuyPrice, int value, string source)
    {
        var analyticsEvent = CreateEvent("game", "rebuy");
        analyticsEvent.AddParam("Type", type);
        analyticsEvent.AddParam("Price_gc", rebuyPrice);
        analyticsEvent.AddParam("Source", source);
        analyticsEvent.AddParam("Value", value);
        analyticsEvent.AddParam("Tournament_ID", tournamentID);
        
        return analyticsEvent;
    }

    public void CloseTable(GameTableLogic gameTableLogic)
    {
        if (_tables.ContainsKey(gameTableLogic))
        {
            _tables.Remove(gameTableLogic);
        }
    }

    public void StartNewHand(GameTableLogic gameTableLogic, HandHistory handHistory)
    {
        // CheckTable guarantees that the indexer on the next line finds an entry.
        CheckTable(gameTableLogic);
        var tableInfo = _tables[gameTableLogic];
        tableInfo.handID = handHistory.ID;
        tableInfo.Tournament = handHistory.Tournament;
        tableInfo.SmallBlind = handHistory.SmallBlind;
        tableInfo.BigBlind = handHistory.BigBlind;
        // This is one of the three readiness flags for hand_started; Reset clears it after
        // hand_ended.
        tableInfo.NewHandReady = true;
    }

    public void UpdateGameConfig(GameTableLogic gameTableLogic, GameInterfaceConfig config, int heroSlotIndex)
    {
        CheckTable(gameTableLogic);
        var tableInfo = _tables[gameTableLogic];

        // TakePartInGame is recomputed on every call, even after the config is latched; a negative
        // heroSlotIndex means the player takes no part in the hand.
        tableInfo.TakePartInGame = heroSlotIndex >= 0 && config.PlayersTakePartInGame[heroSlotIndex];

        // Game type and opponent count are captured once per hand, and later calls skip them until
        // Reset clears GameConfigReady.
        if (tableInfo.GameConfigReady)
        {
            return;
        }

        tableInfo.GameType = (GameType)config.GameType;
        // Counting starts at -1 when the player takes part, so their own slot is not counted. For
        // example, if 4 slots take part and the player is one of them, Opponents is 3.
        tableInfo.OpponentsCount = tableInfo.TakePartInGame ? -1 : 0;
        for (int i = 0; i < GameInterfaceConfig.MAX_SLOTS; i++)
        {
            if (config.PlayersTakePartInGame[i])
            {
                tableInfo.OpponentsCount++;
            }
        }

        tableInfo.GameConfigReady = true;
    }

    public void UpdateGameStatus(GameTableLogic gameTableLogic)
    {
        CheckTable(gameTableLogic);
        _tables[gameTableLogic].GameStatusReady = true;
    }

    public void UpdateStack(GameTableLogic gameTableLogic, long stack, long money)
    {
        CheckTable(gameTableLogic);
        // Stack and PlayerMoney are stored separately; hand_started reports PlayerMoney and the
        // other events report Stack.
        _tables[gameTableLogic].Stack = stack;
        _tables[gameTableLogic].PlayerMoney = money;
    }

    public void SetTournamentID(GameTableLogic gameTableLogic, int value)
    {
        CheckTable(gameTableLogic);
        _tables[gameTableLogic].TournamentID = value;
    }
    
    public void SetTournamentTemplateID(GameTableLogic gameTableLogic, int value)
    {
        CheckTable(gameTableLogic);
        _tables[gameTableLogic].TournamentTemplateID = value;
    }

    public void SetTotalRake(GameTableLogic gameTableLogic, long value)
    {
        CheckTable(gameTableLogic);
        // A negative rake keeps hand_ended blocked, and Reset sets -1 after each hand, so both
        // rakes must be set again for every hand.
        _tables[gameTableLogic].TotalRake = value;
    }

    public void SetHSMRake(GameTableLogic gameTableLogic, long value)
    {
        CheckTable(gameTableLogic);
        _tables[gameTableLogic].HSMRake = value;
    }

    public void SetLastRaiseInputMethod(GameTableLogic gameTableLogic, string value)
    {
        CheckTable(gameTableLogic);
        _tables[gameTableLogic].LastRaiseInputMethod = value;
    }

    public void AddWinnings(GameTableLogic gameTableLogic, long value)
    {
        CheckTable(gameTableLogic);
        // Winnings and Pot accumulate over the course of a hand and are zeroed by Reset.
        _tables[gameTableLogic].Winnings += value;
    }

    public void AddPot(GameTableLogic gameTableLogic, long value)
    {
        CheckTable(gameTableLogic);
        _tables[gameTableLogic].Pot += value;
    }

    /// <summary>
    /// Creates a default entry on demand, so the setters can be called in any order and before the
    /// first hand.
    /// </summary>
    private void CheckTable(GameTableLogic gameTableLogic)
    {
        if (_tables.ContainsKey(gameTableLogic) == false)
        {
            _tables.Add(gameTableLogic, new EFGameTableInfo());
        }
    }
}

/// <summary>
/// Mutable record for one table, read and written by EFGame; its two readiness checks decide when
/// each hand event may be built.
/// </summary>
public class EFGameTableInfo
{
    public string handID;
    /// <summary>
    /// Holds the ID of the last hand whose hand_started was built; comparing it with handID tells
    /// which of the two hand events is due.
    /// </summary>
    public string handIDSent;
    public GameType GameType;
    public long PlayerMoney;
    public long Stack;
    public bool Tournament;
    public int TournamentID;
    public int TournamentTemplateID;
    public long SmallBlind;
    public long BigBlind;
    public bool TakePartInGame;
    public int OpponentsCount;
    public bool NewHandReady;
    public bool GameConfigReady;
    public bool GameStatusReady;
    public long Winnings;
    public long Pot;
    public long TotalRake;
    public long HSMRake;
    public string LastRaiseInputMethod;

    /// <summary>
    /// Jackpot arena takes priority over the tournament flag, and anything that is neither counts
    /// as cash.
    /// </summary>
    public GameMode GameMode
    {
        get
        {
            if (IsJackpotArena)
            {
                return GameMode.JACKPOT_ARENA;
            }

            if (Tournament)
            {
                return GameMode.TOURNAMENT;
            }

            return GameMode.CASH;
        }
    }

    public bool IsJackpotArena
    {
        // Looks up the dashboard's jackpot arena config by TournamentTemplateID, so the result
        // depends on SetTournamentTemplateID having been called.
        get { return Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(TournamentTemplateID) != null; }
    }

    public void StartSend()
    {
        handIDSent = handID;
    }

    /// <summary>
    /// Setting TotalRake and HSMRake to -1 keeps hand-ended blocked until new rake values are set.
    /// </summary>
    public void Reset()
    {
        NewHandReady = false;
        GameConfigReady = false;
        GameStatusReady = false;
        TotalRake = -1;
        HSMRake = -1;
        Winnings = 0;
        Pot = 0;
        LastRaiseInputMethod = String.Empty;
    }

    public bool HandStartedReady()
    {
        if (NewHandReady == false)
        {
            return false;
        }

        if (GameConfigReady == false)
        {
            return false;
        }

        if (GameStatusReady == false)
        {
            return false;
        }

        // Fails once this hand's start has been sent, so hand_started is built at most once per
        // hand ID.
        if (handIDSent == handID)
        {
            return false;
        }

        return true;
    }

    public bool HandEndedReady()
    {
        if (NewHandReady == false)
        {
            return false;
        }

        if (GameConfigReady == false)
        {
            return false;
        }

        if (GameStatusReady == false)
        {
            return false;
        }

        // This is the reverse of the last hand_started check: hand_ended is allowed only after
        // hand_started for the same hand ID.
        if (handIDSent != handID)
        {
            return false;
        }

        // Fresh fields start at 0, so a rake of 0 passes before the first Reset; after any Reset,
        // both rakes must be set again.
        if (TotalRake < 0)
        {
            return false;
        }

        if (HSMRake < 0)
        {
            return false;
        }

        return true;
    }
}
