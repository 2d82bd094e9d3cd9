/*
 * Handles the choose-arena screen's actions on a ChooseArenaModel. It registers the player to an
 * arena's preliminary or jackpot round, or sends them to the shop when the balance is too low. It
 * builds prize lists from tournament payout lines and copies tournament updates into the button
 * models. Each change is announced through Model.OnTournamentDataChanged with the template id,
 * which the view uses to refresh the matching buttons.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ChooseArenaController : Controller<ChooseArenaModel>
{
    /// <summary>
    /// Minimum gap, in server-time units, between two arena-info requests.
    /// </summary>
    const long REFRESH_FREQUENCY = 10;

    long _lastRefreshRequestTimestamp;

    public void RegisterToPreliminary(string arenaType, bool ticketAvailable, bool freeEntry)
    {
        RegisterToRound(arenaType, JackpotArenaUtilities.ROUND_PRELIMINARY, ticketAvailable, freeEntry);
    }

    public void RegisterToJackpotArena(string arenaType, bool ticketAvailable, bool freeEntry)
    {
        RegisterToRound(arenaType, JackpotArenaUtilities.ROUND_JACKPOT, ticketAvailable, freeEntry);
    }

    public void CloseArena()
    {
        Singleton<ViewsManager>.Instance.GoBack();
    }

    /// <summary>
    /// Example: the config max prize 5000, a payout line with a Silver ticket of 1 and 200 gift
    /// points, and grind array [10, 20, 30] with the arena at index 1. That gives GC 5000, ticket
    /// 1, vip_points 200, grind 20. The GC max prize is always the first entry.
    /// </summary>
    public static List<ChooseArenaButtonModel.Prize> BuildPrizeList(int roundTemplateId, TournamentPayoutLine[] prizesList)
    {
        List<ChooseArenaButtonModel.Prize> prizes = new List<ChooseArenaButtonModel.Prize>();
        JackpotArenaConfig arenaConfig = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(roundTemplateId);
        prizes.Add(new ChooseArenaButtonModel.Prize { Type = JackpotArenaUtilities.GC, Value = arenaConfig.GetMaxPrize()});
        foreach (TournamentPayoutLine payoutLine in prizesList)
        {
            // PrizeType is read with the same index as PrizeValue, so each payout line needs both
            // arrays at least as long as PrizeValue.
            for (int i = 0; i < payoutLine.PrizeValue.Length; i++)
            {
                switch (payoutLine.PrizeType[i])
                {
                    case TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA:
                    case TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA:
                    case TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA:
                        prizes.Add(new ChooseArenaButtonModel.Prize { Type = "ticket", Value = payoutLine.PrizeValue[i] });
                        break;
                    case TournamentPrizeType.ETP_GIFT_POINTS:
                        prizes.Add(new ChooseArenaButtonModel.Prize { Type = "vip_points", Value = payoutLine.PrizeValue[i] });
                        break;
                    default:
                        break;
                }
            }
        }
        // IndexOf gives -1 when the arena type is not listed, and the range check below then skips
        // the grind prize.
        int arenaID = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.JackpotArenaTypes.IndexOf(arenaConfig.ArenaType);
        ArenaModifiers grindModifier = Singleton<GrindManager>.Instance.ArenaGrindModifiers.Value;
        long[] grindArray = (arenaConfig.Round == JackpotArenaUtilities.ROUND_PRELIMINARY) ? grindModifier.points_per_arena_preliminary : grindModifier.points_per_jackpot_arena;
        if (grindArray != null && arenaID >= 0 && arenaID < grindArray.Length)
        {
            prizes.Add(new ChooseArenaButtonModel.Prize { Type = JackpotArenaUtilities.ARENA_GRIND_POINTS, Value = grindArray[arenaID] });
        }
        return prizes;
    }

    public void TournamentDataChanged(TournamentData tournament)
    {
        // Nothing to match before the rounds are filled.
        if (Model.Rounds.Count == 0)
        {
            return;
        }

        bool change = false;

        foreach (List<ChooseArenaButtonModel> round in Model.Rounds.Values)
        {
            foreach (ChooseArenaButtonModel button in round)
            {
                if (button.TemplateId == tournament.TemplateID)
                {
                    button.PlayersSigned = tournament.PlayersSigned;
                    button.PlayersMax = tournament.PlayersMax;
                    // Prizes are built only once per button; later payout updates do not replace
                    // an existing list.
                    if (tournament.PrizesList != null)
                        if (button.Prizes == null)
                        {
                            button.Prizes = BuildPrizeList(button.TemplateId, tournament.PrizesList);
                            change = true;
                        }
                }

                // A button also matches by the tournament it is registered in, which may differ
                // from the template match above.
                if (button.RegisteredTournamentId == tournament.TournamentID)
                {
                    button.PlayersSigned = tournament.PlayersSigned;
                    button.PlayersMax = tournament.PlayersMax;
                    change = true;
                }

                if (change && Model.OnTournamentDataChanged != null)
                {
                    Model.OnTournamentDataChanged(button.TemplateId);
                }
            }
        }
    }


    public void TournamentsSignedOrStarted(List<int> ids)
    {
        foreach (List<ChooseArenaButtonModel> round in Model.Rounds.Values)
        {
            foreach (ChooseArenaButtonModel button in round)
            {
                // Every button is re-evaluated, so one that no longer has a registered tournament
                // is reset to unregistered.
                TournamentData thisTournament = Singleton<TournamentsManager>.Instance.GetFirstRegisteredTournamentData(button.TemplateId);
                if (thisTournament != null)
                {
                    button.Registered = true;
                    button.RegisteredTournamentId = thisTournament.TournamentID;
                    button.PlayersMax = thisTournament.PlayersMax;
                    button.PlayersSigned = thisTournament.PlayersSigned;

                    // Clamped to at least 1, so a registered button never shows 0 signed players.
                    button.PlayersSigned = Mathf.Max(1, thisTournament.PlayersSigned);
                }
                else
                {
                    button.Registered = false;
                    button.RegisteredTournamentId = 0;
                }

                if (Model.OnTournamentDataChanged != null)
                {
                    Model.OnTournamentDataChanged(button.TemplateId);
                }
            }
        }
    }

    /// <summary>
    /// round is used as an index into the arena's list, so each list must hold entries at the
    /// ROUND_PRELIMINARY and ROUND_JACKPOT positions.
    /// </summary>
    void RegisterToRound(string arenaType, int round, bool ticketEntry, bool freeEntry)
    {
        List<ChooseArenaButtonModel> roundsList;
        if (Model.Rounds.TryGetValue(arenaType, out roundsList))
        {
            int templateId = roundsList[round].TemplateId;
            // Chip buy-ins are checked against gamechips and any other buy-in type against gold.
            long balance = roundsList[round].BuyinType == JackpotArenaUtilities.GC ? Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value : Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.Value;

            // Free or ticket entries skip the balance check. Example: buy-in 500 with balance 300
            // opens the shop on the VIP category for gift-point buy-ins, or on the gamechips
            // category otherwise.
            if (!freeEntry && !ticketEntry && balance < roundsList[round].BuyinValue)
            {
                Singleton<ViewsManager>.Instance.ShowShopView("choose_arena", roundsList[round].BuyinType == JackpotArenaUtilities.GIFT_POINTS ? ShopModel.ShopCategory.VIP : ShopModel.ShopCategory.GAMECHIPS);
            }
            else
            {
                // The model is marked registered and the view refreshed before the server command
                // is sent.
                roundsList[round].Registered = true;
                roundsList[round].PlayersSigned = Mathf.Max(1, roundsList[round].PlayersSigned);

                if (Model.OnTournamentDataChanged != null)
                {
                    Model.OnTournamentDataChanged(roundsList[round].TemplateId);
                }

                Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendUserCommandMessage(freeEntry ? UserCommandType.UNLOCK_USER_TOURNAMENT_FREE_ENTRY : UserCommandType.UNLOCK_USER_TOURNAMENT, templateId);

                List<JackpotArenaConfig> configs;
                Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.JackpotArenaTypeConfig.TryGetValue(arenaType, out configs);

                JackpotArenaConfig config = configs[round];

                // The analytics source depends only on whether the dashboard is the current view.
                string source = (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD) ? "dashboard" : "table";

                Singleton<AnalyticsManager>.Instance.Send(Singleton<EFGamePreparation>.Instance.CreateJackpotArenaEvent(config, arenaType == JackpotArenaUtilities.BRONZE && freeEntry, arenaType == JackpotArenaUtilities.BRONZE && ticketEntry, ticketEntry, source));
            }
        }
    }

    public void RequestJackpotArenaBonusInfo()
    {
        long serverTime = TimeUtils.GetCurrentServerTime();
        // Example: last request at 100 sends nothing until server time exceeds 110.
        if (serverTime > _lastRefreshRequestTimestamp + REFRESH_FREQUENCY)
        {
            Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendJackpotArenaInfoGetUserCommand();
            _lastRefreshRequestTimestamp = serverTime;
        }
    }
}
