/*
 * Builds sorted lists of tournament view models from the shared TournamentsManager data, and every
 * list starts from tournaments that pass CanShowInTournaments. GetTournaments filters by tab and
 * sorts through Sort. GetPromotedOrSpecialTournaments fills a selection of a given size in
 * priority tiers, and GetSatellitesForTournament lists the satellites of one tournament. Sort
 * always ranks promoted tournaments first and special ones next, then applies the chosen secondary
 * comparers, which are private IComparer classes chained with ThenBy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class TournamentsViewUtilities
{
    public static List<TournamentsViewListItemModel> GetTournaments(TournamentsFilterType filterType)
    {
        List<TournamentData> tournaments = Singleton<TournamentsManager>.Instance.GetTournaments().FindAll(x => x.CanShowInTournaments());
        // Events are ordered by start and every other filter by buy-in; a filter that is neither
        // EVENTS nor SIT_AND_GO keeps all showable tournaments.
        TournamentsSortType sortType = filterType == TournamentsFilterType.EVENTS ? TournamentsSortType.TOURNAMENT_START : TournamentsSortType.BUYIN;

        if (filterType == TournamentsFilterType.EVENTS)
        {
            tournaments = tournaments.FindAll(x => x.IsEvent());
        }
        else if (filterType == TournamentsFilterType.SIT_AND_GO)
        {
            // Jackpot arena sit-and-go tournaments are left out of the sit-and-go tab.
            tournaments = tournaments.FindAll(x => x.IsSitAndGo() && !x.IsJackpotArena());
        }
        
        return Sort(tournaments.ConvertAll(x => new TournamentsViewListItemModel(x)), sortType);
    }

    public static List<TournamentsViewListItemModel> GetPromotedOrSpecialTournaments(int minimum)
    {
        List<TournamentData> allTournaments = Singleton<TournamentsManager>.Instance.GetTournaments().FindAll(x => x.CanShowInTournaments());
        // Tier one is the promoted tournaments by start time; if they alone reach minimum, all of
        // them are returned, not just the first minimum.
        List<TournamentData> returningTournaments = allTournaments.FindAll(IsPromotedTournament).OrderBy(x => x.TournamentStart).ToList();

        if (returningTournaments.Count >= minimum)
        {
            return returningTournaments.ConvertAll(x => new TournamentsViewListItemModel(x));
        }

        // Each tier first removes the tournaments already chosen from the pool, so no tournament
        // is added twice.
        allTournaments = allTournaments.Except(returningTournaments).ToList();
        returningTournaments.AddRange(allTournaments.FindAll(IsSpecialTournament).OrderBy(x => x.TournamentStart));

        if (returningTournaments.Count < minimum)
        {
            allTournaments = allTournaments.Except(returningTournaments).ToList();
            returningTournaments.AddRange(allTournaments.FindAll(IsSpecialTournament).OrderBy(x => x.TournamentStart));
            
            if (returningTournaments.Count < minimum)
            {
                allTournaments = allTournaments.Except(returningTournaments).ToList();

                // This tier adds events that have not started yet, ordered by start time.
                long timestampNow = TimeUtils.GetTimestampNow();
                returningTournaments.AddRange(allTournaments.FindAll(x => x.IsEvent() && x.TournamentStart > timestampNow).OrderBy(x => x.TournamentStart));

                if (returningTournaments.Count < minimum)
                {
                    allTournaments = allTournaments.Except(returningTournaments).ToList();
                    // The last tier adds non-arena sit-and-go tournaments, fullest first by their
                    // signed-to-max ratio, so 6 of 8 (0.75) comes before 3 of 6 (0.5). With a
                    // PlayersMax of 0 the float division yields Infinity or NaN rather than
                    // throwing.
                    returningTournaments.AddRange(allTournaments.FindAll(x => x.IsSitAndGo() && !x.IsJackpotArena()).OrderByDescending(x => ((float)x.PlayersSigned) / ((float)x.PlayersMax)));
                }
            }
        }

        // Take trims the combined tiers to at most minimum entries and keeps the tier order.
        return returningTournaments.Take(minimum).ToList().ConvertAll(x => new TournamentsViewListItemModel(x));
    }

    private static bool IsPromotedTournament(TournamentData tournamentData)
    {
        return tournamentData.IsPromoted;
    }

    private static bool IsSpecialTournament(TournamentData tournamentData)
    {
        return tournamentData.SpecialType != TournamentSpecialType.NONE || tournamentData.TournamentModeType == TournamentModeType.SPECIAL || tournamentData.IsSpecial;
    }

    private static List<TournamentsViewListItemModel> Sort(List<TournamentsViewListItemModel> tournaments, TournamentsSortType sortType)
    {
        // OrderBy and ThenBy are stable, so tournaments that tie under every comparer keep their
        // input order.
        IOrderedEnumerable<TournamentsViewListItemModel> ordered = tournaments.OrderBy(x => x, new TournamentTypeComparer());

        switch (sortType)
        {
            case TournamentsSortType.NAME:
                return ordered.ThenBy(x => x, new NameComparer()).ThenBy(x => x, new TournamentStartComparer()).ToList();
            
            case TournamentsSortType.BUYIN:
                return ordered.ThenBy(x => x, new BuyInComparer()).ThenBy(x => x, new TournamentStartComparer()).ToList();

            case TournamentsSortType.TOURNAMENT_START:
                return ordered.ThenBy(x => x, new TournamentStartComparer()).ThenBy(x => x, new BuyInComparer()).ToList();

            // PLAYERS_SIGNED and any unlisted sort type get only the promoted and special
            // grouping.
            case TournamentsSortType.PLAYERS_SIGNED:
            default:
                return ordered.ToList();
        }
    }

    private class TournamentTypeComparer : IComparer<TournamentsViewListItemModel>
    {
        public int Compare(TournamentsViewListItemModel x, TournamentsViewListItemModel y)
        {
            // Promoted beats non-promoted; special status is compared only when both or neither
            // are promoted, and 0 leaves the tie to the next ThenBy.
            bool xPromoted = IsPromotedTournament(x.TournamentData);
            bool yPromoted = IsPromotedTournament(y.TournamentData);

            if (xPromoted && !yPromoted)
            {
                return -1;
            }
            else if (yPromoted && !xPromoted)
            {
                return 1;
            }

            bool xSpecial = IsSpecialTournament(x.TournamentData);
            bool ySpecial = IsSpecialTournament(y.TournamentData);

            if (xSpecial && !ySpecial)
            {
                return -1;
            }
            else if (ySpecial && !xSpecial)
            {
                return 1;
            }

            return 0;
        }
    }

    private class NameComparer : IComparer<TournamentsViewListItemModel>
    {
        public int Compare(TournamentsViewListItemModel x, TournamentsViewListItemModel y)
        {
            return String.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    private class TournamentStartComparer : IComparer<TournamentsViewListItemModel>
    {
        public int Compare(TournamentsViewListItemModel x, TournamentsViewListItemModel y)
        {
            // Two sit-and-go tournaments compare by free seats, fewest first, so 7 of 9 signed (2
            // free) comes before 2 of 9 (7 free). In a mixed pair the sit-and-go comes before the
            // scheduled tournament.
            if (x.IsSitAndGo() && y.IsSitAndGo())
            {
                return (x.PlayersMax - x.PlayersSigned).CompareTo(y.PlayersMax - y.PlayersSigned);
            }
            else if (!x.IsSitAndGo() && !y.IsSitAndGo())
            {
                return x.TournamentStart.CompareTo(y.TournamentStart);
            }

            return x.IsSitAndGo() ? -1 : 1;
        }
    }

    private class BuyInComparer : IComparer<TournamentsViewListItemModel>
    {
        public int Compare(TournamentsViewListItemModel x, TournamentsViewListItemModel y)
        {
            // Equal buy-ins fall back to the rebuy value.
            return (x.BuyIn != y.BuyIn) ? x.BuyIn.CompareTo(y.BuyIn) : x.Rebuy.CompareTo(y.Rebuy);
        }
    }

    public static bool IsTournamentCorrect(TournamentData tournamentData)
    {
        // Any tournament whose template has a jackpot arena config counts as not correct, which
        // keeps such tournaments out of the satellite list.
        JackpotArenaConfig config = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(tournamentData.TemplateID);
        if (config != null)
        {
            return false;
        }
        return true;
    }

    public static List<TournamentsViewListItemModel> GetSatellitesForTournament(int tournamentId)
    {
        List<TournamentsViewListItemModel> satellites = new List<TournamentsViewListItemModel>();

        // A non-positive id or an unknown tournament gives an empty list.
        if (tournamentId > 0)
        {
            TournamentData tournamentData = Singleton<TournamentsManager>.Instance.GetTournamentData(tournamentId);

            if (tournamentData != null)
            {
                List<TournamentData> sats = Singleton<TournamentsManager>.Instance.GetSatellitesForTournament(tournamentData.TournamentID);
                satellites.AddRange(sats.FindAll(x => x.CanShowInTournaments() && TournamentsViewUtilities.IsTournamentCorrect(x)).ConvertAll(x => new TournamentsViewListItemModel(x)));
            }
        }

        return Sort(satellites, TournamentsSortType.TOURNAMENT_START);
    }
}
