using System.IO;

/// <summary>
/// IGM_GAME: a hand starts. Payload: int32 GameType, int32 dealer seat, BitArray32 seats that take
/// part in the hand (bit = seat), int64 small blind, int64 big blind.
/// </summary>
public class GameMessageHandler : TableConnectionMessageHandler
{
    public GameMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var gameType = (GameType)reader.ReadInt32();
        int dealerPosition = reader.ReadInt32();
        BitArray32 playersInGame = reader.ReadBitArray32();
        long smallBlind = reader.ReadInt64();
        long bigBlind = reader.ReadInt64();

        GameTableLogic.StartGame(gameType, dealerPosition, playersInGame, smallBlind, bigBlind);
    }
}
