/*
 * Replaces the grind manager's whole stake modifier list with the list parsed from the JSON
 * payload; each entry holds bb_min, bb_max and a modifier.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public static class GameLogicCashGrindStakesModifiersCommand
{
    public static void Execute(Connection connection, string command, string payload)
    {
        Singleton<GrindManager>.Instance.GrindStakeModifiers = JsonConvert.DeserializeObject<List<StakeModifier>>(payload);
    }
}

public class StakeModifier
{
    public int bb_max;
    public int bb_min;
    public float modifier;
}
