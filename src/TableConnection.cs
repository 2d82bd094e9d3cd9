/*
 * A connection to one poker table. It owns that table's GameTableLogic and sends the player's
 * table actions as typed messages. Each constructor stores one way of reaching the table: a seat
 * reservation, a reconnection ticket or a buddy's table config. SendAccessMessage turns whichever
 * one was given into the TableConfig of the access message. Connect shows the connection loader,
 * and a failed connection hides it.
 */
using CommonGame;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class TableConnection : Connection
{
    public bool IsReconnect;
    
    /// <summary>
    /// Only one of these three is set, by the constructor that was called; SendAccessMessage checks
    /// them in this order.
    /// </summary>
    private readonly SeatReservation _seatReservation;
    private readonly TicketReconnection _ticketReconnection;
    private readonly TableConfig _buddyTableConfig;

    public TableConnection(ConnectionConfig connectionConfig, SeatReservation seatReservation, string hostName, List<ushort> ports)
        : base(connectionConfig, hostName, ports)
    {
        _seatReservation = seatReservation;
    }

    public TableConnection(ConnectionConfig connectionConfig, TicketReconnection ticketReconnection, string hostName, List<ushort> ports)
        : base(connectionConfig, hostName, ports)
    {
        _ticketReconnection = ticketReconnection;
    }

    public TableConnection(ConnectionConfig connectionConfig, TableConfig buddyTableConfig, string hostName, List<ushort> ports)
        : base(connectionConfig, hostName, ports)
    {
        _buddyTableConfig = buddyTableConfig;
    }

    /// <summary>
    /// One game logic per connection, created with it; TableGID and the table handlers read table
    /// state from it.
    /// </summary>
    private GameTableLogic _gameTableLogic = new GameTableLogic();

    public GameTableLogic GameTableLogic
    {
        get { return _gameTableLogic; }
    }

    /// <summary>
    /// Asks the server for hand strength meter bonus info through a user command with argument 0.
    /// </summary>
    public void RequestHandStrengthMeterBonus()
    {
        SendUserCommandMessage(UserCommandType.EUCMD_HAND_STRENGTH_METER_BONUS_INFO_GET, 0);
    }

    public void SetHandStrengthMeter(bool active)
    {
        // The meter is handled only at non-tournament Hold'em tables; elsewhere the call returns
        // without sending anything.
        if (GameTableLogic.IsTournamentTable || GameTableLogic.GameType != PokerGameMode.HOLDEM)
        {
            return;
        }

        // The on/off state travels as the flags value, 1 for on and 0 for off; turning the meter
        // on also requests the bonus info.
        SendButtonClickedMessage(TablePlayerActionSourceType.GAME, TablePlayerActionType.HAND_STRENGTH_METER, active ? 1 : 0);

        if (active)
        {
            RequestHandStrengthMeterBonus();
        }
    }

    /// <summary>
    /// Serializes source, action and flags as three ints under the button-clicked message type.
    /// </summary>
    public void SendButtonClickedMessage(TablePlayerActionSourceType tablePlayerActionSource, TablePlayerActionType tablePlayerAction, int flags)
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage<int, int, int>(MessageType.IGM_BUTTON_CLICKED, (int)tablePlayerActionSource, (int)tablePlayerAction, flags));
    }

    public void SendPokerQueryMessage(PokerQuery pokerQuery)
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage<PokerQuery>(MessageType.IGM_POKER_QUERY, pokerQuery));
    }

    public void SendBuyInMessage(TicketBuyin ticketBuyin)
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage<TicketBuyin>(MessageType.IGM_BUYIN, ticketBuyin));
    }

    /// <summary>
    /// Sends the sender ID, the recipient ID and the text as one table chat message.
    /// </summary>
    public void SendCloudChatMessage(int playerIdFrom, int playerIdTo, string message)
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage<int, int, string>(MessageType.IGM_TABLE_CHAT, playerIdFrom, playerIdTo, message));
    }

    /// <summary>
    /// Encodes the settings as (enabled, rebuy value, top-up value). Top-up on gives (true, 100,
    /// 100) whatever autoRebuy is. Top-up off gives (autoRebuy, 1, 100), so both off sends (false,
    /// 1, 100).
    /// </summary>
    public void SendAutoRebuyConfigMessage(bool autoRebuy, bool autoTopUp)
    {
        const int AUTO_TOPUP_VALUE = 100;
        const int AUTO_REBUY_VALUE = 1;
        bool autoRebuyOrTopUp = true;
        int autoRebuyValue;
        int autoTopUpValue;

        if (autoTopUp)
        {
            autoTopUpValue = AUTO_TOPUP_VALUE;
            autoRebuyValue = AUTO_TOPUP_VALUE;
        }
        else
        {
            autoRebuyOrTopUp = autoRebuy;
            autoTopUpValue = AUTO_TOPUP_VALUE;
            autoRebuyValue = AUTO_REBUY_VALUE;
        }

        SendMessage(ConnectionMessageSerializer.SerializeMessage<bool, int, int>(MessageType.IGM_AUTOREBUY_CONFIG,
            autoRebuyOrTopUp, autoRebuyValue, autoTopUpValue));
    }

    public string TableGID
    {
        get { return GameTableLogic.TableGID; }
    }

    /// <summary>
    /// Registers the table message types on top of the base set; the base call runs first, so its
    /// handlers are in place before these are added.
    /// </summary>
    protected override void InitializeMessageHandlers()
    {
        base.InitializeMessageHandlers();

        _messageHandlers.Add(MessageType.IGM_GAME, new GameMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_GAME_STATUS, new GameStatusMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_GAME_QUERY, new GameQueryMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_POKER_HAND_HISTORY, new PokerHandHistoryMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_POKER_FULL_HAND_HISTORY, new PokerFullHandHistoryMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_POKER_CARDS_MOVE, new PokerCardsMoveMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_BOARD_DATA, new BoardDataMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_MESSAGE_BOARD, new MessageBoardMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_BUYIN, new BuyinMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_POKER_MONEY_MOVE, new MoneyMoveMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TABLE, new TableMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TABLE_SERVER, new TableServerMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TABLE_SERVER_SHORT, new TableServerShortMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_RESULTS, new TournamentResultsMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT, new TableConnectionTournamentMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_SERVER, new TableConnectionTournamentServerMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_HAND_STRENGTH_METER_STATUS, new TableHandStrengthMeterStatusMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_HAND_STRENGTH_METER_UPDATE, new TableHandStrengthMeterUpdateMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_POKER_CONFIG, new TableConnectionTournamentPokerConfig(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENTS_POKER_CONFIG, new TableConnectionTournamentsPokerConfig(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_POKER_STANDINGS, new TableConnectionTournamentPokerStanding(this));
        // Game logic messages get a table-specific handler here, while the lobby and tournament
        // room connections register their own handlers for the same type.
        _messageHandlers.Add(MessageType.IGM_GAME_LOGIC_MESSAGE, new TableConnectionGameLogicMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TABLE_CHAT, new TableConnectionTableChat(this));
    }

    /// <summary>
    /// Called by the accept handler once the server accepts. It takes the seat reservation's table
    /// config, else builds one from the reconnection ticket, else uses the buddy's config, and
    /// sends it with the connection config and a zero byte.
    /// </summary>
    public override void SendAccessMessage()
    {
        TableConfig connectTable = null;
        if (_seatReservation != null)
        {
            connectTable = _seatReservation.TableConfig;
        }
        else if (_ticketReconnection != null)
        {
            // A reconnection has no full table config, so a minimal one requests the table in
            // ticket mode, using the table ID from the ticket's player info and the ticket's GID.
            connectTable = new TableConfig()
            {
                Server = new TableConfigServer()
                {
                    Mode = (byte)TableServerMode.REQUESTED_BY_TICKET,
                    TableID = _ticketReconnection.PlayerInfo.TableID,
                    GID = _ticketReconnection.GID
                }
            };
        }
        else if (_buddyTableConfig != null)
        {
            connectTable = _buddyTableConfig;
        }

        // If none of the three was set, connectTable stays null and is serialized as it is.
        SendMessage(ConnectionMessageSerializer.SerializeMessage<ConnectionConfig, byte, TableConfig>(MessageType.IGM_ACCESS,
            _connectionConfig, 0, connectTable));
    }

    /// <summary>
    /// The loader is shown after base.Connect starts connecting; OnConnectionFailed hides it again.
    /// </summary>
    public override void Connect()
    {
        base.Connect();
        ConnectionLoaderService.ShowConnectionLoader();
    }

    protected override void OnConnectionFailed()
    {
        base.OnConnectionFailed();
        ConnectionLoaderService.HideConnectionLoader();
    }
}
