/// <summary>
/// A player's tournament status, from pending through playing, busted, finished and paid back.
/// </summary>
public enum TournamentPlayerStatus
{
    NONE = 0,
    PENDING = 1,
    ACCEPTED = 2,
    REJECTED = 3,
    RESERVE = 4,
    PLAYING = 5,
    BUSTED = 6,
    FINISHED = 7,
    PAIDBACK = 8
}
