/// <summary>
/// Mirrors the server-stored client settings as observable fields, one per setting, and keeps the
/// server in step with them. Initialize loads the ClientSettings defaults and then forces sound on
/// and music off. RequestSettings asks the server over the virtual lobby connection for the stored
/// settings. InitializeSettings applies settings it is given and, on its first call only, binds a
/// listener to every field, so each later change rebuilds a full ClientSettings and sends it back.
/// Values are applied before listeners are bound, so the first load is not echoed back as a save.
/// </summary>
public class ClientSettingsService : Singleton<ClientSettingsService> {
    /// <summary>
    /// Set after the first InitializeSettings call and guards BindListeners, so each field gets its
    /// listener once rather than one more per reply.
    /// </summary>
    bool _initializedFromServer;

    //Left tab settings
    public ObservableField<bool> MuteSound = new ObservableField<bool>();
    public ObservableField<bool> MuteMusic = new ObservableField<bool>();
    public ObservableField<bool> Deck4Color = new ObservableField<bool>();
    public ObservableField<bool> AutoSwitch = new ObservableField<bool>();
    public ObservableField<bool> AutoStakes = new ObservableField<bool>();
    public ObservableField<bool> AutoTopUp = new ObservableField<bool>();
    public ObservableField<bool> AutoRebuy = new ObservableField<bool>();
    //Right tab settings
    public ObservableField<int> OpenTablesCount = new ObservableField<int>(1);
    public ObservableField<int> StakesHoldem = new ObservableField<int>();
    public ObservableField<int> StakesOmaha = new ObservableField<int>();
    public ObservableField<bool> HSMActive = new ObservableField<bool>();
	//Notifications
	public ObservableField<bool> LocalNotificationBonus = new ObservableField<bool>();
	public ObservableField<bool> LocalNotificationJackpotArena = new ObservableField<bool>();
	public ObservableField<bool> LocalNotificationMission = new ObservableField<bool>();
	public ObservableField<bool> LocalNotificationTournament = new ObservableField<bool>();
	//Vibration 
	public ObservableField<bool> Vibration = new ObservableField<bool>();
	//Tutorial pages shown
	public ObservableField<bool> OpenedJackpotArenaTutorial = new ObservableField<bool>();
	public ObservableField<bool> OpenedVIPTutorial = new ObservableField<bool>();
	public ObservableField<bool> OpenedGrindCollectionTutorial = new ObservableField<bool>();
	//Bronze played times count (for Gift machine)
	public ObservableField<int> BronzeArenaPlayedCount = new ObservableField<int>();

	/// <summary>
	/// Resets every mirrored field to the ClientSettings defaults, such as Deck4Color true and
	/// OpenTablesCount 1, before any server values arrive.
	/// </summary>
	public void Initialize()
	{
		SetSettings(new ClientSettings());
		//Reset settings before initializing from server.
		MuteSound.Value = false;
		// Overrides the class default of false, so music stays muted until settings from the
		// server replace it.
		MuteMusic.Value = true;
	}

    /// <summary>
    /// Only sends the request; applying settings and starting saves happens in InitializeSettings,
    /// which this class never calls itself.
    /// </summary>
    public void RequestSettings() {
		string type;
		string message;
		GameLogicClientSettingsCommand.FormatGetSettings(out type, out message);
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage(type, message);
	}

    /// <summary>
    /// The order matters: if listeners were bound before SetSettings, loading the server values
    /// would immediately send them back.
    /// </summary>
    public void InitializeSettings(ClientSettings settings) {
		SetSettings(settings);

		if (!_initializedFromServer) {
			BindListeners();
			_initializedFromServer = true;
		}
	}

	/// <summary>
	/// Copies each mirrored value from the given object into its observable field; a null argument
	/// throws on the first read. ClientSettings fields without an observable counterpart are
	/// ignored.
	/// </summary>
	public void SetSettings(ClientSettings settings) {
		//Left tab settings
		MuteSound.Value = settings.MuteSound;
		MuteMusic.Value = settings.MuteMusic;
		Deck4Color.Value = settings.Deck4Color;
        AutoSwitch.Value = settings.AutoSwitch;
		AutoStakes.Value = settings.AutoStakes;
		AutoTopUp.Value = settings.AutoTopUp;
		AutoRebuy.Value = settings.AutoRebuy;
		//Right tab settings
		OpenTablesCount.Value = settings.OpenTablesCount;
		StakesHoldem.Value = settings.StakesHoldem;
		StakesOmaha.Value = settings.StakesOmaha;
		HSMActive.Value = settings.HSMActive;
		//Notifications
		LocalNotificationBonus.Value = settings.LocalNotificationBonus;
		LocalNotificationJackpotArena.Value = settings.LocalNotificationJackpotArena;
		LocalNotificationMission.Value = settings.LocalNotificationMission;
		LocalNotificationTournament.Value = settings.LocalNotificationTournament;
		//Vibration
		Vibration.Value = settings.Vibration;
		//Tutorial pages shown
		OpenedJackpotArenaTutorial.Value = settings.OpenedJackpotArenaTutorial;
		OpenedVIPTutorial.Value = settings.OpenedVIPTutorial;
		OpenedGrindCollectionTutorial.Value = settings.OpenedGrindCollectionTutorial;
		//Bronze played times count
		BronzeArenaPlayedCount.Value = settings.BronzeArenaPlayedCount;
    }

	/// <summary>
	/// Every listener ignores the new value and calls StoreSettings, so a change to any one field
	/// sends the complete settings.
	/// </summary>
	void BindListeners() {
		//Left tab settings
		MuteSound.AddListener(value => StoreSettings());
		MuteMusic.AddListener(value => StoreSettings());
		Deck4Color.AddListener(value => StoreSettings());
		AutoSwitch.AddListener(value => StoreSettings());
		AutoStakes.AddListener(value => StoreSettings());
		AutoTopUp.AddListener(value => StoreSettings());
		AutoRebuy.AddListener(value => StoreSettings());
		//Right tab settings
		OpenTablesCount.AddListener(value => StoreSettings());
		StakesHoldem.AddListener(value => StoreSettings());
		StakesOmaha.AddListener(value => StoreSettings());
		HSMActive.AddListener(value => StoreSettings());
		//Notifications
		LocalNotificationBonus.AddListener(value => StoreSettings());
		LocalNotificationJackpotArena.AddListener(value => StoreSettings());
		LocalNotificationMission.AddListener(value => StoreSettings());
		LocalNotificationTournament.AddListener(value => StoreSettings());
		//Vibration
		Vibration.AddListener(value => StoreSettings());
		//Tutorial pages shown
		OpenedGrindCollectionTutorial.AddListener(value => StoreSettings());
		OpenedVIPTutorial.AddListener(value => StoreSettings());
		OpenedJackpotArenaTutorial.AddListener(value => StoreSettings());
		//Bronze played times count
		BronzeArenaPlayedCount.AddListener(value => StoreSettings());
    }

	/// <summary>
	/// Builds a complete snapshot from the current observable values instead of sending only the
	/// changed field; settings not mirrored here go out with their class defaults.
	/// </summary>
	void StoreSettings() {
		var settings = new ClientSettings() {
			//Left tab settings
			MuteSound = MuteSound.Value,
			MuteMusic = MuteMusic.Value,
			Deck4Color = Deck4Color.Value,
			AutoSwitch=AutoSwitch.Value,
			AutoStakes = AutoStakes.Value,
			AutoTopUp = AutoTopUp.Value,
			AutoRebuy = AutoRebuy.Value,
			//Right tab settings
			OpenTablesCount = OpenTablesCount.Value,
			StakesHoldem = StakesHoldem.Value,
			StakesOmaha = StakesOmaha.Value,
			HSMActive = HSMActive.Value,
			//Notifications
			LocalNotificationBonus = LocalNotificationBonus.Value,
			LocalNotificationJackpotArena = LocalNotificationJackpotArena.Value,
			LocalNotificationMission = LocalNotificationMission.Value,
			LocalNotificationTournament = LocalNotificationTournament.Value,
			//Vibration
			Vibration = Vibration.Value,
			//Page tutorial shown
			OpenedJackpotArenaTutorial = OpenedJackpotArenaTutorial.Value,
			OpenedVIPTutorial = OpenedVIPTutorial.Value,
			OpenedGrindCollectionTutorial = OpenedGrindCollectionTutorial.Value,
			//Bronze played times count
			BronzeArenaPlayedCount = BronzeArenaPlayedCount.Value
	    };
		string type;
		string message;
		GameLogicClientSettingsCommand.FormatSetSettings(settings, out type, out message);
		// The null-conditional skips sending when there is no lobby connection, and nothing is
		// queued; the change reaches the server only in the full snapshot sent by a later change.
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection?.SendGameLogicMessage(type, message);
    }
}
