/*
 * Builds the social settings page with two action buttons, rate-us and contact, wired to the
 * social controller, and fills the other four anchors with disabled placeholders.
 */
using UnityEngine;

public class SettingsViewSocialPage : SettingViewPageBase<Model, SettingsViewSocialPageController<Model>>
	{
		#region Inspector Variables

		[SerializeField]
		private	Sprite						_rateUsIcon								= null;
		[SerializeField]
		private	Sprite						_joinFBIcon								= null;
		[SerializeField]
		private	Sprite						_youtubeIcon							= null;
		[SerializeField]
		private	Sprite						_forumIcon								= null;
		[SerializeField]
		private	Sprite						_contactIcon							= null;

		#endregion
		
		protected override void InitializeContent()
		{
			SettingButton button = Instantiate(_settingButtonPrefab, _anchor1);
			// Both working buttons start in ON state and pass false as the first Initialize
			// argument, like the logout and leave-table buttons elsewhere.
			button.Initialize(false, Controller.OnRateUsClick, _rateUsIcon, SettingButtonState.ON, "IDS_MOBILE_SETTINGS_SOCIAL_RATE_US");
			button = Instantiate(_settingButtonPrefab, _anchor2);
			button.Initialize(false, Controller.OnSupportClick, _contactIcon, SettingButtonState.ON, "IDS_MOBILE_SETTINGS_SOCIAL_CONTACT");
			button = Instantiate(_settingButtonPrefab, _anchor3);
			// Anchors three to six get placeholders with no handler, icon or text, in DISABLED
			// state.
			button.Initialize(false, null, null, SettingButtonState.DISABLED, string.Empty);
			button = Instantiate(_settingButtonPrefab, _anchor4);
			button.Initialize(false, null, null, SettingButtonState.DISABLED, string.Empty);
			button = Instantiate(_settingButtonPrefab, _anchor5);
			button.Initialize(false, null, null, SettingButtonState.DISABLED, string.Empty);
			button = Instantiate(_settingButtonPrefab, _anchor6);
			button.Initialize(false, null, null, SettingButtonState.DISABLED, string.Empty);
		}
	}
