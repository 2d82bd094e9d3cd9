/// <summary>
/// Tournament room, table and status; CanTakeSeat is true only while the status is PLAYING.
/// </summary>
public class HeroTournamentState
{
    public uint RoomNumber;
    public int TableNumber;
    public TournamentPlayerStatus Status;

    public bool CanTakeSeat()
    {
        return Status == TournamentPlayerStatus.PLAYING;
    }
}
