using System.Collections.Generic;
using System.IO;

/// <summary>
/// IGM_TOURNAMENT_RESULTS: places at the tournament's end, or the hero's place when the hero is
/// out. Payload: int32 n, n x TournamentResults. Opens the win or lose window (the jackpot arena's
/// one at an arena table) when the hero is among the results.
/// </summary>
public class TournamentResultsMessageHandler : TableConnectionMessageHandler
{
    public TournamentResultsMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int count = reader.ReadInt32();
        var results = new List<TournamentResults>(count);
        for (int i = 0; i < count; i++)
        {
            var result = new TournamentResults();
            result.Deserialize(reader);
            results.Add(result);
        }

        string tableGid = GameTableLogic.TableGID;
        IWindow window;
        JackpotArenaConfig arenaConfig = GameTableLogic.IsJackpotArena
            ? Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(GameTableLogic.TournamentTemplateId)
            : null;
        if (arenaConfig != null)
        {
            window = Singleton<WindowViewFactory>.Instance.CreateJackpotArenaResultsWindow(results, tableGid, arenaConfig);
        }
        else
        {
            window = Singleton<WindowViewFactory>.Instance.CreateTournamentResultWindow(results, tableGid);
        }

        if (window != null)
        {
            Singleton<WindowsManager>.Instance.ShowWindow(window, tableGid);
        }
    }
}
