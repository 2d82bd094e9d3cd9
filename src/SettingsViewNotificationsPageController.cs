/*
 * Handlers for the notifications page toggles. Each one writes the toggle's new value straight
 * into the matching local notification flag on ClientSettingsService and, unlike the main page
 * handlers, sends no analytics event.
 */
using UnityEngine;
public class SettingsViewNotificationsPageController<TModel> : Controller<TModel> where TModel : Model
	{
        public void OnBonusClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.LocalNotificationBonus.Value = active;
        }

        public void OnJackpotArenaClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.LocalNotificationJackpotArena.Value = active;
        }


        public void OnMissionClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.LocalNotificationMission.Value = active;
        }

        public void OnTournamentClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.LocalNotificationTournament.Value = active;
        }
        
    }
