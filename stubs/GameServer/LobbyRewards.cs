// Stand-in for the game server: the bonuses it pushes as IGM_BONUS_RECEIVED (type string, int64 value) from the
// player's LobbyPlayer state: the answer to the lobby's EUCMD_CHECK_FOR_REINCARNATION_BONUS (which the client sends
// below 500 chips: a new account's one start bonus, then reincarnation bonuses) and to a table's
// EUCMD_HAND_STRENGTH_METER_BONUS_INFO_GET (the meter's free trial: its status as the value).
using System;

public static class LobbyRewards
{
	public const int HandStrengthMeterBonusInfoGet = (int)UserCommandType.EUCMD_HAND_STRENGTH_METER_BONUS_INFO_GET;

	/// <summary>Below this many chips (the client's own check) the player is topped up.</summary>
	public const long ReincarnationThreshold = 500;
	public const long ReincarnationBonus = 1000;

	/// <summary>How long the meter's free trial lasts from its first award.</summary>
	public const long HandStrengthMeterTrialSeconds = 7 * 86400;

	// The client's HandStrengthMeterBonusStatusType values.
	private const int HsmAwardedFirstTime = 1;
	private const int HsmAwarded = 2;
	private const int HsmNotEligibleFirstTime = 3;
	private const int HsmNotEligible = 4;

	/// <summary>Below the threshold: the start chips once (a new account's start bonus), later the reincarnation bonus.</summary>
	public static void CheckForReincarnationBonus(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		string type = null;
		long credited = 0;
		lock (LobbyState.SyncRoot)
		{
			lock (AccountStore.SyncRoot)
			{
				if (session.Account.Chips < ReincarnationThreshold)
				{
					type = player.StartBonusGiven ? "reincarnation" : "start";
					credited = player.StartBonusGiven ? ReincarnationBonus : AccountStore.StartChips;
					player.StartBonusGiven = true;
					session.Account.Chips += credited;
				}
			}
		}
		if (type != null)
		{
			SendBonus(session, type, credited);
			LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
		}
	}

	/// <summary>The free trial starts at the first ask; when it has run out, the first answer after says so once.</summary>
	public static void SendHandStrengthMeterBonus(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		int status;
		lock (LobbyState.SyncRoot)
		{
			if (player.HsmTrialStart == 0)
			{
				player.HsmTrialStart = now;
				status = HsmAwardedFirstTime;
			}
			else if (now < player.HsmTrialStart + HandStrengthMeterTrialSeconds)
			{
				status = HsmAwarded;
			}
			else
			{
				status = player.HsmTrialEndTold ? HsmNotEligible : HsmNotEligibleFirstTime;
				player.HsmTrialEndTold = true;
			}
		}
		SendBonus(session, "hand_strength_meter/free", status);
	}

	private static void SendBonus(TcpSession session, string type, long value)
	{
		session.Send(TcpWire.Build(MessageType.IGM_BONUS_RECEIVED, w =>
		{
			w.WriteUtf(type);
			w.Write(value);
		}));
	}
}
