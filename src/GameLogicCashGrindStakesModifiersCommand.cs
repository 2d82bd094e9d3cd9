using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public static class GameLogicCashGrindStakesModifiersCommand
{
    public static void Execute(Connection connection, string command, string payload)
    {
        // The whole list is replaced, with null if the payload is "null".
        List<StakeModifier> modifiers = JsonConvert.DeserializeObject<List<StakeModifier>>(payload);

        Singleton<GrindManager>.Instance.GrindStakeModifiers = modifiers;
    }
}

public class StakeModifier
{
    public int bb_max;
    public int bb_min;
    public float modifier;
}
