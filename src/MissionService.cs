/*
 * Sends mission actions to the server and turns mission configs from the server into the shared
 * mission models. Each client action is serialized to JSON and sent as a missions_request message;
 * abort and claim first send an analytics event built from the slot's current model. DownloadData
 * takes new configs and, if any mission id has no local model, posts them to the description
 * service and updates the models once the reply parses; otherwise it updates them at once.
 * UpdateMissions writes each slot's model, reports completions, schedules reminder notifications
 * and can request promotion status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class MissionService : Singleton<MissionService>
{
	const string SERVICE_URL = "https://poker-missions.example/missions/info";
	const string _platform = "unity3d_mobile";
	const string ONBOARDING_GROUP_TYPE = "onboarding";

	int _gameNumber;
	string _lang;
	/// <summary>
	/// Configs waiting for UpdateMissions, which reads them and sets this back to null at its end.
	/// </summary>
	MissionConfigList _configs;
	/// <summary>
	/// Handle of the pending description request, kept so the next DownloadData can abort it.
	/// </summary>
	Coroutine _request;

	/// <summary>
	/// Both values are only sent with the description request built in DownloadData.
	/// </summary>
	public void Init(int gameNumber, string localeChain)
	{
		_lang = localeChain;
		_gameNumber = gameNumber;
	}

	public void GetMissionInfo()
	{
		string strData = JsonConvert.SerializeObject(new
		{
			client_action = "info",
			platform = _platform
		});

		SendMissionRequest(strData);
	}

	public void MissionClientAction(string action)
	{
		string strData = JsonConvert.SerializeObject(new
		{
			client_action = "client_action",
			client_action_type = action
		});

		SendMissionRequest(strData);
	}

	public void AbortMission(int slotID)
	{
		// Expects a model in this slot; with none, reading its fields throws before the abort
		// message is sent.
		var missionModel = GetMissionInSlot(slotID);
		// Progress is sent as a whole percent; integer division truncates, so counter 3 of target
		// 8 reports 37. A zero target reports 0.
		var eventData = Singleton<EFBonus>.Instance.CreateMissionEvent("dismiss", missionModel.ID, missionModel.PrizeType, missionModel.PrizeValue, missionModel.Target > 0 ? missionModel.Counter * 100 / missionModel.Target : 0, missionModel.Target);
		Singleton<AnalyticsManager>.Instance.Send(eventData);

		var strData = JsonConvert.SerializeObject(
			new
			{
				client_action = "abort",
				platform = _platform,
				slot = slotID
			});
		SendMissionRequest(strData);
	}

	public void ClaimMissionPrize(int slotID)
	{
		var missionModel = GetMissionInSlot(slotID);
		// Any pending reward reminder is removed because the prize is being claimed; the claim
		// event reports progress 0.
		Singleton<MobileNotificationsManager>.Instance.RemoveLocalNotification("mission_reward_reminder");

		var eventData = Singleton<EFBonus>.Instance.CreateMissionEvent("claim", missionModel.ID, missionModel.PrizeType, missionModel.PrizeValue, 0, missionModel.Target);
		Singleton<AnalyticsManager>.Instance.Send(eventData);

		var strData = JsonConvert.SerializeObject(
			new
			{
				client_action = "claim",
				platform = _platform,
				slot = slotID
			});
		SendMissionRequest(strData);
	}

	/// <summary>
	/// Unlike abort and claim, this neither looks up the slot's model nor sends an analytics event.
	/// </summary>
	public void CancelFailedMission(int slotID)
	{
		var strData = JsonConvert.SerializeObject(
			 new
			 {
				 client_action = "cancel",
				 platform = _platform,
				 slot = slotID
			 });

		SendMissionRequest(strData);
	}

	/// <summary>
	/// All mission actions share the missions_request message type and differ only in their JSON
	/// payload.
	/// </summary>
	private void SendMissionRequest(string data)
	{
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendGameLogicMessage("missions_request", data);
	}

	/// <summary>
	/// Downloads data from service with retrieved configs.
	/// In case when missions are not changed - ignores request and updates model with missions configs.
	/// </summary>
	/// <param name="missions">Mission configs received from server</param>
	public void DownloadData(MissionConfigList missions)
	{
		// A pending request for earlier configs is aborted first, so only the request for these
		// configs stays pending.
		if (_request != null)
		{
			Singleton<RestApiRequest>.Instance.AbortRequest(_request);
			_request = null;
		}

		_configs = missions;

		bool needMissionDescriptionRequest = false;

		// Matches by id, not slot: a single config whose id has no local model, such as a new
		// mission replacing the old one in a slot, is enough to fetch descriptions for all
		// configs.
		foreach (var mission in _configs.missions)
		{
			var missionModel = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Find(x => x.ID == mission.id);
			if (missionModel == null)
			{
				needMissionDescriptionRequest = true;
				break;
			}
		}

		if (needMissionDescriptionRequest)
		{
			var strData = JsonConvert.SerializeObject(new MissionRequestJSON()
			{
				game_number = _gameNumber,
				language = _lang,
				platform = _platform,
				missions = _configs.missions
			});

			_request = Singleton<RestApiRequest>.Instance.RequestAsync(SERVICE_URL, strData, ParseReadyData);
		}
		else
		{
			// With every id already known, the descriptions held in the models stay as they are,
			// so null extra data is passed.
			UpdateMissions(null);
		}
	}

	/// <summary>
	/// Callback for the description request. Malformed JSON or an empty list returns false and
	/// leaves both the models and _configs untouched; only a non-empty list updates the models.
	/// </summary>
	private bool ParseReadyData(string result)
	{
		List<MissionExtraData> data = null;
		try
		{
			data = JsonConvert.DeserializeObject<List<MissionExtraData>>(result);
		}
		catch (Exception)
		{
			return false;
		}

		if (data == null || data.Count == 0)
		{
			return false;
		}

		UpdateMissions(data);
		return true;
	}

	private void UpdateMissions(List<MissionExtraData> extraData)
	{
		var promoRequestNeeded = false;

		Singleton<DashboardModelsContainer>.Instance.MissionsModel.AbortBlockTimestamp = _configs.abort_block_timestamp;

		foreach (var mission in _configs.missions)
		{
			// Looked up by slot here, while DownloadData matched by id, so a slot whose mission
			// changed keeps its model object and receives the new id below.
			var missionModel = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Find(x => x.Slot == mission.slot);
			// The notice reads the models' deadlines, so it is shown once this slot's model is updated.
			var oldMissionModel = missionModel == null ? null : new MissionModel { ID = missionModel.ID };

			if (missionModel == null)
			{
				missionModel = new MissionModel();
				missionModel.Slot = mission.slot;
			}
			else if (mission.target > 0 && mission.counter >= mission.target && missionModel.Counter < missionModel.Target)
			{
				// Reported only when an existing model's stored counter was below target and the
				// new counter reaches it, e.g. stored 7 of 8 then 8 of 8; a repeated 8 of 8 or a
				// new slot sends nothing.
				var eventData = Singleton<EFBonus>.Instance.CreateMissionEvent("complete", mission.id, mission.prize_type, mission.prize_value, mission.counter * 100 / mission.target, mission.target);
				Singleton<AnalyticsManager>.Instance.Send(eventData);
			}

			// Compared with the group the model had before it is overwritten below; promotion
			// status is requested once, after the loop, if any mission newly entered onboarding.
			if (!promoRequestNeeded && mission.group == ONBOARDING_GROUP_TYPE && missionModel.Group != ONBOARDING_GROUP_TYPE)
			{
				promoRequestNeeded = true;
			}

			missionModel.Counter = mission.counter;
			missionModel.Target = mission.target;
			missionModel.Group = mission.group;
			missionModel.PrizeType = mission.prize_type;
			missionModel.PrizeValue = mission.prize_value;
			missionModel.ID = mission.id;
			missionModel.DeadlineTimestamp = mission.deadline_timestamp;
			missionModel.VipPoints = mission.vip_points;
			// A mission is abortable only when the config's abortable is 0 and the model-wide
			// AbortMission flag is set.
			missionModel.Abortable = mission.abortable == 0 && Singleton<DashboardModelsContainer>.Instance.MissionsModel.AbortMission;

			//In restful mode we have extraData in response, no need to update it from local data
			if (extraData != null)
			{
				// Descriptions are matched by slot; a slot with no entry keeps its old
				// description.
				MissionExtraData data = extraData.Find(x => x.slot == missionModel.Slot);
				if (data != null)
				{
					missionModel.Description = data.description;
				}
			}

			UpdateMissionList(missionModel);
			ShowNotification(mission, oldMissionModel);
		}

		if (promoRequestNeeded)
		{
			Singleton<CrmService>.Instance.RequestPromotionStatus();
		}

		// With _configs nulled, calling UpdateMissions again without a new DownloadData would
		// throw on the first read.
		_configs = null;
	}

	private MissionModel GetMissionInSlot(int slotID)
	{
		return Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Find(x => x.Slot == slotID);
	}

	/// <summary>
	/// Updates info about missions in collection.
	/// Adds the mission if its slot is not in the list yet, otherwise replaces the existing entry.
	/// </summary>
	/// <param name="model">Mission model to store</param>
	private void UpdateMissionList(MissionModel model)
	{
		var modelIndex = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.FindIndex(x => x.Slot == model.Slot);
		if (modelIndex < 0)
		{
			Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Add(model);
		}
		else
		{
			Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.Update(modelIndex, model);
		}
	}

	/// <summary>
	/// Acts only when the slot already had a model and its mission id changed; a first fill or an
	/// update of the same mission schedules nothing.
	/// </summary>
	private void ShowNotification(MissionConfig newMissionConfig, MissionModel oldMissionModel)
	{

		if (oldMissionModel != null && newMissionConfig.id != oldMissionModel.ID)
		{
			if (newMissionConfig.counter > 0 && newMissionConfig.target > 0 && newMissionConfig.counter >= newMissionConfig.target)
			{
				long? scheduledTimestamp = Singleton<MobileNotificationsManager>.Instance.GetLocalNotificationTimestamp("mission_reward_reminder");
				// The reward reminder is scheduled when none is pending or this deadline is
				// earlier than the pending time, and is set to one reminder interval from now, not
				// to the deadline.
				if (!scheduledTimestamp.HasValue || newMissionConfig.deadline_timestamp < scheduledTimestamp)
				{
					Singleton<MobileNotificationsManager>.Instance.ScheduleLocalNotification("mission_reward_reminder", GetBonusTranslation(false), TimeUtils.GetTimestampNow() + MobileNotificationsManager.MISSION_REWARD_REMINDER_1H, LocalNotificationType.MISSION);
				}
			}

			//show notification only if mission is in the waiting block
			if (newMissionConfig.group == "waiting")
			{
				long? scheduledTimestamp = Singleton<MobileNotificationsManager>.Instance.GetLocalNotificationTimestamp("new_mission");
				long timeToNextMission = Singleton<DashboardModelsContainer>.Instance.MissionsModel.TimeLeftToNextMission;
				// The new-mission notice replaces a pending one only if it would fire sooner, e.g.
				// now+600 replaces a notice due at now+900.
				if (!scheduledTimestamp.HasValue || TimeUtils.GetTimestampNow() + timeToNextMission < scheduledTimestamp)
				{
					Singleton<MobileNotificationsManager>.Instance.ScheduleLocalNotification("new_mission", GetBonusTranslation(true), TimeUtils.GetTimestampNow() + timeToNextMission, LocalNotificationType.MISSION);
				}
			}
		}
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so any of the four keys, indices 0
	/// to 3, can be chosen.
	/// </summary>
	private static string GetBonusTranslation(bool newMission)
	{
		string[] bonusTranslations = {
				"IDS_MOBILE_MISSION_REWARD_NOTIFICATION_1",
				"IDS_MOBILE_MISSION_REWARD_NOTIFICATION_2",
				"IDS_MOBILE_MISSION_REWARD_NOTIFICATION_3",
				"IDS_MOBILE_MISSION_REWARD_NOTIFICATION_4"
		};

		string[] newMissionsTranslations = {
				"IDS_MOBILE_NEW_MISSION_NOTIFICATION_1",
				"IDS_MOBILE_NEW_MISSION_NOTIFICATION_2",
				"IDS_MOBILE_NEW_MISSION_NOTIFICATION_3",
				"IDS_MOBILE_NEW_MISSION_NOTIFICATION_4"
		};

		string textFormat;
		if (newMission)
		{
			textFormat = newMissionsTranslations[UnityEngine.Random.Range(0, newMissionsTranslations.Length)];
		}
		else
		{
			textFormat = bonusTranslations[UnityEngine.Random.Range(0, bonusTranslations.Length)];
		}
		return LocalizationManager.GetText(textFormat);
	}

	/// <summary>
	/// Field names become the JSON keys of the description request.
	/// </summary>
	class MissionRequestJSON
	{
		public int game_number;
		public string language;
		public string platform;
		public MissionConfig[] missions;
	}

	/// <summary>
	/// Reply entries are matched to mission models by slot.
	/// </summary>
	class MissionExtraData
	{
		public string title;
		public string description;
		public string icon;
		public string background;
		public string glow;
		public string id;
		public int slot;
	}
}
