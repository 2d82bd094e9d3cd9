/*
 * State for the rebuy window: price, stacks, allowed actions as bits indexed by action type, blind
 * level, break time, and an observable balance that drives button visibility.
 */
using UnityEngine;

using Core.Views;

public class RebuyWindowModel : Model
{
    public ObservableField<long> OurMoney = new ObservableField<long>(0);
    public string TableGID;
    public int TournamentID;
    public long Rebuy;
    public int StackRebuy;
    public int StackAddon;
    public BitArray32 TableActionButtons;
    public BlindsLevelType BlindsType;
    public long BreakTimeLeft;
}
