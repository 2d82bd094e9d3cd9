/*
 * The lobby connection. It sends lobby requests such as table invitations, seat reservation
 * cancels, quick start and client identification. It also registers handlers for tournaments,
 * tables, online friends, friend invitations, social events and game tokens. Other code reaches it
 * through the connection manager, as the friend invitation handler does to accept an invitation. A
 * failed connection is also reported to ConnectionClosed listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonGame;
using Messages;

public class VirtualLobbyConnection : Connection
{
    public VirtualLobbyConnection(ConnectionConfig connectionConfig, string hostName, List<ushort> ports)
        : base(connectionConfig, hostName, ports)
    {
    }

    public void SendInviteToTableMessage(int invitedPlayerId, int tableId)
    {
        // The three ints are 0, the invited player's ID and the table ID, in that order.
        SendMessage(ConnectionMessageSerializer.SerializeMessage<int, int, int>(MessageType.IGM_INVITE_PLAYER_TO_GAME,
            0, invitedPlayerId, tableId));
    }

    public void CancelSeatReservation(int roomId, int tableId)
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage<int, int>(MessageType.IGM_SEAT_RESERVATION_CANCEL, roomId, tableId));
    }
    
    public void SendQuickStartMessage(int stakeId, GameType gameType, long buyIn)
    {
        // The game type is sent as its int value, between the stake ID and the long buy-in.
        SendMessage(ConnectionMessageSerializer.SerializeMessage<int, int, long>(MessageType.IGM_QUICK_START, stakeId, (int)gameType, buyIn));
    }

    public void SendClientIdentificationMessage()
    {
        // Identifies the client by a fixed label and the device's operating system string from
        // SystemInfo.operatingSystem.
        SendMessage(ConnectionMessageSerializer.SerializeMessage<string, string>(MessageType.IGM_CLIENT_IDENTIFICATION,
            "unity3d_mobile", SystemInfo.operatingSystem));
    }

    public void SendJackpotArenaInfoGetUserCommand()
    {
        SendUserCommandMessage(UserCommandType.EUCMD_JACKPOT_ARENA_INFO_GET, 0);
    }

    public void SendProgressiveDailyBonusInfoGetUserCommand()
    {
        // These two user commands differ in their argument: 0 for the jackpot arena info and 1 for
        // the progressive daily bonus info.
        SendUserCommandMessage(UserCommandType.EUCMD_PROGRESSIVE_DAILY_BONUS_INFO_GET, 1);
    }

    /// <summary>
    /// Reports the base connection's _connected flag.
    /// </summary>
    public bool IsConnected()
    {
        return _connected;
    }
    
    protected override void InitializeMessageHandlers()
    {
        base.InitializeMessageHandlers();

        _messageHandlers.Add(MessageType.IGM_TOURNAMENT, new VirtualLobbyTournamentMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_GAME_MAINTENANCE_TIMES, new GameMaintenanceTimesMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_SERVER, new VirtualLobbyTournamentServerMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENTS, new VirtualLobbyTournamentsMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_REMOVE, new VirtualLobbyTournamentRemoveMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENTS_SIGNED, new VirtualLobbyTournamentsSignedMessageHandler(this));
        // Normal and big game logic messages go to two separate instances of the same handler
        // type.
        _messageHandlers.Add(MessageType.IGM_GAME_LOGIC_MESSAGE, new VirtualLobbyGameLogicMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_GAME_LOGIC_BIG_MESSAGE, new VirtualLobbyGameLogicMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TABLE, new VirtualLobbyTableMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TABLE_REMOVE, new VirtualLobbyTableRemoveMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_POKER_CONFIG, new VirtualLobbyTournamentPokerConfig(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENTS_POKER_CONFIG, new VirtualLobbyTournamentsPokerConfig(this));
        _messageHandlers.Add(MessageType.IGM_ONLINE_FRIEND, new OnlineFriendMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_ONLINE_FRIENDS, new OnlineFriendsMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_ONLINE_FRIEND_REMOVE, new OnlineFriendRemoveMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_FRIEND_ADD_INVITATION, new FriendAddInvitationMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_SOCIAL_EVENT, new SocialEventMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_GAME_TOKENS, new GameTokensMessageHandler(this));
    }

    /// <summary>
    /// After the base failure handling, a failed connect also raises ConnectionClosed, so listeners
    /// handle it like a closed connection; with no listeners, this step is skipped.
    /// </summary>
    protected override void OnConnectionFailed()
    {
        base.OnConnectionFailed();

        if (ConnectionClosed != null)
        {
            ConnectionClosed();
        }
    }
}
