/*
 * Holds the data for one arena choice: template, buy-in amount and type, prize list, and the
 * player's registration and seat counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseArenaButtonModel : Model
{
    public class Prize
    {
        public long Value;
        public string Type;
    }

    public int TemplateId;
    public long BuyinValue;
    public string BuyinType;
    public List<Prize> Prizes;

    public bool Registered;
    public int RegisteredTournamentId;
    public int PlayersSigned;
    public int PlayersMax;
}
