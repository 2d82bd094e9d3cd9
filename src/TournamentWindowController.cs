/*
 * Chooses what follows a tournament result window: whether to leave the table, and whether to open
 * the jackpot arena chooser or the tournament list, picked by the model's IsJackpotArena.
 */
using BaCon;

public class TournamentWindowController<TModel> : Controller<TModel> where TModel : TournamentLoseWindowModel
{
    public void CloseTable()
    {
        int tournamentID = Singleton<TableManager>.Instance.TournamentIDFromTableGID(Model.TableGID);
        var tournamentData = Singleton<TournamentsManager>.Instance.GetTournamentData(tournamentID);
        // Null data or a status of CLOSE or higher (CLOSE or ABORT) counts as finished, so the
        // table is disconnected.
        if (tournamentData == null || tournamentData.TournamentStatus >= TournamentStatusType.CLOSE)
        {
            // With a single table connection the target is only recorded as ViewToShow rather than
            // shown; the count is read before the disconnect below.
            if (Singleton<ConnectionManager>.Instance.TableConnections.Count == 1)
                UpdateViewToShow();
            else
                ShowView();

            Singleton<ConnectionManager>.Instance.DisconnectFromTable(Model.TableGID);
        }
        else
        {
            ShowView();
        }
    }

    private void ShowView()
    {
        if (Model.IsJackpotArena)
            Singleton<ViewsManager>.Instance.ShowChooseArenaSubView();
        else
            Singleton<ViewsManager>.Instance.ShowTournamentsView();
    }

    private void UpdateViewToShow()
    {
        if (Model.IsJackpotArena)
            Singleton<ViewsManager>.Instance.ViewToShow = Singleton<ViewsManager>.Instance.Configurator.ChooseArenaSubView;
        else
            Singleton<ViewsManager>.Instance.ViewToShow = Singleton<ViewsManager>.Instance.Configurator.TournamentsView;
    }
}
