/*
 * Keeps an ordered list of Card objects. The list can be parsed from concatenated two-character
 * codes and printed back in long or short form. Two sets are equal under == when they hold equal
 * cards in the same order, while Equals also requires base.Equals to pass.
 */
using System.Text;
using System.Collections.Generic;

public class CardSet : ObservableList<Card>
{
	public CardSet()
	{
	}

	public CardSet(string cards)
	{
		// Empty input or an odd length leaves the set empty; "AsKd" gives two cards, read two
		// characters at a time.
		if (string.IsNullOrEmpty(cards) || cards.Length % 2 != 0)
		{
			return;
		}

		for (int i = 0; i < cards.Length; i+=2)
		{
			Add(new Card(cards.Substring(i, 2)));
		}
	}

	public CardSet(Card card, int cardCount)
	{
		for (int i = 0; i < cardCount; i++)
		{
			// The same Card instance is added cardCount times, so changing one entry changes all
			// of them.
			Add(card);
		}
	}

	public CardSet Clone()
	{
		var cardSet = new CardSet();

		foreach (var card in this)
		{
			// Each card is cloned, so the copy's cards, including their Selected flag, can change
			// without touching this set.
			cardSet.Add(card.Clone());
		}

		return cardSet;
	}

	/////////////////////
	////// Operators and functions

	public static bool operator==(CardSet cardSet1, CardSet cardSet2)
	{
		if (ReferenceEquals(cardSet1, cardSet2))
		{
			return true;
		}

		if ((object)cardSet1 == null || (object)cardSet2 == null)
		{
			return false;
		}

		return CompareCards(cardSet1, cardSet2);
	}

	public static bool operator!=(CardSet cardSet1, CardSet cardSet2)
	{
		return (!(cardSet1 == cardSet2));
	}

	public override bool Equals(object obj)
	{
		var cardSet = obj as CardSet;

		if ((object)cardSet == null)
		{
			return false;
        }

		return base.Equals(obj) && CompareCards(this, cardSet);
	}

	public override int GetHashCode()
	{
		int ret = base.GetHashCode();
		foreach(var card in this)
		{
			ret ^= card.GetHashCode();
		}

		return ret;
	}

	public override string ToString()
	{
        var str = new StringBuilder();

		str.Append("(");
		for (int i = 0; i < this.Count; i++)
		{
            str.Append((this[i] + (i < this.Count - 1 ? " " : string.Empty)));
		}
		str.Append(")");

		return str.ToString();
	}

	public string GetShortName()
	{
		var str = new StringBuilder();

		for (int i = 0; i < this.Count; i++)
		{
            str.Append(this[i].GetShortName() + (i < this.Count - 1 ? " " : string.Empty));
		}

		return str.ToString();
	}

	public void Add(string card)
	{
		Add(new Card(card));
	}

	public bool Equals(CardSet cardSet)
	{
		return base.Equals(cardSet) && CompareCards(this, cardSet);
	}

	private static bool CompareCards(List<Card> cardList1, List<Card> cardList2)
	{
		if(cardList1.Count != cardList2.Count)
		{
			return false;
		}

		for(int i = 0; i < cardList1.Count; i++)
		{
			if(cardList1[i] != cardList2[i])
			{
				return false;
			}
		}

		return true;
	}
}
