using System;
using System.Collections.Generic;

/// <summary>
/// Progressive daily bonus: the week's prizes, the days claimed so far (an index into WeekPrizes)
/// and when the next bonus is ready.
/// </summary>
public class ProgressiveBonusModel : Model
{
    public ObservableField<bool> BonusReady = new ObservableField<bool>(false);
    public ObservableField<long> BonusReadyTimestamp = new ObservableField<long>(0);
    public ObservableField<int> DaysClaimed = new ObservableField<int>(0);
    public int CurrentLevel;
    public List<ProgressiveBonusPrizeModel> WeekPrizes = new List<ProgressiveBonusPrizeModel>();

    /// <summary>
    /// Raised each time a bonus status arrives from the server.
    /// </summary>
    public Action BonusStatusReady;
}
