using System.IO;

/// <summary>
/// IGM_TABLE: the table's config. Payload: string GID ("T<tableId>" or "T<tableId>.<tournamentId>"), int32 table id,
/// string name, int32 GameType, int32 seat count (2, 6 or 10), int64 small blind, int64 big blind,
/// int64 minimum buy-in, int64 maximum buy-in, int32 tournament id (0 = cash table), int32
/// tournament template id, bool jackpot arena. The first one opens the table in the TableManager; a tournament
/// table's opens the tournament's room too.
/// </summary>
public class TableMessageHandler : TableConnectionMessageHandler
{
    public TableMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        string gid = reader.ReadUTFString();
        int tableId = reader.ReadInt32();
        string name = reader.ReadUTFString();
        var gameType = (GameType)reader.ReadInt32();
        int slotCount = reader.ReadInt32();
        long smallBlind = reader.ReadInt64();
        long bigBlind = reader.ReadInt64();
        long minBuyIn = reader.ReadInt64();
        long maxBuyIn = reader.ReadInt64();
        int tournamentId = reader.ReadInt32();
        int tournamentTemplateId = reader.ReadInt32();
        bool isJackpotArena = reader.ReadBoolean();

        GameTableLogic.UpdateTableConfig(gid, tableId, name, gameType, slotCount, smallBlind, bigBlind, minBuyIn, maxBuyIn,
            tournamentId, tournamentTemplateId, isJackpotArena);
        if (GameTableLogic.IsTournamentTable)
        {
            Singleton<ConnectionManager>.Instance.ConnectToTournamentRoom(tournamentId);
        }
        Singleton<TableManager>.Instance.OpenTable(_tableConnection);
    }
}
