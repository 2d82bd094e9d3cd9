/*
 * Placement, table, arena flag and buy-in used after a tournament loss.
 */
using Core.AssetLoaderSystem;
using Core.Views;

using Newtonsoft.Json;

using UnityEngine;
using Zenject;

public class TournamentLoseWindowModel : Model
{
    public int Placement;
    public string TableGID;
    public bool IsJackpotArena;
    public ulong BuyIn;
}
