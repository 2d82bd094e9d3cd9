/// <summary>
/// Table settings flags: leave-next-hand availability, toggle and suspension, its chosen action,
/// and rebuy and HSM availability.
/// </summary>
public struct TableSettingsData
{
    public bool CanLeaveTableNextHand;
    public bool LeaveTableNextHandToggledOn;
    public bool LeaveTableNextHandSuspended;
    public LeaveTableActionType ActionType;
    public bool RebuyAvailable;
    public bool HSMAvailable;
}
