/*
 * Prize data for a jackpot arena window; MaxPrize scans PrizesList and returns the largest entry,
 * or Int64.MinValue when the list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JackpotArenaPrizeWindowModel : Model
{
    public string TableGID;
    public int TemplateID;
    public long PotTotal;
    public List<long> PrizesList;

    public long MaxPrize()
    {
        long max = Int64.MinValue;
        foreach (var prize in PrizesList)
        {
            if (prize > max)
            {
                max = prize;
            }
        }

        return max;
    }
}
