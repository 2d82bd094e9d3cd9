/*
 * Serializable data holder for per-user client preferences; its field initializers are the
 * defaults a new instance carries. ClientSettingsService builds new instances both to reset its
 * observable fields and to package the values it sends to the server.
 */
using System;

[Serializable]
public class ClientSettings
{
	public bool Deck4Color = true;
	public bool MuteSound;
	public bool MuteMusic;
	public bool AutoRebuy;
	public bool AutoTopUp;

	public bool AutoSwitch = true;
	public int TabLeftViewContent;
	public int TabRightViewContent;
	public bool AutoStakes = true;
	public int OpenTablesCount = 1;
	public int StakesHoldem = 2;
	public int StakesOmaha = 2;
    public bool HSMActive = true;
	public bool JackpotArenaFirstTimeShow;
	/// <summary>
	/// ClientSettingsService neither reads nor sets the tab fields, these arrays or
	/// JackpotArenaFirstTimeShow, so objects it sends keep these initial values.
	/// </summary>
	public int[] TabLeftActiveOptions = new int[0];
	public int[] TabRightActiveOptions = new int[0];
	public int TabLeftViewSize = 1;
	public int TabRightViewSize = 1;
    public int[] ActivatedOptions = new int[0];
	public bool LocalNotificationBonus = true;
	public bool LocalNotificationJackpotArena = true;
	public bool LocalNotificationMission = true;
	public bool LocalNotificationTournament = true;
	public bool Vibration = true;
	public bool OpenedJackpotArenaTutorial;
	public bool OpenedVIPTutorial;
	public bool OpenedGrindCollectionTutorial;
	public int BronzeArenaPlayedCount;
}
