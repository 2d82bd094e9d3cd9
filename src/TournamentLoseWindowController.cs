/*
 * Decides where to go after the tournament-loss window closes. If the tournament is unknown or has
 * reached FINISHED or a later status, the table is disconnected. When that table is the only
 * connection, the next view is only queued through ViewToShow; otherwise the arena or tournaments
 * view is shown at once. If the tournament is still running, the table stays connected and the
 * view is shown.
 */
using Core.Views;
using Core.Views.Windows;
using UnityEngine;

using Zenject;

public class TournamentLoseWindowController<TModel> : Controller<TModel> where TModel : TournamentLoseWindowModel
{
    public TournamentLoseWindowController() : base()
    {
    }

    public void CloseTable()
    {
        var tournamentId = TableManager.Instance.TournamentIDFromTableGID(Model.TableGID);
        var tournament = TournamentsManager.Instance.GetTournamentData(tournamentId);

        // The >= test treats FINISHED and every status ordered after it as over.
        if (tournament == null || tournament.TournamentStatus >= TournamentsManager.TournamentsStatuses.FINISHED)
        {
            // The count is read before disconnecting, so a count of 1 means this table is the last
            // one.
            if (ConnectionManager.Instance.TableConnections.Count == 1)
            {
                UpdateViewToShow();
            }
            else
            {
                ShowView();
            }
            ConnectionManager.Instance.DisconnectFromTable(Model.TableGID);
        }
        else
        {
            ShowView();
        }
    }

    private void ShowView()
    {
        if (Model.IsJackpotArena)
        {
            ViewsManager.Instance.ShowChooseArenaSubView();
        }
        else
        {
            ViewsManager.Instance.ShowTournamentsView();
        }
    }

    private void UpdateViewToShow()
    {
        if (Model.IsJackpotArena)
        {
            ViewsManager.Instance.ViewToShow = ViewsManager.Instance.Configurator.ChooseArenaSubView;
        }
        else
        {
            ViewsManager.Instance.ViewToShow = ViewsManager.Instance.Configurator.TournamentsView;
        }
    }
}
