/*
 * Sets up and opens the arena chooser. PlayArena makes sure the chooser model has rounds for the
 * three default arenas, building two button models per arena from the first two template ids of
 * that arena. It then sends an analytics event and shows the chooser view. CreateArenaButtonModel
 * fills each button with the buy-in from the jackpot config, the player limit and prizes from
 * tournament data, and the player's registration.
 */
using UnityEngine;

public static class PlayArenaUtilities
{
    public static string DefaultArena(int index)
    {
	switch(index)
	{
	    case 0: return "bronze";
	    case 1: return "silver";
	    case 2: return "golden";
	    // Any other index gives a numbered name, for example 4 gives "placeholder4".
	    default: return "placeholder" + index;
	}
    }

    public static void PlayArena(string source)
    {
        ChooseArenaModel arenaModel = DashboardModelsContainer.Instance.ChooseArenaModel;
        JackpotArenaModel jackpotArenaModel = DashboardModelsContainer.Instance.JackpotArenaModel;

        // Rounds are rebuilt only when they exist and hold fewer than three entries. Clearing
        // first keeps the keyed Add below from meeting a key that is already present. With null
        // Rounds the view still opens.
        if (arenaModel.Rounds != null && arenaModel.Rounds.Count < 3)
        {
            arenaModel.Rounds.Clear();
    	    for (int i = 0; i < 3; i++) {
                string arenaName = DefaultArena(i);
                var arenaData = new System.Collections.Generic.List<ChooseArenaButtonModel>();

                var TemplateIDs = jackpotArenaModel.GetTemplateIDList(arenaName);

                if (TemplateIDs == null || TemplateIDs.Count < 2)
                {
                    // Leaves the whole method, so no event is sent and no view is shown. Rounds
                    // keeps any arenas added before this one.
                    return;
                }

                // Only the first two template ids are used; any others are ignored.
                var left = CreateArenaButtonModel(TemplateIDs[0]);
                arenaData.Add(left);
                var right = CreateArenaButtonModel(TemplateIDs[1]);
                arenaData.Add(right);

                arenaModel.Rounds.Add(arenaName, arenaData);
            }
        }

        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreateChooseArenaEvent(source));
        Singleton<ViewsManager>.Instance.ShowChooseArenaSubView();
    }

    private static ChooseArenaButtonModel CreateArenaButtonModel(int roundTemplateId)
    {
        var config = DashboardModelsContainer.Instance.JackpotArenaModel.GetJackpotArenaConfig(roundTemplateId);
        var arenaButtonModel = new ChooseArenaButtonModel();
        arenaButtonModel.TemplateId = roundTemplateId;
        arenaButtonModel.BuyinValue = config.BuyinValue;
        arenaButtonModel.BuyinType = config.BuyinType;
        TournamentData tournament = TournamentsManager.Instance.GetTournamentDataByTemplateId(roundTemplateId);
        if (tournament != null)
        {
            arenaButtonModel.PlayersMax = tournament.PlayersMax;

            if (tournament.PrizesList != null)
            {
                arenaButtonModel.Prizes = ChooseArenaController.BuildPrizeList(roundTemplateId, tournament.PrizesList);
            }
            else
            {
                // Prizes stay unset on this model; only a details request is sent.
                TournamentsManager.Instance.RequestTournamentDetails(tournament.TournamentID);
            }
        }
        TournamentData registeredTournament = TournamentsManager.Instance.GetFirstRegisteredTournamentData(roundTemplateId);
        if (registeredTournament != null)
        {
            arenaButtonModel.Registered = true;
            arenaButtonModel.RegisteredTournamentId = registeredTournament.TournamentID;
            // Counts at least one signed player, so a reported 0 becomes 1. Registration data also
            // overrides the player limit taken from the template tournament above.
            arenaButtonModel.PlayersSigned = Mathf.Max(registeredTournament.PlayersSigned, 1);
            arenaButtonModel.PlayersMax = registeredTournament.PlayersMax;
        }

        return arenaButtonModel;
    }
}
