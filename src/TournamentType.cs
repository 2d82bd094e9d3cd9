/// <summary>
/// Tournament formats such as swiss, knockout, freezeout, rebuys and shootout.
/// </summary>
public enum TournamentType
{
    NONE = 0,
    SWISS = 1,
    KNOCKOUT = 2,
    ROUNDROBIN = 3,
    FREEZEOUT = 4,
    REBUYS = 5,
    SHOOTOUT = 6
}
