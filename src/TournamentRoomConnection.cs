/*
 * A connection to a tournament room. To the base handler set it adds handlers for single
 * tournament player updates, player lists, server-side player data, player removal and game logic
 * messages. It declares no send methods of its own, so everything it sends comes from the base
 * connection.
 */
using CommonGame;
using Messages;
using System.Collections.Generic;

public class TournamentRoomConnection : Connection
{
    public TournamentRoomConnection(ConnectionConfig connectionConfig, string hostName, List<ushort> ports)
        : base(connectionConfig, hostName, ports)
    {
    }

    protected override void InitializeMessageHandlers()
    {
        base.InitializeMessageHandlers();

        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_PLAYER, new TournamentRoomTournamentPlayerMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_PLAYERS, new TournamentRoomTournamentPlayersMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_PLAYER_SERVER, new TournamentRoomTournamentPlayerServerMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_TOURNAMENT_PLAYER_REMOVE, new TournamentRoomTournamentPlayerRemoveMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_GAME_LOGIC_MESSAGE, new TournamentRoomConnectionGameLogicMessageHandler(this));
    }
}
