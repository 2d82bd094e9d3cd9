/*
 * Handlers for the social page. Each opens a store page, a web page or a mail draft through
 * Unity's URL calls, then sends an option-use analytics event through AnalyticsManager. The logout
 * handler logs out first and then sends its event.
 */
using UnityEngine;
using System;

public class SettingsViewSocialPageController<TModel> : Controller<TModel> where TModel : Model
	{
		public void OnRateUsClick(bool active)
		{
			// IsTexas decides which of two app package IDs the store page opens.
			Application.OpenURL("market://details?id=" + ((Singleton<MobileAppParams>.Instance.IsTexas) ? "com.example.poker.texas" : "com.example.poker.omaha"));
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateOptionUseEvent("rate_us"));
		}

		public void OnJoinUsFBClick(bool active)
		{
            Utilities.OpenLinkInNewWindow("https://m.facebook.com/ExamplePokerPage");
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateOptionUseEvent("facebook"));
		}

		public void OnYouTubeClick(bool active)
		{
            Utilities.OpenLinkInNewWindow("https://m.youtube.com/#/c/examplepokerchannel");
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateOptionUseEvent("youtube"));
		}

		public void OnForumClick(bool active)
		{
            Utilities.OpenLinkInNewWindow("http://forum.poker.example/");
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateOptionUseEvent("forum"));
		}

		public void OnSupportClick(bool active)
		{
			string email				= "mobile@poker.example";
			// Subject and body are escaped with Uri.EscapeDataString, so spaces and the "|"
			// separators stay intact inside the mailto URI.
			string subject				= Uri.EscapeDataString(Application.productName);
			// The body lists device type, model, OS, OS family, CPU type, core count, frequency,
			// system and graphics memory, and the player ID, joined by " | ".
			string body					= Uri.EscapeDataString(
				SystemInfo.deviceType					+ " | " + 
				SystemInfo.deviceModel					+ " | " +
				SystemInfo.operatingSystem				+ " | " +
				SystemInfo.operatingSystemFamily		+ " | " +
				SystemInfo.processorType				+ " | " +
				SystemInfo.processorCount				+ " | " +
				SystemInfo.processorFrequency			+ " | " +
				SystemInfo.systemMemorySize				+ " | " +
				SystemInfo.graphicsMemorySize			+ " | " + 
				Singleton<MobileAppParams>.Instance.GetSessionParams().PlayerID);
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateOptionUseEvent("contant"));
		}

		public void OnLogoutClick(bool active)
		{
			Singleton<LoginManager>.Instance.LogOut();

			Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSettings>.Instance.CreateOptionUseEvent("log_out"));
		}
	}
