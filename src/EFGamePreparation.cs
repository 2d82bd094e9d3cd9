/*
 * Each Create method builds one analytics event under the game_preparation category from its
 * arguments and from the current client settings, player balances and VIP or tournament state, and
 * returns it for the caller to send. The bankroll event is the exception: only the nested
 * BankrollEventState builds it, and it sends it through the AnalyticsManager once all its
 * readiness flags are set.
 */
using System;

/// <summary>
/// Builds game-preparation events for lobby screens, stake and table choice, arenas, tournaments
/// and the bankroll snapshot.
/// </summary>
public class EFGamePreparation : EventFactoryBase<EFGamePreparation>
{
    /// <summary>
    /// Its flags are set by other code, and the bankroll event reads FreeTicket from the singleton
    /// factory's copy of this state.
    /// </summary>
    public BankrollEventState BankrollEventData = new BankrollEventState();

    public AnalyticsEvent CreateChooseArenaEvent(string source)
    {
        var analyticsEvent = CreateEvent("game_preparation", "jackpot_arena_lobby");
        analyticsEvent.AddParam("Source", source);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateMainLobbyScreenEvent()
    {
        var analyticsEvent = CreateEvent("game_preparation", "main_lobby_screen");
        // The VIP level is sent one-based, and 0 is sent when no VIP manager or status exists yet.
        var vipLevel = Singleton<VIPManager>.Instance != null && Singleton<VIPManager>.Instance.VipStatus != null ? Singleton<VIPManager>.Instance.VipStatus.CurrentLevel + 1 : 0;
        analyticsEvent.AddParam("Vip_level", vipLevel);
        
        return analyticsEvent;
    }

    public AnalyticsEvent CreatePlayCashEvent(GameType gameType, string source)
    {
        var analyticsEvent = CreateEvent("game_preparation", "play_cash");
        analyticsEvent.AddParam("Game_type", AnalyticParamHelper.FormatGameTypeToString(gameType));
        // Auto stakes are read from the client settings when the event is created, not passed in
        // as in CreateStakesChosenEvent.
        analyticsEvent.AddParam("Auto_stakes", Singleton<ClientSettingsService>.Instance.AutoStakes.Value);
        analyticsEvent.AddParam("Source", source);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateStakesChosenEvent(bool autoStakes, int tablesCount, GameType gameType, long stakes)
    {
        var analyticsEvent = CreateEvent("game_preparation", "stakes_chosen");
        // Here the caller supplies auto stakes, so the event carries the passed value even if the
        // client setting differs.
        analyticsEvent.AddParam("Auto_stakes", autoStakes);
        analyticsEvent.AddParam("Tables", tablesCount);
        analyticsEvent.AddParam("Game_type", AnalyticParamHelper.FormatGameTypeToString(gameType));
        analyticsEvent.AddParam("Stakes", stakes);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateEnterTableEvent()
    {
        var analyticsEvent = CreateEvent("game_preparation", "enter_table");
        // Sound and Music are sent as the inverse of the mute settings: MuteSound true gives Sound
        // false.
        analyticsEvent.AddParam("Sound", !Singleton<ClientSettingsService>.Instance.MuteSound.Value);
        analyticsEvent.AddParam("Music", !Singleton<ClientSettingsService>.Instance.MuteMusic.Value);
        analyticsEvent.AddParam("Four_color_deck", Singleton<ClientSettingsService>.Instance.Deck4Color.Value);
        analyticsEvent.AddParam("Auto_rebuy", Singleton<ClientSettingsService>.Instance.AutoRebuy.Value);
        analyticsEvent.AddParam("Auto_top_up", Singleton<ClientSettingsService>.Instance.AutoTopUp.Value);
        analyticsEvent.AddParam("Auto_switch", Singleton<ClientSettingsService>.Instance.AutoSwitch.Value);
        analyticsEvent.AddParam("Vibrations", Singleton<ClientSettingsService>.Instance.Vibration.Value);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateSitDownEvent(int tableID)
    {
        var analyticsEvent = CreateEvent("game_preparation", "sit_down");
        analyticsEvent.AddParam("Table_ID", tableID);

        return analyticsEvent;
    }

    public AnalyticsEvent CreateAddTableEvent(GameType gameType, string gameMode, long cashStakeSB, int tournamentBuyIn = 0)
    {
        var analyticsEvent = CreateEvent("game_preparation", "add_table");
        analyticsEvent.AddParam("Mode", gameMode);
        analyticsEvent.AddParam("Game_type", AnalyticParamHelper.FormatGameTypeToString(gameType));
        // A positive buy-in marks a tournament table, which reports Buy_in instead of Stakes.
        if (tournamentBuyIn > 0)
        {
            analyticsEvent.AddParam("Buy_in", tournamentBuyIn);
        }
        else
        {
            // Example: with the default buy-in of 0, the table reports cashStakeSB as Stakes.
            analyticsEvent.AddParam("Stakes", cashStakeSB);
        }


        return analyticsEvent;
    }

    public AnalyticsEvent CreateJackpotArenaEvent(JackpotArenaConfig jackpotArenaConfig, bool isFreeTicketGame, bool hasFreeTicket, bool isTicketGame, string source)
    {
        var analyticsEvent = CreateEvent("game_preparation", "jackpot_arena");
        // The round is sent one-based: a config round of 0 is sent as 1.
        analyticsEvent.AddParam("Round", jackpotArenaConfig.Round + 1);
        analyticsEvent.AddParam("Arena", jackpotArenaConfig.ArenaType);
        // Free-ticket and ticket games report a buy-in value of 1, not the configured amount.
        analyticsEvent.AddParam("Buy_in_value", isFreeTicketGame || isTicketGame ? 1 : jackpotArenaConfig.BuyinValue);
        var buyInType = jackpotArenaConfig.BuyinType;
        if (isFreeTicketGame)
        {
            buyInType = "free_ticket";
        }
        // When both ticket flags are set, "ticket" wins because it is assigned last.
        if (isTicketGame)
        {
            buyInType = "ticket";
        }
        analyticsEvent.AddParam("Buy_in_type", buyInType);
        analyticsEvent.AddParam("Free_ticket", hasFreeTicket);
        analyticsEvent.AddParam("Source", source);

        return analyticsEvent;
    }

    /// <summary>
    /// The game type comes from the TournamentsManager's data for details.TournamentID, so that
    /// data must exist when the event is created.
    /// </summary>
    public AnalyticsEvent CreateTournamentEvent(string action, TournamentsViewListItemModel details, string source)
    {
        var analyticsEvent = CreateEvent("game_preparation", "tournament_action");
        analyticsEvent.AddParam("Action", action);
        // The buy-in is converted to float before it is added.
        analyticsEvent.AddParam("Buy_in", (float)details.BuyIn);
        analyticsEvent.AddParam("Players", details.PlayersSigned);
        analyticsEvent.AddParam("Max_players", details.PlayersMax);
        analyticsEvent.AddParam("Tournament_ID", details.TournamentID);
        analyticsEvent.AddParam("Template_ID", details.TemplateID);
        // Any game type other than Omaha is reported as NLH.
        analyticsEvent.AddParam("Game_type", Singleton<TournamentsManager>.Instance.GetTournamentData(details.TournamentID).GameType == GameType.POKER_OMAHA ? "NLO" : "NLH");
        analyticsEvent.AddParam("Source", source);
        
        return analyticsEvent;
    }
    
    /// <summary>
    /// Private, yet reachable from BankrollEventState, because a nested class may call its
    /// enclosing class's private members. The balances are read when the event is built, so they
    /// are the values at the moment the last flag completes the set.
    /// </summary>
    private AnalyticsEvent CreateBankrollEventEvent()
    {
        var analyticsEvent = CreateEvent("game_preparation", "bankroll");
        analyticsEvent.AddParam("Gc", Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value);
        analyticsEvent.AddParam("Gold", Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.Value);
        // FreeTicket is read from the singleton's BankrollEventData at send time, so it must be
        // set before the flag that completes the set for the event to carry it.
        analyticsEvent.AddParam("Free_ticket", BankrollEventData.FreeTicket);
        analyticsEvent.AddParam("Bronze_tickets", Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.BronzeArenaTickets.Value);
        analyticsEvent.AddParam("Silver_tickets", Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.SilverArenaTickets.Value);
        analyticsEvent.AddParam("Golden_tickets", Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.GoldenArenaTickets.Value);

        return analyticsEvent;
    }

    /// <summary>
    /// Collects five readiness flags and sends the bankroll event whenever all of them are true.
    /// </summary>
    public class BankrollEventState
    {
        /// <summary>
        /// A plain field with no send attached; changing it alone never sends the event.
        /// </summary>
        public bool FreeTicket;

        private bool _gamechipsReady;

        /// <summary>
        /// The readiness properties have setters only; IsReady is the one way to read their
        /// combined state.
        /// </summary>
        public bool GamechipsReady
        {
            // Each setter tries to send. Once all five flags are true, every later set sends the
            // event again unless a flag is set false first.
            set
            {
                // Flags may arrive in any order. Example: with chips, gold, free ticket and
                // tickets already true, setting VipReady true is what sends the event.
                _gamechipsReady = value;
                SendEvent();
            }
        }

        private bool _goldReady;

        public bool GoldReady
        {
            set
            {
                _goldReady = value;
                SendEvent();
            }
        }

        private bool _freeTicketReady;

        public bool FreeTicketReady
        {
            set
            {
                _freeTicketReady = value;
                SendEvent();
            }
        }

        private bool _ticketsReady;

        public bool TicketsReady
        {
            set
            {
                _ticketsReady = value;
                SendEvent();
            }
        }

        private bool _vipReady;

        public bool VipReady
        {
            set
            {
                _vipReady = value;
                SendEvent();
            }
        }

        public bool IsReady()
        {
            // All five must be true; each flag starts false, so a new state is not ready.
            return _gamechipsReady && _goldReady && _freeTicketReady && _ticketsReady && _vipReady;
        }

        private void SendEvent()
        {
            if (IsReady())
            {
                // The event is built through the singleton factory, not through the factory that
                // owns this state, and is sent at once through the AnalyticsManager.
                Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreateBankrollEventEvent());
            }
        }
    }
}
