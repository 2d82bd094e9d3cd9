/*
 * Reads a balances message and writes the five values into the local player's money record. The
 * reads must follow the wire layout: one int64, then four int32 values, in the same order the
 * fields are assigned.
 */
using System.IO;

/// <summary>
/// The player's balances: int64 gamechips, int32 gold, then int32 bronze, silver and golden arena
/// tickets.
/// </summary>
public class GameTokensMessageHandler : MessageHandler
{
    public GameTokensMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        // The base handler runs before any field is read, so the balances are read from wherever
        // it leaves the stream.
        base.HandleInternal(reader);

        long gamechips = reader.ReadInt64();
        int gold = reader.ReadInt32();
        int bronzeTickets = reader.ReadInt32();
        int silverTickets = reader.ReadInt32();
        int goldenTickets = reader.ReadInt32();

        PlayerInfoMoney money = Singleton<PlayerManager>.Instance.OurPlayerInfoMoney;
        money.Gamechips.Value = gamechips;
        money.Gold.Value = gold;
        money.BronzeArenaTickets.Value = bronzeTickets;
        money.SilverArenaTickets.Value = silverTickets;
        money.GoldenArenaTickets.Value = goldenTickets;
    }
}
