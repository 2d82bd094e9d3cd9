/*
 * Holds VIP state: the zero-based level, points toward the next level, the claim flag and
 * per-level bonus data, plus two callbacks that views subscribe to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VipProgramModel : Model
{
    public class LevelInfo
    {
        public long LevelBonus;
        public int HappyHoursPercent;
        public float DailyBonusFactor;
        public float MissionsFactor;
        public float GrindCaseFactor;
        public string FreeArenaName;
    }

    public int VipLevel;
    public int CurrentPoints;
    public int LevelPoints;
    public bool ClaimPrizes;
    public List<LevelInfo> LevelsInfo;

    public Action OnConfigReady;
    public Action OnDataChanged;
}
