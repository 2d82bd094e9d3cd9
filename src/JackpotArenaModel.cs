using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Jackpot arena configs from the server. JackpotArenaTypes lists the arena types cheapest first
/// (bronze, silver, golden); JackpotArenaTypeConfig holds each type's rounds, indexed by
/// JackpotArenaUtilities.ROUND_PRELIMINARY and ROUND_JACKPOT; JackpotArenaBonusTypeConfig holds the
/// time of each type's next free entry.
/// </summary>
public class JackpotArenaModel : Model
{
    public List<string> JackpotArenaTypes = new List<string>();
    public Dictionary<string, List<JackpotArenaConfig>> JackpotArenaTypeConfig = new Dictionary<string, List<JackpotArenaConfig>>();
    public Dictionary<string, long> JackpotArenaBonusTypeConfig = new Dictionary<string, long>();

    /// <summary>
    /// Null when no arena round has this tournament template.
    /// </summary>
    public JackpotArenaConfig GetJackpotArenaConfig(int templateId)
    {
        foreach (List<JackpotArenaConfig> configs in JackpotArenaTypeConfig.Values)
        {
            if (configs == null)
            {
                continue;
            }

            foreach (JackpotArenaConfig config in configs)
            {
                if (config != null && config.TemplateId == templateId)
                {
                    return config;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Template ids of the arena type's rounds in round order, or null for an unknown type.
    /// </summary>
    public List<int> GetTemplateIDList(string arenaType)
    {
        List<JackpotArenaConfig> configs;
        if (arenaType == null || !JackpotArenaTypeConfig.TryGetValue(arenaType, out configs) || configs == null)
        {
            return null;
        }

        return configs.Where(x => x != null).OrderBy(x => x.Round).Select(x => x.TemplateId).ToList();
    }

    /// <summary>
    /// The active arenas of the same round and buy-in currency as the given template that cost
    /// less than it and that the balance pays for ("gc" buy-ins from gamechips, others from
    /// gold), cheapest first. Empty for an unknown template.
    /// </summary>
    public List<JackpotArenaConfig> GetAvailableArenaList(int templateId, long gamechips, long gold)
    {
        List<JackpotArenaConfig> available = new List<JackpotArenaConfig>();
        JackpotArenaConfig current = GetJackpotArenaConfig(templateId);
        if (current == null)
        {
            return available;
        }

        long balance = current.BuyinType == JackpotArenaUtilities.GC ? gamechips : gold;
        foreach (List<JackpotArenaConfig> configs in JackpotArenaTypeConfig.Values)
        {
            if (configs == null)
            {
                continue;
            }

            available.AddRange(configs.Where(x => x != null && x.IsActive && x.TemplateId != templateId
                && x.Round == current.Round && x.BuyinType == current.BuyinType
                && x.BuyinValue < current.BuyinValue && x.BuyinValue <= balance));
        }

        return available.OrderBy(x => x.BuyinValue).ToList();
    }

    /// <summary>
    /// Index in JackpotArenaTypes of the arena a play starts with: the cheapest type that has an
    /// active round, else the first type; -1 while no types are known.
    /// </summary>
    public int GetStartArenaType()
    {
        for (int i = 0; i < JackpotArenaTypes.Count; i++)
        {
            List<JackpotArenaConfig> configs;
            if (JackpotArenaTypeConfig.TryGetValue(JackpotArenaTypes[i], out configs) && configs != null && configs.Any(x => x != null && x.IsActive))
            {
                return i;
            }
        }

        return JackpotArenaTypes.Count > 0 ? 0 : -1;
    }
}
