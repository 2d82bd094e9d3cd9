/*
 * Reads and writes device-local preferences and login data through Unity PlayerPrefs, one key per
 * property. Getters read straight from PlayerPrefs with a default when the key is missing. Every
 * setter writes and then calls PlayerPrefs.Save at once, so each change is flushed on its own.
 */
using UnityEngine;

public class LocalClientSettingsService : Singleton<LocalClientSettingsService>
{
	private const string MUTE_SOUND = "MUTE_SOUND";
	private const string MUTE_MUSIC = "MUTE_MUSIC";
	private const string IS_FIRST_RUN	= "IS_FIRST_RUN";
	private const string LAST_LOGIN_TYPE = "LAST_LOGIN_TYPE";
	private const string GARVOTIA_LOGIN = "GARVOTIA_LOGIN";
	private const string GARVOTIA_PASS = "GARVOTIA_PASS";
	private const string GUEST_LOGIN = "GUEST_LOGIN";
	private const string GUEST_PASS = "GUEST_PASS";
	private const string HIDE_GUEST = "HIDE_GUEST";

	private bool _firstRunChecked;

	public bool MuteSound
	{
		get { return PlayerPrefs.GetInt(MUTE_SOUND, 0) == 1; }
		set { SetAndSaveInt(MUTE_SOUND, value ? 1 : 0); }
	}

	public bool MuteMusic
	{
		get { return PlayerPrefs.GetInt(MUTE_MUSIC, 0) == 1; }
		set { SetAndSaveInt(MUTE_MUSIC, value ? 1 : 0); }
	}

	/// <summary>
	/// The first read in a process decides the answer: with no key it stores 1 and returns true,
	/// and with an existing key it overwrites it with 0 and returns false. Later reads return the
	/// stored value, so the answer holds for the session and the next launch sees false.
	/// </summary>
	public bool IsFirstRun
	{
		get
		{
			if (_firstRunChecked) return PlayerPrefs.GetInt(IS_FIRST_RUN) == 1;
			if (PlayerPrefs.HasKey(IS_FIRST_RUN))
			{
				_firstRunChecked = true;
				SetAndSaveInt(IS_FIRST_RUN, 0);
				return false;
			}
			_firstRunChecked = true;
			SetAndSaveInt(IS_FIRST_RUN, 1);
			return true;
		}
	}

	public LoginType LastLoginType
	{
		get { return (LoginType) PlayerPrefs.GetInt(LAST_LOGIN_TYPE, 0); }
		set { 
			// Any login type other than Guest also turns HideGuest on; logging in as Guest turns
			// it off.
			SetAndSaveInt(HIDE_GUEST, value != LoginType.Guest ? 1 : 0);
			SetAndSaveInt(LAST_LOGIN_TYPE, (int)value); 
		}
	}

	public bool HideGuest
	{
		get { return PlayerPrefs.GetInt(HIDE_GUEST, 0) == 1; }
		set { SetAndSaveInt(HIDE_GUEST, value ? 1 : 0); }
	}

	public string GarvotiaLogin
	{
		get { return PlayerPrefs.GetString(GARVOTIA_LOGIN, string.Empty); }
		set { SetAndSaveString(GARVOTIA_LOGIN, value); }
	}

	public string GarvotiaPass
	{
		get { return PlayerPrefs.GetString(GARVOTIA_PASS, string.Empty); }
		set { SetAndSaveString(GARVOTIA_PASS, value); }
	}

	public string GuestLogin
	{
		get { return PlayerPrefs.GetString(GUEST_LOGIN, string.Empty); }
		set { SetAndSaveString(GUEST_LOGIN, value); }
	}

	public string GuestPass
	{
		get { return PlayerPrefs.GetString(GUEST_PASS, string.Empty); }
		set { SetAndSaveString(GUEST_PASS, value); }
	}

	static void SetAndSaveInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	static void SetAndSaveString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}
}
