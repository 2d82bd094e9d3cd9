/*
 * Builds the notifications settings page: four toggles for local bonus, jackpot arena, mission and
 * tournament notifications. Each starts from its ClientSettingsService flag and is wired to the
 * controller handler that writes the flag back.
 */
using UnityEngine;

public class SettingsViewNotificationsPage : SettingViewPageBase<Model, SettingsViewNotificationsPageController<Model>>
	{
		#region Inspector Variables

		[SerializeField]
		private	Sprite						_bonusIcon								= null;
		[SerializeField]
		private	Sprite						_jackpotArenaIcon						= null;
		[SerializeField]
		private	Sprite						_missionIcon							= null;
		[SerializeField]
		private	Sprite						_tournamentIcon							= null;

		#endregion
		
		protected override void InitializeContent()
		{
			SettingButton button = Instantiate(_settingButtonPrefab, _anchor1);
			// A true flag shows ON and false shows OFF; the controller stores the new toggle value
			// as it is.
			button.Initialize(true, Controller.OnBonusClick, _bonusIcon, Singleton<ClientSettingsService>.Instance.LocalNotificationBonus.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_NOTIFICATIONS_BONUS");

			button = Instantiate(_settingButtonPrefab, _anchor2);
			button.Initialize(true, Controller.OnJackpotArenaClick, _jackpotArenaIcon, Singleton<ClientSettingsService>.Instance.LocalNotificationJackpotArena.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_NOTIFICATIONS_JACKPOT_ARENA");

			button = Instantiate(_settingButtonPrefab, _anchor3);
			button.Initialize(true, Controller.OnMissionClick, _missionIcon, Singleton<ClientSettingsService>.Instance.LocalNotificationMission.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_NOTIFICATIONS_MISSION");

			button = Instantiate(_settingButtonPrefab, _anchor4);
			button.Initialize(true, Controller.OnTournamentClick, _tournamentIcon, Singleton<ClientSettingsService>.Instance.LocalNotificationTournament.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_NOTIFICATIONS_TOURNAMENT");

			button = Instantiate(_settingButtonPrefab, _anchor5);
			// The fifth and sixth anchors get blank placeholder buttons with no handler, no icon,
			// empty text and DISABLED state, so all six slots are filled.
			button.Initialize(false, null, null, SettingButtonState.DISABLED, string.Empty);

			button = Instantiate(_settingButtonPrefab, _anchor6);
			button.Initialize(false, null, null, SettingButtonState.DISABLED, string.Empty);
		}
	}
