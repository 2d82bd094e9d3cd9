using System.Collections.Generic;
using System.IO;

/// <summary>
/// IGM_TOURNAMENT_SERVER on a table: the running state of the table's tournament. Payload: int32
/// tournament id, TournamentConfigServer. At a jackpot round's table the first pot drawn from the
/// arena's prizes opens the arena prize window.
/// </summary>
public class TableConnectionTournamentServerMessageHandler : TableConnectionMessageHandler
{
    private bool _prizeShown;

    public TableConnectionTournamentServerMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int tournamentId = reader.ReadInt32();
        var server = new TournamentConfigServer();
        server.Deserialize(reader);
        Singleton<TournamentsManager>.Instance.UpdateTournamentServer(tournamentId, server);

        JackpotArenaConfig arena = GameTableLogic.IsJackpotArena
            ? Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(GameTableLogic.TournamentTemplateId)
            : null;
        if (!_prizeShown && arena != null && arena.Round == JackpotArenaUtilities.ROUND_JACKPOT && arena.Prizes != null
            && arena.Prizes.Contains((long)server.PotTotal))
        {
            _prizeShown = true;
            IWindow window = Singleton<WindowViewFactory>.Instance.CreateJackpotArenaPrizeWindow(GameTableLogic.TableGID,
                arena.TemplateId, (long)server.PotTotal, new List<long>(arena.Prizes));
            Singleton<WindowsManager>.Instance.ShowWindow(window, GameTableLogic.TableGID);
        }
    }
}
