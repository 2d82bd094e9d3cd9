using UnityEngine;

/// <summary>
/// Each toggle writes the client setting first and then sends an analytics event with the new
/// value.
/// </summary>
public class SettingsViewMainPageController<TModel> : Controller<TModel> where TModel : Model
    {
        /// <summary>
        /// When the user toggles the sound setting button, we want to change the setting value, but we also want to send an 
        /// event to Ensighten.
        /// </summary>
        /// <param name="active"> If toggled on, the game sound will be unmuted, or if toggled off, then game sound will be muted </param>
        public void OnSoundClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.MuteSound.Value = !active;
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("sound", active));
        }

        /// <summary>
        /// When the user toggles the music setting button, we want to change the setting value, but we also want to send an 
        /// event to Ensighten.
        /// </summary>
        /// <param name="active"> If toggled on, the game music will be unmuted, or if toggled off, then game music will be muted</param>
        public void OnMusicClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.MuteMusic.Value = !active;
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("music", active));
        }

        /// <summary>
        /// When the user toggles the 4 color deck for cards setting button, we want to change the setting value, but we also want to send an 
        /// event to Ensighten.
        /// </summary>
        /// <param name="active"> If toggled on, we update the card render to be 4 color, else we render in a 2 color deck </param>
        public void On4ColorDeckClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.Deck4Color.Value = active;
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("4_color_deck", active));
        }

        /// <summary>
        /// When the user toggles the auto switch table setting button, we want to change the setting value, but we also want to send an
        /// event to Ensighten. 
        /// </summary>
        /// <param name="active"> If toggled on, we want to switch to an auto switch table when we submit our hand</param>
        public void OnAutoSwitchClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.AutoSwitch.Value = active;
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("auto_switch", active));
        }

        /// <summary>
        /// When the user toggles the vibration setting button, we want to change the setting value, but we also want to send an 
        /// event to Ensighten.
        /// </summary>
        /// <param name="active"> If toggled on, we vibrate our mobile device when it is our turn to take an action </param>
        public void OnVibrationClick(bool active)
        {
            Singleton<ClientSettingsService>.Instance.Vibration.Value = active;
            Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateSettingChangeEvent("vibration", active));
        }

        /// <summary>
        /// When the user toggles the logout setting button, we want to log our user out.
        /// </summary>
        /// <param name="active"> This boolean does nothing for this handler </param>
        public void OnLogoutClick(bool active)
        {
            Singleton<LoginManager>.Instance.LogOut();
        }
    }
