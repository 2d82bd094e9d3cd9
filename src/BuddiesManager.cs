/*
 * Keeps the buddy list and the buddies' cash and tournament tables as observable lists, plus a
 * game number set by Initialize. It also tests whether a player ID belongs to a buddy. The two
 * table classes below are plain data holders filled through their constructors.
 */
using UnityEngine;

public class BuddiesManager : Singleton<BuddiesManager>
{
	public int GameNumber;
    public ObservableList<Buddy> BuddiesList = new ObservableList<Buddy>();
	public ObservableList<BuddyTableInfoCash> CashTableList = new ObservableList<BuddyTableInfoCash>();
	public ObservableList<BuddyTableInfoTournament> TournamentTableList = new ObservableList<BuddyTableInfoTournament>();

    public void Initialize(int gameNumber)
    {
		GameNumber = gameNumber;
    }

	public bool IsOurFriend(int playerID)
	{
		// Linear search by ID. Duplicates don't matter, since only presence is checked.
		Buddy buddy = BuddiesList.Find(x => x.ID == playerID);
		return buddy != null;
	}
}

public class BuddyTableInfoCash
{
	public string GID;
	public string GameType;
	public int SmallBlind;
	public int BigBlind;

	public BuddyTableInfoCash(string gid, string gameType, int smallBlind, int bigBlind)
	{
		GID = gid;
		GameType = gameType;
		SmallBlind = smallBlind;
		BigBlind = bigBlind;
	}
}

public class BuddyTableInfoTournament
{
	public string GID;
	public int Room;
	public int TemplateID;
	public string TournamentName;

	public BuddyTableInfoTournament(string gid, int room, int templateID, string tournamentName)
	{
		GID = gid;
		Room = room;
		TemplateID = templateID;
		TournamentName = tournamentName;
	}
}
