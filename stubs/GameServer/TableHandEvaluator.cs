// Stand-in for the game server: ranks poker hands the way the client's card code does
// (CardUtilities.CalculateWinCards and HandRankType): a five-card hand's rank, then its deciding
// cards and kickers from high to low; the wheel A-5-4-3-2 is a five-high straight and A-K-Q-J-T
// suited is royal. Hold'em and draw take the best five of all cards; Omaha exactly two hole cards
// and three board cards. Card bytes as on the wire: 1..52 = (rank - 2) * 4 + suit + 1.
using System;
using System.Collections.Generic;

public static class TableHandEvaluator
{
	// The client's HandRankType values.
	public const int HighCard = 1;
	public const int OnePair = 2;
	public const int TwoPairs = 3;
	public const int ThreeOfAKind = 4;
	public const int Straight = 5;
	public const int Flush = 6;
	public const int FullHouse = 7;
	public const int FourOfAKind = 8;
	public const int StraightFlush = 9;
	public const int RoyalStraightFlush = 10;

	private static readonly string[] RankNames =
	{
		"", "High Card", "One Pair", "Two Pairs", "Three of a Kind", "Straight", "Flush", "Full House",
		"Four of a Kind", "Straight Flush", "Royal Flush",
	};

	public static int Rank(byte card)
	{
		return (card - 1) / 4 + 2;
	}

	public static int Suit(byte card)
	{
		return (card - 1) % 4;
	}

	public static string RankName(long score)
	{
		return RankNames[HandRankOf(score)];
	}

	public static int HandRankOf(long score)
	{
		return (int)(score >> 20);
	}

	/// <summary>
	/// A five-card hand's score: the HandRankType in the high bits, then the five ranks in the
	/// order CalculateWinCards lists them (deciding cards first, then kickers), so a higher score
	/// is a better hand and equal scores tie.
	/// </summary>
	public static long Score5(IList<byte> cards)
	{
		int[] ranks = new int[5];
		bool flush = true;
		for (int i = 0; i < 5; i++)
		{
			ranks[i] = Rank(cards[i]);
			if (Suit(cards[i]) != Suit(cards[0]))
			{
				flush = false;
			}
		}
		Array.Sort(ranks);
		Array.Reverse(ranks);

		bool straight = true;
		for (int i = 1; i < 5; i++)
		{
			if (ranks[i - 1] - ranks[i] != 1)
			{
				straight = false;
			}
		}
		if (ranks[0] == 14 && ranks[1] == 5 && ranks[2] == 4 && ranks[3] == 3 && ranks[4] == 2)
		{
			straight = true;
			ranks = new[] { 5, 4, 3, 2, 14 };
		}

		if (flush)
		{
			int type = straight ? (ranks[0] == 14 ? RoyalStraightFlush : StraightFlush) : Flush;
			return Pack(type, ranks);
		}

		// Ranks grouped: bigger groups first, then higher ranks.
		Dictionary<int, int> counts = new Dictionary<int, int>();
		foreach (int rank in ranks)
		{
			counts[rank] = counts.TryGetValue(rank, out int n) ? n + 1 : 1;
		}
		List<int> order = new List<int>(ranks);
		order.Sort((a, b) => counts[a] != counts[b] ? counts[b].CompareTo(counts[a]) : b.CompareTo(a));
		int first = counts[order[0]];
		int second = counts.Count > 1 ? counts[order[first]] : 0;

		if (first == 4)
		{
			return Pack(FourOfAKind, order.ToArray());
		}
		if (first == 3 && second == 2)
		{
			return Pack(FullHouse, order.ToArray());
		}
		if (straight)
		{
			return Pack(Straight, ranks);
		}
		if (first == 3)
		{
			return Pack(ThreeOfAKind, order.ToArray());
		}
		if (first == 2 && second == 2)
		{
			return Pack(TwoPairs, order.ToArray());
		}
		if (first == 2)
		{
			return Pack(OnePair, order.ToArray());
		}
		return Pack(HighCard, ranks);
	}

	/// <summary>The best score the hole cards make with the board (fewer than five cards: ranks the groups only).</summary>
	public static long Best(bool omaha, IList<byte> hole, IList<byte> board)
	{
		long best = -1;
		if (omaha && board.Count >= 3)
		{
			foreach (byte[] two in Choose(hole, 2))
			{
				foreach (byte[] three in Choose(board, 3))
				{
					best = Math.Max(best, Score5(new[] { two[0], two[1], three[0], three[1], three[2] }));
				}
			}
			return best;
		}
		List<byte> all = new List<byte>(hole);
		all.AddRange(board);
		if (all.Count < 5)
		{
			return Partial(all);
		}
		foreach (byte[] five in Choose(all, 5))
		{
			best = Math.Max(best, Score5(five));
		}
		return best;
	}

	/// <summary>Fewer than five cards (before the flop): pairs, trips and quads count, nothing else.</summary>
	private static long Partial(List<byte> cards)
	{
		Dictionary<int, int> counts = new Dictionary<int, int>();
		foreach (byte card in cards)
		{
			int rank = Rank(card);
			counts[rank] = counts.TryGetValue(rank, out int n) ? n + 1 : 1;
		}
		int most = 0;
		int pairs = 0;
		foreach (int n in counts.Values)
		{
			most = Math.Max(most, n);
			pairs += n == 2 ? 1 : 0;
		}
		int type = most == 4 ? FourOfAKind : most == 3 ? ThreeOfAKind : pairs == 2 ? TwoPairs : most == 2 ? OnePair : HighCard;
		return Pack(type, new int[0]);
	}

	public static List<byte[]> Choose(IList<byte> cards, int k)
	{
		List<byte[]> result = new List<byte[]>();
		int[] index = new int[k];
		void Recurse(int start, int depth)
		{
			if (depth == k)
			{
				byte[] pick = new byte[k];
				for (int i = 0; i < k; i++)
				{
					pick[i] = cards[index[i]];
				}
				result.Add(pick);
				return;
			}
			for (int i = start; i <= cards.Count - (k - depth); i++)
			{
				index[depth] = i;
				Recurse(i + 1, depth + 1);
			}
		}
		Recurse(0, 0);
		return result;
	}

	private static long Pack(int type, int[] ranks)
	{
		long score = type;
		for (int i = 0; i < 5; i++)
		{
			score = (score << 4) | (long)(i < ranks.Length ? ranks[i] : 0);
		}
		return score;
	}
}
