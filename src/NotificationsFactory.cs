/*
 * Builds notification views from two prefabs. Each creator instantiates a copy, names it, starts
 * its lifetime, sets localized text and wires the join, reject or context callbacks. The
 * table-join variants share two private helpers, and the same join callback serves both the
 * dashboard and table contexts. Returned objects are not parented or registered here.
 */
using UnityEngine;

public class NotificationsFactory : Singleton<NotificationsFactory>
{
	[SerializeField] private SocialNotification _socialNotification;
	[SerializeField] private InfoNotification _infoNotification;

	public BaseNotification CreateBuddyJoinedCashTableNotification(string nick, int playerId, string stakes, System.Action joinAction)
	{
		// Friend joins always get a lifetime of 30 and no reject callback, so CloseAction is set
		// to null.
		return CreateJoinTableNotification(nick, playerId, stakes, joinAction, null, "buddy_joined_cash", "IDS_MOBILE_NOTIFICATION_FRIEND_JOIN_CASH", 30);
	}

	public BaseNotification CreateBuddyInvitedToTableNotification(int playerId, string stakes, uint lifetime, System.Action joinAction, System.Action rejectInvitation)
	{
		// Invitations pass an empty nick, and the caller chooses the lifetime.
		return CreateJoinTableNotification(string.Empty, playerId, stakes, joinAction, rejectInvitation, "invited_to_table", "IDS_MOBILE_NOTIFICATION_TABLE_INVITATION_MESSAGE", lifetime);
	}

	public BaseNotification CreateLonelyPlayerNotification(string stakes, uint lifetime, System.Action joinAction, System.Action rejectInvitation)
	{
		// Lonely-player and higher-stakes offers use the system helper, which sets no player id.
		return CreateSystemJoinTableNotification("lonely_player", "IDS_NOTIFICATION_LONELY_PLAYER_INVITATION", stakes, joinAction, rejectInvitation, lifetime);
	}

	public BaseNotification CreateHigherTableNotification(string stakes, uint lifetime, System.Action joinAction, System.Action rejectInvitation)
	{
		return CreateSystemJoinTableNotification("higher_stakes", "IDS_NOTIFICATION_HIGHER_STAKES", stakes, joinAction, rejectInvitation, lifetime);
	}

	public BaseNotification CreateInvitedToBuddiesNotification(string nick, int playerId, System.Action joinAction)
	{
		SocialNotification btn = Instantiate(_socialNotification);
		btn.NotificationName = "invited_to_buddies";
		// Fixed lifetime of 30. The third text argument is empty because there are no stakes, and
		// no CloseAction is set.
		btn.SetLifeTime(30);
		btn.SetText(nick, "IDS_MOBILE_NOTIFICATION_FRIEND_INVITE", string.Empty);
		btn.SetPlayerId(playerId);
		btn.DashboardAction = joinAction;
		btn.TableAction = joinAction;

		return btn;
	}

#region Social
	private SocialNotification CreateJoinTableNotification(string nick, int playerId, string stakes, System.Action joinAction, System.Action rejectInvitation, string notificationName, string descriptionIds, uint lifetime)
	{
		SocialNotification btn = Instantiate(_socialNotification);
		btn.NotificationName = notificationName;
		btn.SetLifeTime(lifetime);
		// Stakes are wrapped in rich-text bold and colour tags before being passed as the third
		// text argument.
		btn.SetText(nick, descriptionIds, "<b><color=#D3F8FFFF>" + stakes + "</color></b>");
		btn.SetPlayerId(playerId);
		btn.DashboardAction = joinAction;
		btn.TableAction = joinAction;
		btn.CloseAction = rejectInvitation;

		return btn;
	}

	private SocialNotification CreateSystemJoinTableNotification(string name, string descriptionIds, string stakes, System.Action joinAction, System.Action rejectInvitation, uint lifetime)
	{
		SocialNotification btn = Instantiate(_socialNotification);
		btn.NotificationName = name;
		btn.SetLifeTime(lifetime);
		btn.SetText(string.Empty, descriptionIds, "<b><color=#D3F8FFFF>" + stakes + "</color></b>");
		btn.DashboardAction = joinAction;
		btn.TableAction = joinAction;
		btn.CloseAction = rejectInvitation;

		return btn;
	}
#endregion

#region Info
	public InfoNotification CreateInfoNotification(string name, string descriptionIds, System.Action tableAction, System.Action dashboardAction, uint lifeTime = 0)
	{
		InfoNotification btn = Instantiate(_infoNotification);
		btn.NotificationName = name;
		// With the default lifetime of 0, the deadline equals the current server time, so the
		// first timer update closes the notification.
		btn.SetLifeTime(lifeTime);
		btn.SetText(descriptionIds);
		// Unlike the social helpers, table and dashboard get separate callbacks, and
		// InfoNotification picks one by the current context.
		btn.TableAction = tableAction;
		btn.DashboardAction = dashboardAction;

		return btn;
	}
#endregion

}
