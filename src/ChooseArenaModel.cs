/*
 * Holds the choose-arena state shared by the controller and views: the rounds per arena and the
 * callbacks that trigger refreshes.
 */
using System.Collections.Generic;
using System;

public class ChooseArenaModel : Model
{
    public Action OnArenaBonusUpdated;
    public Action OnTicketsCountUpdate;
    public Action<int> OnTournamentDataChanged;
    public Action OnArenaInfoUpdated;

    /// <summary>
    /// Keyed by arena type. Each list is indexed by the round constants, preliminary and jackpot.
    /// </summary>
    public Dictionary<string, List<ChooseArenaButtonModel>> Rounds = new Dictionary<string, List<ChooseArenaButtonModel>>();
}
