// Stand-in for the game server: one table in memory, with its own game loop (a thread): seats (the
// players' table connections and stand-in opponents who check or call), buy-ins from the lobby
// balance, blinds, dealing from a shuffled deck, the players' queries and answers, the streets (or the
// draw at five-card draw), the pots awarded by TableHandEvaluator, the hand history, table chat, the
// hand strength meter and, at tournament tables, rebuys and the add-on. Everything goes out in the
// table protocol (framing as ../shared/DESIGN.md section 6; each payload where it is built). The GID is
// "T<table>" or "T<table>.<tournament>". A hand: IGM_GAME, IGM_POKER_HAND_HISTORY, the cards (real ones to
// the seat's own connection, zero bytes to the others), IGM_GAME_STATUS at each turn with IGM_GAME_QUERY to
// the player to act, the money moves and IGM_BOARD_DATA of the streets, then the pots' money moves,
// IGM_POKER_FULL_HAND_HISTORY and IGM_TABLE_SERVER. The structures a client sends come after a presence
// byte (TableServer.Handle); a five-card draw answer carries the mask of the cards to exchange.
// Delays are short; GAMESERVER_TABLE_SLOWDOWN (a factor) makes them longer for a person watching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

public partial class TableGame
{
	// The client's GameType values.
	public const int GameTexas = 0;
	public const int GameOmaha = 1;
	public const int GameDraw = 6;

	// PokerQueryType, PokerAnswerCategory, GameActionType, CardsActionType, TablePlayerActionType values.
	private const int QueryCheck = 3;
	private const int QueryCall = 4;
	private const int QueryRaise = 5;
	private const int QueryRaiseDouble = 6;
	private const int QueryFold = 9;
	private const int QueryDraw = 10;
	private const int CategoryDraw = 3;
	private const int CategoryBidding = 4;
	private const int ActionPostSb = 0;
	private const int ActionPostBb = 1;
	private const int ActionRaise = 2;
	private const int ActionBet = 3;
	private const int ActionCall = 4;
	private const int ActionCheck = 5;
	private const int ActionFold = 6;
	private const int CardsShow = 0;
	private const int CardsDeal = 2;
	private const int ButtonSitDown = 2;
	private const int ButtonStandUp = 3;
	private const int ButtonSitOut = 4;
	private const int ButtonImBack = 5;
	private const int ButtonAddMoney = 7;
	private const int ButtonRebuy = 8;
	private const int ButtonAddon = 10;
	private const int ButtonHandStrengthMeter = 27;
	private const int ButtonStandUpNextHand = 28;
	private const int ButtonSitOutNextHand = 29;
	private const int HsmDisabled = 0;
	private const int HsmActive = 1;
	private const int HsmNotActive = 2;

	public const int SeatCount = 6;
	public const int BotIdBase = 900000000;
	private static readonly string[] BotNicks = { "Ada", "Boris", "Cleo", "Dario", "Elsa" };

	public static readonly double Slowdown = ReadSlowdown();
	public static int BotDelayMs = (int)(200 * Slowdown);
	public static int StreetDelayMs = (int)(150 * Slowdown);
	public static int NextHandDelayMs = (int)(1000 * Slowdown);
	public const int SecondsToAct = 15;

	public readonly int Id;
	public readonly string Gid;
	public readonly int GameType;
	/// <summary>The blinds: a tournament table's follow the tournament's levels, from hand to hand.</summary>
	public long SmallBlind { get; private set; }
	public long BigBlind { get; private set; }
	public readonly long MinBuyIn;
	public readonly long MaxBuyIn;
	public readonly LobbyTournament Tournament;

	private readonly object _sync = new object();
	private readonly TableSeat[] _seats = new TableSeat[SeatCount];
	private readonly List<TcpSession> _sessions = new List<TcpSession>();
	private readonly Random _random = new Random();
	private readonly List<byte> _board = new List<byte>();
	private readonly StringBuilder _history = new StringBuilder();
	private List<byte> _deck = new List<byte>();
	private int _dealer = -1;
	private int _handNumber;
	private int _street;
	private int _step;
	private int _awaitSeat = -1;
	private int _awaitCategory;
	private long[] _awaitLimits = new long[3];
	private int _awaitAllowed;
	private int[] _answer;
	private long _answerMoney;
	private long _currentBet;
	private long _lastRaise;
	private bool _closed;

	/// <summary>Called once the table closed (its last player left).</summary>
	public Action<TableGame> Closed;

	public TableGame(int id, int gameType, long smallBlind, long bigBlind, long minBuyIn, long maxBuyIn, LobbyTournament tournament, int bots)
	{
		Id = id;
		Tournament = tournament;
		Gid = tournament == null ? "T" + id : "T" + id + "." + tournament.Id;
		GameType = gameType;
		SmallBlind = smallBlind;
		BigBlind = bigBlind;
		MinBuyIn = minBuyIn;
		MaxBuyIn = maxBuyIn;
		for (int i = 0; i < bots && i < SeatCount - 1; i++)
		{
			int index = (i * 2 + 1) % SeatCount;
			_seats[index] = new TableSeat
			{
				Index = index,
				PlayerId = BotIdBase + id * 10 + index,
				Nick = BotNicks[i % BotNicks.Length],
				Stack = tournament != null ? tournament.StackStart : maxBuyIn,
			};
		}
	}

	public bool IsClosed
	{
		get { lock (_sync) { return _closed; } }
	}

	/// <summary>A player (not a stand-in opponent) sits here.</summary>
	public bool HasPlayers
	{
		get { lock (_sync) { return _seats.Any(s => s != null && !s.IsBot && !s.Left); } }
	}

	public bool IsTournament
	{
		get { return Tournament != null; }
	}

	public int FreeSeats
	{
		get { lock (_sync) { return _seats.Count(s => s == null); } }
	}

	public bool HasPlayer(int accountId)
	{
		lock (_sync)
		{
			return _seats.Any(s => s != null && !s.IsBot && !s.Left && s.PlayerId == accountId);
		}
	}

	public void Start()
	{
		new Thread(Loop) { IsBackground = true, Name = "Table " + Gid }.Start();
	}

	private static double ReadSlowdown()
	{
		string text = Environment.GetEnvironmentVariable("GAMESERVER_TABLE_SLOWDOWN");
		double value;
		return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) && value > 0
			? value : 1.0;
	}

	// ---- The game loop ----

	private void Loop()
	{
		try
		{
			lock (_sync)
			{
				while (!_closed)
				{
					if (Idle)
					{
						_closed = true;
						break;
					}
					if (!CanStartHand())
					{
						// A tournament table may wait for a bankrupt player's rebuy, until the offer runs out.
						if (IsTournament && TournamentAfterHand())
						{
							SendSeats();
						}
						Monitor.Wait(_sync, 200);
						continue;
					}
					PlayHand();
					Pause(NextHandDelayMs);
					AfterHand();
				}
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("Table " + Gid + ": " + e);
		}
		if (Closed != null)
		{
			Closed(this);
		}
	}

	/// <summary>Waits the time (the lock released meanwhile), however often the table is pulsed.</summary>
	private void Pause(int ms)
	{
		DateTime until = DateTime.UtcNow.AddMilliseconds(ms);
		while (!_closed)
		{
			int left = (int)(until - DateTime.UtcNow).TotalMilliseconds;
			if (left <= 0)
			{
				return;
			}
			Monitor.Wait(_sync, left);
		}
	}

	private IEnumerable<TableSeat> Seated
	{
		get { return _seats.Where(s => s != null); }
	}

	private bool Playable(TableSeat seat)
	{
		return seat != null && !seat.Left && !seat.SittingOut && seat.Stack > 0;
	}

	private bool CanStartHand()
	{
		return _seats.Count(Playable) >= 2 && _seats.Any(s => Playable(s) && !s.IsBot);
	}

	private int Next(int from, Func<TableSeat, bool> where)
	{
		for (int i = 1; i <= SeatCount; i++)
		{
			int index = (from + i + SeatCount) % SeatCount;
			if (_seats[index] != null && where(_seats[index]))
			{
				return index;
			}
		}
		return -1;
	}

	private bool Omaha
	{
		get { return GameType == GameOmaha; }
	}

	private int HoleCards
	{
		get { return GameType == GameOmaha ? 4 : GameType == GameDraw ? 5 : 2; }
	}

	private void PlayHand()
	{
		_handNumber++;
		string handId = Id + "-" + _handNumber;
		if (Tournament != null)
		{
			SmallBlind = Tournament.SmallBlindNow();
			BigBlind = SmallBlind * 2;
		}
		_board.Clear();
		_history.Clear();
		_street = 0;
		foreach (TableSeat seat in Seated)
		{
			seat.InHand = Playable(seat);
			seat.SittingDown = false;
			seat.Folded = false;
			seat.Bet = 0;
			seat.HandTotal = 0;
			seat.LastAction = TableSeat.ActionNone;
			seat.Cards.Clear();
		}
		_dealer = Next(_dealer, s => s.InHand);
		_deck = Shuffled();

		uint inHand = 0;
		foreach (TableSeat seat in Seated.Where(s => s.InHand))
		{
			inHand |= 1u << seat.Index;
		}
		Broadcast(TcpWire.Build(MessageType.IGM_GAME, w =>
		{
			w.Write(GameType);
			w.Write(_dealer);
			w.Write(inHand);
			w.Write(SmallBlind);
			w.Write(BigBlind);
		}));
		Broadcast(TcpWire.Build(MessageType.IGM_POKER_HAND_HISTORY, w =>
		{
			w.WriteUtf(handId);
			w.Write(SmallBlind);
			w.Write(BigBlind);
			w.Write(IsTournament);
		}));
		_history.AppendLine("Hand #" + handId + " at " + Gid + " (" + GameName + " " + SmallBlind + "/" + BigBlind + "), "
			+ DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " UTC");
		foreach (TableSeat seat in Seated.Where(s => s.InHand))
		{
			_history.AppendLine("Seat " + (seat.Index + 1) + ": " + seat.Nick + " (" + seat.Stack + ")" + (seat.Index == _dealer ? " dealer" : ""));
		}

		int players = Seated.Count(s => s.InHand);
		int sb = players == 2 ? _dealer : Next(_dealer, s => s.InHand);
		int bb = Next(sb, s => s.InHand);
		Post(_seats[sb], SmallBlind, ActionPostSb, "posts the small blind");
		Post(_seats[bb], BigBlind, ActionPostBb, "posts the big blind");
		_currentBet = BigBlind;
		_lastRaise = BigBlind;

		foreach (TableSeat seat in Seated.Where(s => s.InHand))
		{
			for (int i = 0; i < HoleCards; i++)
			{
				seat.Cards.Add(Draw());
			}
			SendCards(seat, CardsDeal, false);
		}
		SendStatus(-1);
		UpdateHandStrength();

		Betting(Next(bb, s => s.InHand));
		if (GameType == GameDraw)
		{
			if (LiveCount > 1)
			{
				NextStreet(1);
				DrawRound();
				Betting(Next(_dealer, s => s.InHand));
			}
		}
		else
		{
			int[] boardCards = { 3, 1, 1 };
			string[] names = { "Flop", "Turn", "River" };
			for (int street = 1; street <= 3 && LiveCount > 1; street++)
			{
				NextStreet(street);
				_board.Add(Draw());
				for (int i = 1; i < boardCards[street - 1]; i++)
				{
					_board.Add(Draw());
				}
				Broadcast(TcpWire.Build(MessageType.IGM_BOARD_DATA, w =>
				{
					w.Write(_board.Count);
					w.Write(_board.ToArray());
				}));
				_history.AppendLine("*** " + names[street - 1] + " *** [" + CardsText(_board) + "]");
				SendStatus(-1);
				UpdateHandStrength();
				Betting(Next(_dealer, s => s.InHand));
			}
		}
		CollectBets();
		EndHand(handId);
	}

	private void NextStreet(int street)
	{
		CollectBets();
		Pause(StreetDelayMs);
		_street = street;
		_currentBet = 0;
		_lastRaise = BigBlind;
		foreach (TableSeat seat in Seated.Where(s => s.Live && s.LastAction != ActionFold))
		{
			seat.LastAction = TableSeat.ActionNone;
		}
	}

	private string GameName
	{
		get { return GameType == GameOmaha ? "Omaha" : GameType == GameDraw ? "Five Card Draw" : "Hold'em"; }
	}

	private int LiveCount
	{
		get { return Seated.Count(s => s.Live); }
	}

	private List<byte> Shuffled()
	{
		List<byte> deck = new List<byte>();
		for (int card = 1; card <= 52; card++)
		{
			deck.Add((byte)card);
		}
		for (int i = deck.Count - 1; i > 0; i--)
		{
			int j = _random.Next(i + 1);
			byte t = deck[i];
			deck[i] = deck[j];
			deck[j] = t;
		}
		return deck;
	}

	private byte Draw()
	{
		byte card = _deck[_deck.Count - 1];
		_deck.RemoveAt(_deck.Count - 1);
		return card;
	}

	private void Post(TableSeat seat, long amount, int action, string text)
	{
		long paid = Math.Min(amount, seat.Stack);
		seat.Stack -= paid;
		seat.Bet += paid;
		seat.HandTotal += paid;
		seat.LastAction = action;
		_history.AppendLine(seat.Nick + " " + text + " " + paid);
	}

	/// <summary>A betting round from the seat first to act until every live seat matched the bet or is all in.</summary>
	private void Betting(int first)
	{
		if (LiveCount < 2 || first < 0)
		{
			return;
		}
		HashSet<int> pending = new HashSet<int>(Seated.Where(s => s.CanAct).Select(s => s.Index));
		if (pending.Count == 0 || (pending.Count == 1 && _seats[pending.First()].Bet >= _currentBet))
		{
			return;
		}
		int index = first;
		while (pending.Count > 0 && LiveCount > 1 && !_closed)
		{
			TableSeat seat = _seats[index];
			if (seat != null && pending.Contains(index))
			{
				pending.Remove(index);
				if (seat.CanAct)
				{
					long before = _currentBet;
					Act(seat);
					if (_currentBet > before)
					{
						pending = new HashSet<int>(Seated.Where(s => s.CanAct && s.Index != index).Select(s => s.Index));
					}
				}
			}
			index = (index + 1) % SeatCount;
		}
		SendStatus(-1);
	}

	private void Act(TableSeat seat)
	{
		long toCall = Math.Min(_currentBet - seat.Bet, seat.Stack);
		long raiseMin = Math.Min(_currentBet + _lastRaise, seat.Bet + seat.Stack);
		long raiseMax = seat.Bet + seat.Stack;
		bool canRaise = seat.Stack > toCall && Seated.Count(s => s.CanAct && s != seat) > 0;
		SendStatus(seat.Index);

		int query;
		long money = 0;
		if (seat.IsBot || seat.Left || seat.Session == null)
		{
			if (!seat.IsBot)
			{
				query = QueryFold;
			}
			else
			{
				Pause(BotDelayMs);
				query = toCall > 0 ? QueryCall : QueryCheck;
			}
		}
		else
		{
			int allowed = (1 << QueryFold) | (toCall > 0 ? 1 << QueryCall : 1 << QueryCheck) | (canRaise ? 1 << QueryRaise : 0);
			int[] answer = Ask(seat, CategoryBidding, allowed, toCall, canRaise ? raiseMin : 0, canRaise ? raiseMax : 0);
			if (answer == null)
			{
				query = toCall > 0 ? QueryFold : QueryCheck;
			}
			else
			{
				query = answer[0];
				money = _answerMoney;
			}
		}
		if (_closed || seat.Folded)
		{
			return;
		}

		switch (query)
		{
			case QueryCheck:
				seat.LastAction = ActionCheck;
				_history.AppendLine(seat.Nick + " checks");
				break;
			case QueryCall:
				seat.Stack -= toCall;
				seat.Bet += toCall;
				seat.HandTotal += toCall;
				seat.LastAction = ActionCall;
				_history.AppendLine(seat.Nick + " calls " + toCall + (seat.Stack == 0 ? " and is all-in" : ""));
				break;
			case QueryRaise:
			case QueryRaiseDouble:
				long to = Math.Max(raiseMin, Math.Min(raiseMax, money));
				long add = to - seat.Bet;
				bool bet = _currentBet == 0;
				seat.Stack -= add;
				seat.Bet = to;
				seat.HandTotal += add;
				_lastRaise = Math.Max(_lastRaise, to - _currentBet);
				_currentBet = to;
				seat.LastAction = bet ? ActionBet : ActionRaise;
				_history.AppendLine(seat.Nick + (bet ? " bets " : " raises to ") + to + (seat.Stack == 0 ? " and is all-in" : ""));
				break;
			default:
				seat.Folded = true;
				seat.LastAction = ActionFold;
				_history.AppendLine(seat.Nick + " folds");
				break;
		}
	}

	/// <summary>
	/// Sends the query to the seat's player and waits for the answer (null: none in time, or the player
	/// left). The answer is checked against what the query allows in Answer.
	/// </summary>
	private int[] Ask(TableSeat seat, int category, int allowed, long toCall, long raiseMin, long raiseMax)
	{
		_step++;
		_awaitSeat = seat.Index;
		_awaitCategory = category;
		_awaitAllowed = allowed;
		_awaitLimits = new[] { toCall, raiseMin, raiseMax };
		_answer = null;
		int step = _step;
		seat.Session.Send(TcpWire.Build(MessageType.IGM_GAME_QUERY, w =>
		{
			w.Write(step);
			w.Write(category);
			w.Write((uint)allowed);
			w.Write(toCall);
			w.Write(raiseMin);
			w.Write(raiseMax);
			w.Write(SecondsToAct);
		}));
		DateTime until = DateTime.UtcNow.AddSeconds(SecondsToAct * Slowdown);
		while (_answer == null && !_closed && !seat.Left && seat.Session != null)
		{
			int left = (int)(until - DateTime.UtcNow).TotalMilliseconds;
			if (left <= 0)
			{
				break;
			}
			Monitor.Wait(_sync, left);
		}
		_awaitSeat = -1;
		return _answer;
	}

	/// <summary>Five-card draw: each live player in turn exchanges the cards it picks.</summary>
	private void DrawRound()
	{
		int start = Next(_dealer, s => s.Live);
		List<TableSeat> order = Enumerable.Range(0, SeatCount).Select(i => _seats[(start + i) % SeatCount]).Where(s => s != null && s.Live).ToList();
		foreach (TableSeat seat in order)
		{
			int index = seat.Index;
			if (!seat.Live)
			{
				continue;
			}
			SendStatus(index);
			int mask;
			if (seat.IsBot)
			{
				Pause(BotDelayMs);
				mask = BotExchange(seat.Cards);
			}
			else if (seat.Left || seat.Session == null)
			{
				mask = 0;
			}
			else
			{
				int[] answer = Ask(seat, CategoryDraw, 1 << QueryDraw, 0, 0, 0);
				mask = answer == null ? 0 : (int)(_answerMoney & 0x1F);
			}
			if (_closed)
			{
				return;
			}
			int count = 0;
			for (int i = 0; i < seat.Cards.Count; i++)
			{
				if ((mask & (1 << i)) != 0)
				{
					seat.Cards[i] = Draw();
					count++;
				}
			}
			_history.AppendLine(seat.Nick + (count == 0 ? " stands pat" : " draws " + count));
			if (count > 0)
			{
				SendCards(seat, CardsDeal, false);
			}
			Broadcast(TcpWire.Build(MessageType.IGM_MESSAGE_BOARD, w => w.WriteUtf(seat.Nick + (count == 0 ? " stands pat" : " draws " + count))));
		}
		UpdateHandStrength();
	}

	/// <summary>A stand-in opponent keeps its pairs (or better), else its highest card, and exchanges the rest.</summary>
	private static int BotExchange(List<byte> cards)
	{
		Dictionary<int, int> counts = new Dictionary<int, int>();
		foreach (byte card in cards)
		{
			int rank = TableHandEvaluator.Rank(card);
			counts[rank] = counts.TryGetValue(rank, out int n) ? n + 1 : 1;
		}
		int highest = cards.Select(TableHandEvaluator.Rank).Max();
		bool paired = counts.Values.Any(n => n >= 2);
		int mask = 0;
		for (int i = 0; i < cards.Count; i++)
		{
			int rank = TableHandEvaluator.Rank(cards[i]);
			bool keep = paired ? counts[rank] >= 2 : rank == highest;
			if (!keep)
			{
				mask |= 1 << i;
			}
		}
		return mask;
	}

	/// <summary>The round's bets go into the pots (one money move per seat's bet).</summary>
	private void CollectBets()
	{
		long[] bets = new long[SeatCount];
		long[] filter = new long[SeatCount];
		bool any = false;
		foreach (TableSeat seat in Seated)
		{
			bets[seat.Index] = seat.Bet;
			filter[seat.Index] = seat.Bet > 0 ? 1 : 0;
			any |= seat.Bet > 0;
			seat.Bet = 0;
		}
		if (!any)
		{
			return;
		}
		long inPots = Pots().Sum(p => p.Amount);
		Broadcast(TcpWire.Build(MessageType.IGM_POKER_MONEY_MOVE, w =>
		{
			w.Write(2);
			w.Write(0);
			w.Write(inPots);
			w.Write(SeatCount);
			foreach (long bet in bets)
			{
				w.Write(bet);
			}
			w.Write(SeatCount);
			foreach (long f in filter)
			{
				w.Write(f);
			}
		}));
	}

	private class Pot
	{
		public long Amount;
		public List<TableSeat> Eligible;
	}

	/// <summary>The main pot and the side pots of the chips already collected (bets of the round not counted).</summary>
	private List<Pot> Pots()
	{
		Dictionary<TableSeat, long> paid = Seated.ToDictionary(s => s, s => s.HandTotal - s.Bet);
		List<long> levels = Seated.Where(s => s.Live).Select(s => paid[s]).Where(v => v > 0).Distinct().OrderBy(v => v).ToList();
		List<Pot> pots = new List<Pot>();
		long previous = 0;
		foreach (long level in levels)
		{
			long amount = paid.Values.Sum(v => Math.Min(v, level) - Math.Min(v, previous));
			pots.Add(new Pot { Amount = amount, Eligible = Seated.Where(s => s.Live && paid[s] >= level).ToList() });
			previous = level;
		}
		long rest = paid.Values.Sum() - pots.Sum(p => p.Amount);
		if (rest > 0)
		{
			if (pots.Count == 0)
			{
				pots.Add(new Pot { Amount = 0, Eligible = Seated.Where(s => s.Live).ToList() });
			}
			pots[pots.Count - 1].Amount += rest;
		}
		return pots;
	}

	private void EndHand(string handId)
	{
		List<Pot> pots = Pots();
		bool showdown = LiveCount > 1;
		Dictionary<TableSeat, long> scores = new Dictionary<TableSeat, long>();
		if (showdown)
		{
			_street = 4;
			_history.AppendLine("*** Showdown ***");
			foreach (TableSeat seat in Seated.Where(s => s.Live))
			{
				scores[seat] = TableHandEvaluator.Best(Omaha, seat.Cards, _board);
				SendCards(seat, CardsShow, true);
				_history.AppendLine(seat.Nick + " shows [" + CardsText(seat.Cards) + "] (" + TableHandEvaluator.RankName(scores[seat]) + ")");
			}
		}
		long left = pots.Sum(p => p.Amount);
		for (int number = pots.Count - 1; number >= 0; number--)
		{
			Pot pot = pots[number];
			List<TableSeat> winners = pot.Eligible;
			if (showdown && winners.Count > 1)
			{
				long best = winners.Max(s => scores[s]);
				winners = winners.Where(s => scores[s] == best).ToList();
			}
			if (winners.Count == 0)
			{
				continue;
			}
			long[] won = new long[SeatCount];
			long[] filter = new long[SeatCount];
			long share = pot.Amount / winners.Count;
			long odd = pot.Amount - share * winners.Count;
			// The odd chips go to the first winners left of the dealer.
			foreach (TableSeat winner in winners.OrderBy(s => (s.Index - _dealer - 1 + SeatCount) % SeatCount))
			{
				long amount = share + (odd > 0 ? 1 : 0);
				odd = Math.Max(0, odd - 1);
				winner.Stack += amount;
				LobbyPlayerInfo.Won(this, winner, amount);
				won[winner.Index] = amount;
				filter[winner.Index] = 1;
				string text = winner.Nick + " wins " + amount + (number > 0 ? " from side pot " + number : " from the pot")
					+ (showdown ? " with " + TableHandEvaluator.RankName(scores[winner]) : "");
				_history.AppendLine(text);
				Broadcast(TcpWire.Build(MessageType.IGM_MESSAGE_BOARD, w => w.WriteUtf(text)));
			}
			left -= pot.Amount;
			int potNumber = number;
			long remaining = left;
			Broadcast(TcpWire.Build(MessageType.IGM_POKER_MONEY_MOVE, w =>
			{
				w.Write(1);
				w.Write(potNumber);
				w.Write(remaining);
				w.Write(SeatCount);
				foreach (long v in won)
				{
					w.Write(v);
				}
				w.Write(SeatCount);
				foreach (long f in filter)
				{
					w.Write(f);
				}
			}));
		}
		foreach (TableSeat seat in Seated)
		{
			if (seat.InHand) LobbyPlayerInfo.Played(this, seat);
			seat.InHand = false;
			seat.HandTotal = 0;
			seat.Bet = 0;
		}
		string history = _history.ToString();
		Broadcast(TcpWire.Build(MessageType.IGM_POKER_FULL_HAND_HISTORY, w =>
		{
			w.WriteUtf(handId);
			w.WriteBigUtf(history);
		}));
		SendStatus(-1);
		SendSeats();
	}

	private static string CardsText(IEnumerable<byte> cards)
	{
		const string ranks = "23456789TJQKA";
		const string suits = "cdhs";
		return string.Join(" ", cards.Select(c => ranks[TableHandEvaluator.Rank(c) - 2].ToString() + suits[TableHandEvaluator.Suit(c)]));
	}

	/// <summary>
	/// Between hands: stand-in opponents out of chips buy in again at cash tables, players who left lose their seats,
	/// players out of chips rebuy when they asked for it (or, at tournament tables, are offered rebuys).
	/// </summary>
	private void AfterHand()
	{
		bool changed = false;
		foreach (TableSeat seat in Seated.ToList())
		{
			if (seat.PendingChips > 0)
			{
				seat.Stack += seat.PendingChips;
				seat.PendingChips = 0;
				changed = true;
			}
			if (seat.Left)
			{
				_seats[seat.Index] = null;
				changed = true;
			}
			else if (seat.IsBot && seat.Stack == 0 && !IsTournament)
			{
				seat.Stack = MaxBuyIn;
				changed = true;
			}
			else if (seat.LeaveNextHand != 0)
			{
				changed |= LeaveAfterHand(seat);
			}
			else if (!seat.IsBot && !IsTournament && seat.AutoRebuy)
			{
				changed |= AutoRebuy(seat);
			}
		}
		if (IsTournament)
		{
			changed |= TournamentAfterHand();
		}
		if (changed)
		{
			SendSeats();
		}
	}

	// ---- Messages out ----

	private void Broadcast(byte[] message)
	{
		foreach (TcpSession session in _sessions)
		{
			session.Send(message);
		}
	}

	/// <summary>A seat's cards: the real cards to its own player (or to all when shown), face down to the others.</summary>
	private void SendCards(TableSeat seat, int action, bool toAll)
	{
		byte[] open = TcpWire.Build(MessageType.IGM_POKER_CARDS_MOVE, w =>
		{
			w.Write(seat.Index);
			w.Write(action);
			w.Write(seat.Cards.Count);
			w.Write(seat.Cards.ToArray());
		});
		byte[] hidden = TcpWire.Build(MessageType.IGM_POKER_CARDS_MOVE, w =>
		{
			w.Write(seat.Index);
			w.Write(action);
			w.Write(seat.Cards.Count);
			w.Write(new byte[seat.Cards.Count]);
		});
		foreach (TcpSession session in _sessions)
		{
			session.Send(toAll || session == seat.Session ? open : hidden);
		}
	}

	private void SendStatus(int seatToAct)
	{
		List<long> pots = Pots().Select(p => p.Amount).ToList();
		List<TableSeat> inHand = Seated.Where(s => s.InHand).ToList();
		int street = _street;
		Broadcast(TcpWire.Build(MessageType.IGM_GAME_STATUS, w =>
		{
			w.Write(seatToAct);
			w.Write(seatToAct >= 0 ? SecondsToAct : 0);
			w.Write(street);
			w.Write(pots.Count);
			foreach (long pot in pots)
			{
				w.Write(pot);
			}
			w.Write(inHand.Count);
			foreach (TableSeat seat in inHand)
			{
				w.Write(seat.Index);
				w.Write(seat.Stack);
				w.Write(seat.Bet);
				w.Write(seat.LastAction);
			}
		}));
	}

	/// <summary>IGM_TABLE_SERVER to every connection (each with its own player's table buttons).</summary>
	private void SendSeats()
	{
		foreach (TcpSession session in _sessions)
		{
			SendSeats(session);
		}
	}

	private void SendSeats(TcpSession session)
	{
		List<TableSeat> seated = Seated.Where(s => !s.Left).ToList();
		uint buttons = Buttons(SeatOf(session));
		session.Send(TcpWire.Build(MessageType.IGM_TABLE_SERVER, w =>
		{
			w.Write(seated.Count);
			foreach (TableSeat seat in seated)
			{
				seat.Write(w);
			}
			w.Write(_dealer);
			w.Write(buttons);
		}));
	}

	private void SendTable(TcpSession session)
	{
		session.Send(TcpWire.Build(MessageType.IGM_TABLE, w =>
		{
			w.WriteUtf(Gid);
			w.Write(Id);
			w.WriteUtf((IsTournament ? Tournament.Name : GameName + " " + SmallBlind + "/" + BigBlind) + " #" + Id);
			w.Write(GameType);
			w.Write(SeatCount);
			w.Write(SmallBlind);
			w.Write(BigBlind);
			w.Write(MinBuyIn);
			w.Write(MaxBuyIn);
			w.Write(IsTournament ? Tournament.Id : 0);
			w.Write(IsTournament ? Tournament.TemplateId : 0);
			w.Write(TournamentPlay.ArenaOf(Tournament) != null);
		}));
	}

	private void SendBuyIn(TcpSession session, long onTable, long requested)
	{
		// The client reads the limits as amounts on top of the chips on the table (BuyInWindowModel).
		session.Send(TcpWire.Build(MessageType.IGM_BUYIN, w =>
		{
			w.Write(Math.Max(0, MinBuyIn - onTable));
			w.Write(Math.Max(0, MaxBuyIn - onTable));
			w.Write(onTable);
			w.Write(requested);
		}));
	}

	private TableSeat SeatOf(TcpSession session)
	{
		return _seats.FirstOrDefault(s => s != null && !s.IsBot && !s.Left && s.Account == session.Account);
	}
}
