// Stand-in for the game server: one seat of a table (TableGame): who sits there (a player's table
// connection, or a stand-in opponent), the stack, the chips bet in the hand, the last action and the
// cards. Change fields under the table's lock.
using System;
using System.Collections.Generic;
using System.IO;

public class TableSeat
{
	// The client's SeatStatusType and GameActionType values.
	public const int StatusSittingDown = 3;
	public const int StatusActive = 4;
	public const int StatusSitOut = 5;
	public const int ActionNone = 11;

	public int Index;
	public int PlayerId;
	public string Nick;
	public Account Account;
	/// <summary>The player's table connection; null for a stand-in opponent or a player who left.</summary>
	public TcpSession Session;
	public long Stack;
	/// <summary>Chips bet in the current betting round (not yet in a pot) and in the whole hand.</summary>
	public long Bet;
	public long HandTotal;
	public int LastAction = ActionNone;
	public bool InHand;
	public bool Folded;
	public bool SittingOut;
	/// <summary>The button asked for at the end of the hand: stand up or sit out next hand (0: none).</summary>
	public int LeaveNextHand;
	/// <summary>Seated, waiting for the next hand to be dealt in.</summary>
	public bool SittingDown;
	public bool Left;
	public bool HsmOn;
	public bool AutoRebuy;
	public int AutoRebuyValue;
	public int AutoTopUpValue;
	public long LastBuyIn;
	/// <summary>Chips bought (add money, rebuy) while in a hand; they join the stack after it.</summary>
	public long PendingChips;
	/// <summary>Tournament tables: rebuys made, and whether the add-on was taken or declined.</summary>
	public int Rebuys;
	public bool AddonTaken;
	public bool RebuyDeclined;
	/// <summary>Out of chips at a tournament table: when the bankruptcy window's offer runs out.</summary>
	public DateTime RebuyDeadline;
	public readonly List<byte> Cards = new List<byte>();

	public bool IsBot
	{
		get { return Account == null; }
	}

	/// <summary>Still in the hand, not folded.</summary>
	public bool Live
	{
		get { return InHand && !Folded; }
	}

	/// <summary>Live and with chips behind, so it can still act.</summary>
	public bool CanAct
	{
		get { return Live && Stack > 0; }
	}

	/// <summary>The seat record: slot, player id, nick, avatar, status, stack, bet, last action, in hand.</summary>
	public void Write(BinaryWriter w)
	{
		w.Write(Index);
		w.Write(PlayerId);
		w.WriteUtf(Nick);
		w.WriteUtf(Account != null ? Account.AvatarUrl : string.Empty);
		w.Write(SittingOut ? StatusSitOut : SittingDown ? StatusSittingDown : StatusActive);
		w.Write(Stack);
		w.Write(Bet);
		w.Write(LastAction);
		w.Write(Live);
	}
}
