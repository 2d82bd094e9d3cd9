/// <summary>
/// Holds a playing card as a rank and suit plus a Selected flag, built from values, from an id of 1
/// to 52, or from a two-character code. Comparison and hashing use only rank and suit, and
/// GetShortName maps back through the same lookup strings that the string constructor reads.
/// </summary>
public class Card
{
	public enum RankType
	{
		/// <summary>
		/// Numbering starts at 2, so each pip card's value equals its face number; ACE is 14 and X
		/// is 15.
		/// </summary>
		PIP_2 = 2,
		PIP_3,
		PIP_4,
		PIP_5,  //-V112
		PIP_6,  //-V112
		PIP_7,  //-V112
		PIP_8,  //-V112
		PIP_9,  //-V112
		PIP_10, //-V112
		JACK,
		QUEEN,
		KING,
		ACE,
		X
	}

	public enum SuitType : int
	{
		CLUBS,
		DIAMONDS,
		HEARTS,
		SPADES,
		X
	}

	private static string CardRanks = "23456789TJQKAX";
	private static string CardSuits = "cdhsx";

	public RankType Rank;
	public SuitType Suit;
	public bool Selected;

	public Card(RankType rank, SuitType suit)
	{
		Rank = rank;
		Suit = suit;
		Selected = true;
	}

	public Card(int id)
	{
		Selected = false;

		if (id <= 0 || id >= 53)
		{
			Rank = RankType.X;
			Suit = SuitType.X;
		}
		else
		{
			// Ids run four per rank in suit order: id 1 gives PIP_2 CLUBS, and id 52 gives
			// (51/4)+2 = 14, ACE, with 51%4 = 3, SPADES.
			Rank = (RankType)(((id - 1) / 4) + 2);
			Suit = (SuitType)((id - 1) % 4);
		}
	}

	public Card(RankType rank, SuitType suit, bool selected)
	{
		Rank = rank;
		Suit = suit;
		Selected = selected;
	}

	public Card(string rankSuit)
	{
		if (rankSuit.Length != 2)
		{
			return;
		}

		char rank = rankSuit[0];
		char suit = rankSuit[1];

		// A character that is not found gives IndexOf -1, so Rank becomes 1 and Suit becomes -1.
		Rank = (RankType)(CardRanks.IndexOf(rank) + 2);
		Suit = (SuitType)(CardSuits.IndexOf(suit));
	}

	public Card Clone()
	{
		return new Card(Rank, Suit, Selected);
	}

	/////////////////////
	////// Operators and functions

	public static bool operator ==(Card card1, Card card2)
	{
		if (ReferenceEquals(card1, card2))
		{
			return true;
		}

		if ((object)card1 == null || (object)card2 == null)
		{
			return false;
		}

		return card1.Rank == card2.Rank && card1.Suit == card2.Suit;
	}

	public static bool operator !=(Card card1, Card card2)
	{
		return (!(card1 == card2));
	}

	public override bool Equals(object obj)
	{
		var card = obj as Card;

		if ((object)card == null)
		{
			return false;
		}

		return Rank == card.Rank && Suit == card.Suit;
	}

	public override int GetHashCode()
	{
		// Suit values span 0 to 4, so multiplying the rank by 5 keeps each pair distinct: ACE
		// SPADES is 14*5+3 = 73.
		return (int)Rank * 5 + (int)Suit;
	}

	public override string ToString()
	{
		return string.Format("({0} {1})", Rank, Suit);
	}

	public bool Equals(Card card)
	{
		return Rank == card.Rank && Suit == card.Suit;
	}

	public string GetShortName()
	{
		return CardRanks[(int)Rank - 2].ToString() + CardSuits[(int)Suit].ToString();
	}
}
