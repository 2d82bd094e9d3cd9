/*
 * Reacts to bonus messages by bonus type, and asks the server for a reincarnation bonus when the
 * player's chips are low. Initialize only sends that check. The answer arrives later as a
 * BonusInfo passed to HandleBonus, which shows a dialog or a notification depending on the type.
 * Unknown types are ignored.
 */
using System;

public class BonusManager : Singleton<BonusManager>
{
	public void Initialize()
	{
		SendReincarnationBonusRequest();
	}

	public void SendReincarnationBonusRequest()
	{
		// Sends the check only below 500 chips; at 500 or more nothing is sent.
		if (Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value < 500)
		{
			Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_CHECK_FOR_REINCARNATION_BONUS, 0);
		}
	}

	public void HandleBonus(BonusInfo bonusInfo)
	{
		switch (bonusInfo.Type)
		{
			case "reincarnation":
				{
					if (bonusInfo.Value > 0)
					{
						Singleton<WindowsManager>.Instance.ShowWindow(Singleton<WindowViewFactory>.Instance.CreateMessageDialogWindow(LocalizationManager.GetText("IDS_CHEER_UP"),
							DialogType.DLG_INFO, false, Constants.CONTEXT_DASHBOARD));
					}
				}
				break;
			
			case "start":
			{
				Singleton<WindowsManager>.Instance.ShowWindow(Singleton<WindowViewFactory>.Instance.CreateMessageDialogWindow(LocalizationManager.GetText("IDS_CHEER_UP"),
								DialogType.DLG_INFO, false, Constants.CONTEXT_DASHBOARD));
				
			}
			break;
			
			case "hand_strength_meter/free":
			{
				// Value is converted to int before the enum cast. The status is stored on the
				// model whatever it is, but only two statuses also add a notification.
				HandStrengthMeterBonusStatusType HSMBonusStatus = (HandStrengthMeterBonusStatusType) (int)bonusInfo.Value;
				HandStrengthMeterModel.HandStrengthMeterBonusStatusType = HSMBonusStatus;

				if( HSMBonusStatus == HandStrengthMeterBonusStatusType.AWARDED_FIRST_TIME)
				{
					Singleton<NotificationsManager>.Instance.AddNotification( Singleton<NotificationsFactory>.Instance.CreateInfoNotification("hsm_free", "IDS_HSM_INTRODUCTION_BODY_BOTTOM", Singleton<ViewsManager>.Instance.ShowSettingsView, null, 10));
				}
				else if( HSMBonusStatus == HandStrengthMeterBonusStatusType.NOT_ELIGIBLE_FIRST_TIME)
				{
					Singleton<NotificationsManager>.Instance.AddNotification( Singleton<NotificationsFactory>.Instance.CreateInfoNotification("hsm_end_free", "IDS_HSM_END_FREE", null, null, 10));
				}
			}
			break;
		}
	}
}
