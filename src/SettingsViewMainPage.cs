/*
 * Builds the main settings page: five toggles for sound, music, four-colour deck, auto-switch and
 * vibration, plus a logout button, one on each anchor. Each toggle starts from the current
 * ClientSettingsService value and sends changes to the matching controller handler.
 */
using UnityEngine;

public class SettingsViewMainPage : SettingViewPageBase<Model, SettingsViewMainPageController<Model>>
	{
		#region Inspector Variables

		[SerializeField]
		private	Sprite						_soundIcon								= null;
		[SerializeField]
		private	Sprite						_musicIcon								= null;
		[SerializeField]
		private	Sprite						_Color4DeckIcon							= null;
		[SerializeField]
		private	Sprite						_autoswitchIcon							= null;
		[SerializeField]
		private	Sprite						_vibrationIcon							= null;
		[SerializeField]
		private	Sprite						_logoutIcon								= null;

		#endregion
		
		protected override void InitializeContent()
		{
			SettingButton button = Instantiate(_settingButtonPrefab, _anchor1);
			// Sound and music are stored as mute flags, so their state is inverted: MuteSound true
			// shows OFF and false shows ON.
			button.Initialize(true, Controller.OnSoundClick, _soundIcon, Singleton<ClientSettingsService>.Instance.MuteSound.Value ? SettingButtonState.OFF : SettingButtonState.ON, "IDS_MOBILE_SETTINGS_MAIN_SOUND");

			button = Instantiate(_settingButtonPrefab, _anchor2);
			button.Initialize(true, Controller.OnMusicClick, _musicIcon, Singleton<ClientSettingsService>.Instance.MuteMusic.Value ? SettingButtonState.OFF : SettingButtonState.ON, "IDS_MOBILE_SETTINGS_MAIN_MUSIC");

			button = Instantiate(_settingButtonPrefab, _anchor3);
			// The remaining toggles map their setting directly, with true shown as ON.
			button.Initialize(true, Controller.On4ColorDeckClick, _Color4DeckIcon, Singleton<ClientSettingsService>.Instance.Deck4Color.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_MAIN_4_COLOR_DECK");

			button = Instantiate(_settingButtonPrefab, _anchor4);
			button.Initialize(true, Controller.OnAutoSwitchClick, _autoswitchIcon, Singleton<ClientSettingsService>.Instance.AutoSwitch.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_MAIN_AUTOSWITCH");

			button = Instantiate(_settingButtonPrefab, _anchor5);
			button.Initialize(true, Controller.OnVibrationClick, _vibrationIcon, Singleton<ClientSettingsService>.Instance.Vibration.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_MAIN_VIBRATION");

			button = Instantiate(_settingButtonPrefab, _anchor6);
			// After a guest login the last button is labelled as connect-account, otherwise as
			// logout; both labels call OnLogoutClick.
			string logoutButtonText = Singleton<LocalClientSettingsService>.Instance.LastLoginType == LoginType.Guest ? "IDS_MOBILE_SETTINGS_CONNECT_ACCOUNT" : "IDS_MOBILE_SETTINGS_SOCIAL_LOGOUT";
			button.Initialize(false, Controller.OnLogoutClick, _logoutIcon, SettingButtonState.ON, logoutButtonText);
		}
	}
