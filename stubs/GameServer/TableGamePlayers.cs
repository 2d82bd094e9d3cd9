// Stand-in for the game server: a table's answers to its players' table connections (TableGame's
// other half): joining and leaving, buy-ins from the lobby balance, the hero's answers, the table
// buttons, auto-rebuy, chat, the hand strength meter, and tournament rebuys and the add-on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public partial class TableGame
{
	// The client's UserCommandType values for the tournament rebuy window.
	private const int CommandRebuy = (int)UserCommandType.EUCMD_TOURNAMENT_REBUY;
	private const int CommandRebuyDouble = (int)UserCommandType.EUCMD_TOURNAMENT_REBUY_DOUBLE;
	private const int CommandAddon = (int)UserCommandType.EUCMD_TOURNAMENT_ADDON;
	private const int CommandRebuyPlusAddon = (int)UserCommandType.EUCMD_TOURNAMENT_REBUY_PLUS_ADDON;
	private const int CommandDontRebuy = (int)UserCommandType.EUCMD_TOURNAMENT_DONT_REBUY;
	public const int MaxRebuys = 3;
	/// <summary>The client's bankruptcy window counts down this long (RebuyWindowView.AUTO_CLOSE_DELAY) and sends nothing.</summary>
	private const int RebuyWindowSeconds = 15;
	private const int PrizeGameChips = 2;

	/// <summary>What players asked for before they sat: the quick start's buy-in, the seat, auto-rebuy, the meter.</summary>
	private readonly Dictionary<int, long> _requestedBuyIn = new Dictionary<int, long>();
	private readonly Dictionary<int, int> _wantedSeat = new Dictionary<int, int>();
	private readonly Dictionary<int, int[]> _autoRebuy = new Dictionary<int, int[]>();
	private readonly HashSet<int> _hsmOn = new HashSet<int>();
	private DateTime _lastSession = DateTime.UtcNow;

	/// <summary>Notes the buy-in the player asked for at quick start; it is offered when the player's connection comes.</summary>
	public void Reserve(int accountId, long buyIn)
	{
		lock (_sync)
		{
			_requestedBuyIn[accountId] = buyIn;
			_lastSession = DateTime.UtcNow;
		}
	}

	/// <summary>True when nobody has been connected for a while: the table can go.</summary>
	public bool Idle
	{
		get { lock (_sync) { return _sessions.Count == 0 && (DateTime.UtcNow - _lastSession).TotalSeconds > 60; } }
	}

	/// <summary>
	/// A table connection's access was accepted: the table's config and seats, the meter's state, and
	/// the buy-in offer (or, at a tournament table, the seat with the starting stack).
	/// </summary>
	public bool Join(TcpSession session)
	{
		lock (_sync)
		{
			if (_closed)
			{
				return false;
			}
			_sessions.Add(session);
			_lastSession = DateTime.UtcNow;
			SendTable(session);
			if (IsTournament)
			{
				TournamentPlay.SendToTable(session, Tournament);
			}
			TableSeat seat = SeatOf(session);
			if (seat != null)
			{
				seat.Session = session;
			}
			else if (IsTournament && _seats.Any(s => s == null))
			{
				seat = TakeSeat(session, -1, Tournament.StackStart);
			}
			SendSeats();
			SendHsmStatus(session);
			if (seat == null && _seats.Any(s => s == null))
			{
				long requested;
				_requestedBuyIn.TryGetValue(session.Account.Id, out requested);
				SendBuyIn(session, 0, Math.Max(MinBuyIn, Math.Min(MaxBuyIn, requested > 0 ? requested : MaxBuyIn)));
			}
			Monitor.PulseAll(_sync);
			return true;
		}
	}

	/// <summary>The connection closed: the player leaves the table (folding a running hand) and the stack goes back to the lobby; a tournament player is out.</summary>
	public void Leave(TcpSession session)
	{
		lock (_sync)
		{
			if (!_sessions.Remove(session))
			{
				return;
			}
			TableSeat seat = _seats.FirstOrDefault(s => s != null && s.Session == session);
			if (seat != null)
			{
				if (IsTournament)
				{
					// Still in the tournament: out at this point, as for a declined rebuy.
					SendResult(seat, Seated.Count(s => s != seat && s.Stack > 0) + 1, 0);
				}
				StandUp(seat);
			}
			_lastSession = DateTime.UtcNow;
			if (_sessions.Count == 0)
			{
				_closed = true;
			}
			Monitor.PulseAll(_sync);
		}
	}

	private TableSeat TakeSeat(TcpSession session, int wanted, long stack)
	{
		int index = wanted >= 0 && wanted < SeatCount && _seats[wanted] == null ? wanted : Array.FindIndex(_seats, s => s == null);
		if (index < 0)
		{
			return null;
		}
		int[] autoRebuy;
		_autoRebuy.TryGetValue(session.Account.Id, out autoRebuy);
		TableSeat seat = new TableSeat
		{
			Index = index,
			PlayerId = session.Account.Id,
			Nick = session.Account.Nick,
			Account = session.Account,
			Session = session,
			Stack = stack,
			LastBuyIn = stack,
			SittingDown = true,
			HsmOn = _hsmOn.Contains(session.Account.Id),
			AutoRebuy = autoRebuy != null && autoRebuy[0] != 0,
			AutoRebuyValue = autoRebuy != null ? autoRebuy[1] : 0,
			AutoTopUpValue = autoRebuy != null ? autoRebuy[2] : 0,
		};
		_seats[index] = seat;
		_history.AppendLine(seat.Nick + " sits down with " + stack);
		return seat;
	}

	/// <summary>The seat is given up: a live hand is folded, the chips behind go back to the lobby balance.</summary>
	private void StandUp(TableSeat seat)
	{
		if (seat.Live)
		{
			seat.Folded = true;
			seat.LastAction = ActionFold;
			_history.AppendLine(seat.Nick + " folds and leaves");
		}
		if (!IsTournament && seat.Stack > 0)
		{
			Credit(seat.Account, seat.Stack);
		}
		seat.Stack = 0;
		seat.Left = true;
		seat.Session = null;
		if (!seat.InHand)
		{
			_seats[seat.Index] = null;
		}
		SendSeats();
		LobbyUserCommands.SendTokensToPlayer(seat.PlayerId);
	}

	/// <summary>IGM_BUYIN from the player: -1 (cannot afford, or no buy-in) leaves the player watching; a valid amount seats the player.</summary>
	public void BuyIn(TcpSession session, long amount)
	{
		lock (_sync)
		{
			if (IsTournament || _closed)
			{
				return;
			}
			TableSeat seat = SeatOf(session);
			if (amount < 0)
			{
				Console.WriteLine("Table " + Gid + ": " + session.Account.Nick + " does not buy in");
				return;
			}
			long onTable = seat != null ? seat.Stack + seat.PendingChips : 0;
			if (amount == 0 || onTable + amount < MinBuyIn || onTable + amount > MaxBuyIn || (seat == null && !_seats.Any(s => s == null)))
			{
				SendBoardMessage(session, "The buy-in must bring your stack to " + MinBuyIn + " - " + MaxBuyIn + ".");
				SendBuyIn(session, onTable, 0);
				return;
			}
			if (!Debit(session.Account, amount))
			{
				SendBoardMessage(session, "You do not have " + amount + " chips.");
				SendBuyIn(session, onTable, 0);
				return;
			}
			if (seat == null)
			{
				int wanted;
				if (!_wantedSeat.TryGetValue(session.Account.Id, out wanted))
				{
					wanted = -1;
				}
				seat = TakeSeat(session, wanted, amount);
			}
			else if (seat.InHand)
			{
				seat.PendingChips += amount;
			}
			else
			{
				seat.Stack += amount;
			}
			seat.LastBuyIn = amount;
			SendSeats();
			LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
			Monitor.PulseAll(_sync);
		}
	}

	/// <summary>IGM_POKER_QUERY: the answer to the pending query, if it is the asked player's and allowed.</summary>
	public void Answer(TcpSession session, int queryType, int step, int category, long money)
	{
		lock (_sync)
		{
			TableSeat seat = SeatOf(session);
			if (seat == null || seat.Index != _awaitSeat || step != _step || (_awaitAllowed & (1 << queryType)) == 0
				&& !(queryType == QueryRaiseDouble && (_awaitAllowed & (1 << QueryRaise)) != 0))
			{
				Console.WriteLine("Table " + Gid + ": answer " + queryType + " (step " + step + ") not expected");
				return;
			}
			_answerMoney = money;
			_answer = new[] { queryType, category };
			Monitor.PulseAll(_sync);
		}
	}

	/// <summary>IGM_BUTTON_CLICKED: sit down, stand up, sit out (now or next hand), back, add money, the hand strength meter.</summary>
	public void Button(TcpSession session, int action, int flags)
	{
		lock (_sync)
		{
			TableSeat seat = SeatOf(session);
			switch (action)
			{
				case ButtonSitDown:
					if (seat == null && !IsTournament)
					{
						_wantedSeat[session.Account.Id] = flags;
						SendBuyIn(session, 0, MaxBuyIn);
					}
					break;
				case ButtonStandUp:
					if (seat != null && !IsTournament)
					{
						StandUp(seat);
					}
					break;
				case ButtonStandUpNextHand:
				case ButtonSitOutNextHand:
					// 1 asks for it at the end of the hand (at once when the seat is in none), 0 takes the request back.
					if (seat != null)
					{
						seat.LeaveNextHand = flags != 0 ? action : 0;
						if (!seat.InHand && LeaveAfterHand(seat))
						{
							SendSeats();
						}
					}
					break;
				case ButtonSitOut:
				case ButtonImBack:
					if (seat != null)
					{
						seat.SittingOut = action != ButtonImBack;
						SendSeats();
					}
					break;
				case ButtonAddMoney:
					if (seat != null && !IsTournament)
					{
						SendBuyIn(session, seat.Stack + seat.PendingChips, 0);
					}
					break;
				case ButtonHandStrengthMeter:
					if (HsmAvailable)
					{
						if (flags != 0)
						{
							_hsmOn.Add(session.Account.Id);
						}
						else
						{
							_hsmOn.Remove(session.Account.Id);
						}
						if (seat != null)
						{
							seat.HsmOn = flags != 0;
						}
					}
					SendHsmStatus(session);
					if (seat != null && seat.HsmOn && seat.Live)
					{
						UpdateHandStrength();
					}
					break;
				default:
					Console.WriteLine("Table " + Gid + ": no answer for button " + action);
					break;
			}
			Monitor.PulseAll(_sync);
		}
	}

	/// <summary>The seat's request for the end of the hand, if any: it stands up (not at tournament tables) or sits out.</summary>
	private bool LeaveAfterHand(TableSeat seat)
	{
		int action = seat.LeaveNextHand;
		seat.LeaveNextHand = 0;
		if (action == ButtonStandUpNextHand && !IsTournament)
		{
			StandUp(seat);
		}
		else if (action == ButtonSitOutNextHand)
		{
			seat.SittingOut = true;
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>IGM_AUTOREBUY_CONFIG: enabled, rebuy value (1: rebuy when out of chips; 100: top up), top-up percentage.</summary>
	public void AutoRebuyConfig(TcpSession session, bool enabled, int rebuyValue, int topUpValue)
	{
		lock (_sync)
		{
			_autoRebuy[session.Account.Id] = new[] { enabled ? 1 : 0, rebuyValue, topUpValue };
			TableSeat seat = SeatOf(session);
			if (seat != null)
			{
				seat.AutoRebuy = enabled;
				seat.AutoRebuyValue = rebuyValue;
				seat.AutoTopUpValue = topUpValue;
			}
		}
	}

	/// <summary>Between hands: a top-up to the top-up share of the maximum, or a rebuy of the last buy-in when out of chips.</summary>
	private bool AutoRebuy(TableSeat seat)
	{
		long target;
		if (seat.AutoRebuyValue >= 100)
		{
			target = MaxBuyIn * Math.Max(1, Math.Min(100, seat.AutoTopUpValue)) / 100;
		}
		else if (seat.Stack == 0)
		{
			target = Math.Max(MinBuyIn, Math.Min(MaxBuyIn, seat.LastBuyIn));
		}
		else
		{
			return false;
		}
		long amount = target - seat.Stack;
		if (amount <= 0 || seat.Stack + amount < MinBuyIn || !Debit(seat.Account, amount))
		{
			return false;
		}
		seat.Stack += amount;
		_history.AppendLine(seat.Nick + " rebuys " + amount);
		LobbyUserCommands.SendTokensToPlayer(seat.PlayerId);
		return true;
	}

	/// <summary>IGM_TABLE_CHAT: the phrase goes to everyone at the table, from the sender.</summary>
	public void Chat(TcpSession session, int toPlayer, string phrase)
	{
		lock (_sync)
		{
			int from = session.Account.Id;
			Broadcast(TcpWire.Build(MessageType.IGM_TABLE_CHAT, w =>
			{
				w.Write(from);
				w.Write(toPlayer);
				w.WriteUtf(phrase);
			}));
		}
	}

	/// <summary>IGM_USER_COMMAND at a tournament table: rebuy, double rebuy, add-on, both, or no rebuy.</summary>
	public void UserCommand(TcpSession session, int command, int value)
	{
		lock (_sync)
		{
			TableSeat seat = SeatOf(session);
			if (!IsTournament || seat == null)
			{
				Console.WriteLine("Table " + Gid + ": no answer for user command " + command + " (" + value + ")");
				return;
			}
			long fee = (long)Tournament.EntryFee;
			long chips = 0;
			long cost = 0;
			bool rebuy = (command == CommandRebuy || command == CommandRebuyDouble || command == CommandRebuyPlusAddon) && seat.Rebuys < MaxRebuys;
			bool addon = (command == CommandAddon || command == CommandRebuyPlusAddon) && !seat.AddonTaken;
			int times = command == CommandRebuyDouble ? 2 : 1;
			if (command == CommandDontRebuy)
			{
				seat.RebuyDeclined = true;
				// Out of chips between hands: the player is out at once (no hand would start for it).
				if (seat.Stack + seat.PendingChips == 0 && !seat.InHand)
				{
					SendResult(seat, Seated.Count(s => s.Stack > 0) + 1, 0);
				}
			}
			if (rebuy)
			{
				chips += Tournament.StackStart * times;
				cost += fee * times;
			}
			if (addon)
			{
				chips += Tournament.StackStart;
				cost += fee;
			}
			if (chips > 0 && Debit(seat.Account, cost))
			{
				seat.Rebuys += rebuy ? 1 : 0;
				seat.AddonTaken |= addon;
				seat.RebuyDeclined = false;
				seat.RebuyDeadline = default;
				if (seat.InHand)
				{
					seat.PendingChips += chips;
				}
				else
				{
					seat.Stack += chips;
				}
				_history.AppendLine(seat.Nick + (addon ? " takes the add-on" : " rebuys") + " for " + chips);
				LobbyUserCommands.SendTokensToPlayer(seat.PlayerId);
			}
			SendSeats();
			Monitor.PulseAll(_sync);
		}
	}

	/// <summary>The tournament table buttons offered: a rebuy while short (at most MaxRebuys), the add-on once.</summary>
	private uint Buttons(TableSeat seat)
	{
		if (!IsTournament || seat == null || seat.RebuyDeclined || seat.Stack + seat.PendingChips >= Tournament.StackStart)
		{
			return 0;
		}
		uint buttons = 0;
		if (seat.Rebuys < MaxRebuys)
		{
			// The double rebuy (bit 9) only when out of chips: the client's bankruptcy window.
			buttons |= 1u << ButtonRebuy | (seat.Stack + seat.PendingChips == 0 ? 1u << (ButtonRebuy + 1) : 0);
		}
		if (!seat.AddonTaken)
		{
			// The add-on, and the rebuy plus add-on (bit 11) while rebuys are left.
			buttons |= 1u << ButtonAddon | (seat.Rebuys < MaxRebuys ? 1u << (ButtonAddon + 1) : 0);
		}
		return buttons;
	}

	/// <summary>
	/// Tournament tables between hands: busted opponents are out; a busted player who cannot or will not
	/// rebuy gets the result (the place); the last one with chips wins the tournament's pot.
	/// </summary>
	private bool TournamentAfterHand()
	{
		bool changed = false;
		foreach (TableSeat seat in Seated.ToList())
		{
			if (seat.Stack > 0 || seat.PendingChips > 0)
			{
				continue;
			}
			if (seat.IsBot)
			{
				_seats[seat.Index] = null;
				changed = true;
			}
			else if (seat.Session != null)
			{
				if (seat.RebuyDeadline == default)
				{
					seat.RebuyDeadline = DateTime.UtcNow.AddSeconds(RebuyWindowSeconds);
				}
				if (Buttons(seat) == 0 || DateTime.UtcNow >= seat.RebuyDeadline)
				{
					SendResult(seat, Seated.Count(s => s.Stack > 0) + 1, 0);
					changed = true;
				}
			}
		}
		List<TableSeat> left = Seated.Where(s => s.Stack > 0).ToList();
		if (left.Count == 1 && !left[0].IsBot && left[0].Session != null && _handNumber > 0)
		{
			long prize = Math.Max(Tournament.GuaranteedPot, (long)Tournament.EntryFee * 2);
			Credit(left[0].Account, prize);
			SendResult(left[0], 1, prize);
			LobbyUserCommands.SendTokensToPlayer(left[0].PlayerId);
			changed = true;
		}
		return changed;
	}

	/// <summary>
	/// IGM_TOURNAMENT_RESULTS with the player's place: place, score, two prize type/value pairs, the player.
	/// The player's tournament is over: the seat is given up (a winner is not offered a rebuy).
	/// </summary>
	private void SendResult(TableSeat seat, int place, long prize)
	{
		seat.Session.Send(TcpWire.Build(MessageType.IGM_TOURNAMENT_RESULTS, w =>
		{
			w.Write(1);
			w.Write(place);
			w.Write(0);
			w.Write(prize > 0 ? PrizeGameChips : 0);
			w.Write((int)Math.Min(int.MaxValue, prize));
			w.Write(0);
			w.Write(0);
			w.Write(seat.PlayerId);
			w.WriteUtf(seat.Nick);
		}));
		seat.Session = null;
		seat.Left = true;
		if (!seat.InHand)
		{
			_seats[seat.Index] = null;
		}
		TournamentPlay.Out(Tournament, seat.PlayerId, place);
		if (!Seated.Any(s => s != seat && !s.IsBot && !s.Left && s.Stack > 0))
		{
			TournamentPlay.Finished(Tournament);
		}
	}

	private bool HsmAvailable
	{
		get { return !IsTournament && GameType == GameTexas; }
	}

	private void SendHsmStatus(TcpSession session)
	{
		int state = !HsmAvailable ? HsmDisabled : _hsmOn.Contains(session.Account.Id) ? HsmActive : HsmNotActive;
		session.Send(TcpWire.Build(MessageType.IGM_HAND_STRENGTH_METER_STATUS, w => w.Write(state)));
	}

	/// <summary>The meter of each live player who has it on: the chance to win against the other live hands (sampled), and the best rank so far.</summary>
	private void UpdateHandStrength()
	{
		foreach (TableSeat seat in Seated.Where(s => s.Live && s.HsmOn && s.Session != null))
		{
			int percentage = Equity(seat);
			string rank = TableHandEvaluator.RankName(TableHandEvaluator.Best(Omaha, seat.Cards, _board));
			seat.Session.Send(TcpWire.Build(MessageType.IGM_HAND_STRENGTH_METER_UPDATE, w =>
			{
				w.Write(percentage);
				w.WriteUtf(rank);
			}));
		}
	}

	private int Equity(TableSeat seat)
	{
		const int Samples = 300;
		int opponents = Math.Max(1, LiveCount - 1);
		List<byte> unknown = Enumerable.Range(1, 52).Select(c => (byte)c).Where(c => !seat.Cards.Contains(c) && !_board.Contains(c)).ToList();
		int boardCards = GameType == GameDraw ? 0 : 5;
		double won = 0;
		for (int sample = 0; sample < Samples; sample++)
		{
			for (int i = 0; i < opponents * HoleCards + boardCards - _board.Count; i++)
			{
				int j = i + _random.Next(unknown.Count - i);
				byte t = unknown[i];
				unknown[i] = unknown[j];
				unknown[j] = t;
			}
			int next = 0;
			List<byte> board = new List<byte>(_board);
			while (board.Count < boardCards && GameType != GameDraw)
			{
				board.Add(unknown[next++]);
			}
			long mine = TableHandEvaluator.Best(Omaha, seat.Cards, board);
			long best = 0;
			for (int o = 0; o < opponents; o++)
			{
				List<byte> hole = unknown.GetRange(next, HoleCards);
				next += HoleCards;
				best = Math.Max(best, TableHandEvaluator.Best(Omaha, hole, board));
			}
			won += mine > best ? 1 : mine == best ? 0.5 : 0;
		}
		return (int)Math.Round(won * 100 / Samples);
	}

	private void SendBoardMessage(TcpSession session, string text)
	{
		session.Send(TcpWire.Build(MessageType.IGM_MESSAGE_BOARD, w => w.WriteUtf(text)));
	}

	private static bool Debit(Account account, long amount)
	{
		lock (AccountStore.SyncRoot)
		{
			if (amount < 0 || account.Chips < amount)
			{
				return false;
			}
			account.Chips -= amount;
			return true;
		}
	}

	private static void Credit(Account account, long amount)
	{
		lock (AccountStore.SyncRoot)
		{
			account.Chips += amount;
		}
	}
}
