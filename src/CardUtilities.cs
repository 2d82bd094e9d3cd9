/*
 * Evaluates a set of poker cards to a hand category plus its cards, ordered with the defining
 * ranks first. It also turns that result into localized text and enumerates fixed-size card
 * subsets. GetHandRankCardMessage calls CalculateWinCards and passes the ordered cards to
 * CreateHandRankMessage. That method reads the leading rank and, where the category needs it, the
 * rank right after the first group. Ranks are expected as integer values 2 through 14, since they
 * index 13 rank buckets and the rank character table at Rank - 2.
 */
using System.Collections.Generic;
using System.Linq;

public static class CardUtilities
{
    /// <summary>
    /// Indexed by Rank - 2, so rank 2 maps to '2' and rank 14 to 'A'.
    /// </summary>
    private static readonly char[] CARD_RANK_NAME = new char[] { '2', '3', '4', '5', '6', '7', '8', '9', 'T', 'J', 'Q', 'K', 'A' };

    public static string GetHandRankCardMessage(CardSet cards)
    {
		HandRank handRank = CalculateWinCards(cards);
        string cardMessage = string.Empty;

        switch (handRank.HandRankType)
        {
            case HandRankType.ROYAL_STRAIGHT_FLUSH:
                cardMessage = LocalizationManager.GetText("IDS_POKER_HAND_ROYAL_FLUSH");
                break;
            case HandRankType.STRAIGHT_FLUSH:
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_STRAIGHT_FLUSH", handRank.HandRankCards, 1, 0);
                break;
            case HandRankType.FOUR_OF_A_KIND:
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_FOUR_OF_A_KIND", handRank.HandRankCards, 4, 0);
                break;
            case HandRankType.FULL_HOUSE:
                // Counts 3 and 2 read the triple at index 0 and the pair at index 3. T T T 4 4
                // gives "TTT" and "44".
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_FULL_HOUSE", handRank.HandRankCards, 3, 2);
                break;
            case HandRankType.FLUSH:
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_FLUSH", handRank.HandRankCards, 1, 0);
                break;
            case HandRankType.STRAIGHT:
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_STRAIGHT", handRank.HandRankCards, 1, 0);
                break;
            case HandRankType.THREE_OF_A_KIND:
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_THREE_OF_A_KIND", handRank.HandRankCards, 3, 0);
                break;
            case HandRankType.TWO_PAIRS:
                // Two pairs come ordered high pair, low pair, kicker. K 9 9 4 4 becomes 9 9 4 4 K,
                // giving "99" and "44".
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_TWO_PAIRS", handRank.HandRankCards, 2, 2);
                break;
            case HandRankType.ONE_PAIR:
                cardMessage = CreateHandRankMessage("IDS_POKER_HAND_ONE_PAIR", handRank.HandRankCards, 2, 0);
                break;
			default:
				cardMessage = CreateHandRankMessage("IDS_POKER_HAND_HIGH_CARD", handRank.HandRankCards, 1, 0);
				break;
        }
        return cardMessage;
    }

	public static HandRank CalculateWinCards(CardSet cards)
	{
		HandRank handRank = new HandRank();
		CardSet tablecards = new CardSet();
		// The straight check and the kicker ordering below rely on this descending order.
		tablecards.AddRange(cards.OrderByDescending(x => x.Rank).ToList());
		List<List<Card>> cardsBySuit = new List<List<Card>>();
		List<List<Card>> cardsByRank = new List<List<Card>>();
		for (int i = 0; i < 13; i++)
		{
			if (i < 4)
			{
				cardsBySuit.Add(new List<Card>());
			}
			cardsByRank.Add(new List<Card>());
		}

		// Assumes a straight and drops to high card at the first adjacent pair whose ranks differ
		// by anything but 1, so a pair also ends it. K Q J T 9 stays a straight; K K Q J T does
		// not.
		handRank.HandRankType = HandRankType.STRAIGHT;
		for (int j = 0; j < tablecards.Count; j++)
		{
			if (j != 0 && tablecards[j - 1].Rank - tablecards[j].Rank != 1 && handRank.HandRankType == HandRankType.STRAIGHT)
			{
				handRank.HandRankType = HandRankType.HIGH_CARD;
			}
			cardsBySuit[(int)tablecards[j].Suit].Add(tablecards[j]);
			cardsByRank[((int)tablecards[j].Rank - 2)].Add(tablecards[j]);
		}

		// The wheel A 5 4 3 2 counts as a straight. The ace is moved to the end so the list reads
		// 5 4 3 2 A and the top card is the five. This reads indices 0 to 4, so it needs at least
		// five cards.
		if (tablecards[0].Rank == Card.RankType.ACE && tablecards[1].Rank == Card.RankType.PIP_5 && tablecards[2].Rank == Card.RankType.PIP_4 &&
			tablecards[3].Rank == Card.RankType.PIP_3 && tablecards[4].Rank == Card.RankType.PIP_2)
		{
			handRank.HandRankType = HandRankType.STRAIGHT;
			tablecards.Add(tablecards[0]);
			tablecards.RemoveAt(0);
		}

		// A flush is a suit bucket holding exactly five cards. A straight flush topped by an ace
		// is royal, while the rotated wheel starts with the five and so stays a straight flush.
		if (cardsBySuit.FindIndex(x => x.Count == 5) != -1)
		{
			handRank.HandRankCards.AddRange(tablecards);
			if (handRank.HandRankType == HandRankType.STRAIGHT)
			{
				if (tablecards[0].Rank == Card.RankType.ACE)
				{
					handRank.HandRankType = HandRankType.ROYAL_STRAIGHT_FLUSH;
				}
				else
				{
					handRank.HandRankType = HandRankType.STRAIGHT_FLUSH;
				}
			}
			else
			{
				handRank.HandRankType = HandRankType.FLUSH;
			}
			return handRank;
		}

        // FindIndex scans from rank 2 upward and finds the lowest rank with that count;
        // FindLastIndex finds the highest. With pairs of 4s and 9s, Ending points at the 4s and
        // Beginning at the 9s.
        int indexOfQuads = cardsByRank.FindIndex(x => x.Count == 4);
        int indexOfTriples = cardsByRank.FindIndex(x => x.Count == 3);
        int indexOfPairsByRankEnding = cardsByRank.FindIndex(x => x.Count == 2);
		int indexOfPairsByRankBeginning = cardsByRank.FindLastIndex(x => x.Count == 2);

		if (indexOfQuads != -1)
		{ // four of kind
			handRank.HandRankType = HandRankType.FOUR_OF_A_KIND;
			handRank.HandRankCards.AddRange(cardsByRank[indexOfQuads]);
			// Kickers are the remaining cards in descending order, found by excluding cards
			// already placed.
			handRank.HandRankCards.AddRange(tablecards.FindAll(x => !handRank.HandRankCards.Contains(x)));

            return handRank;
		}

		if (indexOfTriples != -1 && indexOfPairsByRankEnding != -1)
		{ // fullHouse
			handRank.HandRankType = HandRankType.FULL_HOUSE;
			handRank.HandRankCards.AddRange(cardsByRank[indexOfTriples]);
			handRank.HandRankCards.AddRange(cardsByRank[indexOfPairsByRankEnding]);

            return handRank;
		}

		if (handRank.HandRankType == HandRankType.FLUSH)
		{
			handRank.HandRankCards.AddRange(tablecards);

            return handRank;
		}

		if (handRank.HandRankType == HandRankType.STRAIGHT)
		{
			handRank.HandRankCards.AddRange(tablecards);

            return handRank;
		}

		if (indexOfTriples != -1)
		{ // three  of kind
			handRank.HandRankType = HandRankType.THREE_OF_A_KIND;
			handRank.HandRankCards.AddRange(cardsByRank[indexOfTriples]);
			handRank.HandRankCards.AddRange(tablecards.FindAll(x => !handRank.HandRankCards.Contains(x)));

            return handRank;
		}

		// Two pairs need two different pair ranks, and the higher pair is added first.
		if (indexOfPairsByRankEnding != -1 && indexOfPairsByRankBeginning != -1 && indexOfPairsByRankEnding != indexOfPairsByRankBeginning)
		{ // two pair
			handRank.HandRankType = HandRankType.TWO_PAIRS;
			handRank.HandRankCards.AddRange(cardsByRank[indexOfPairsByRankBeginning]);
			handRank.HandRankCards.AddRange(cardsByRank[indexOfPairsByRankEnding]);
			handRank.HandRankCards.AddRange(tablecards.FindAll(x => !handRank.HandRankCards.Contains(x)));
			
			return handRank;
		}

		if (indexOfPairsByRankEnding != -1)
		{ // pair
			handRank.HandRankType = HandRankType.ONE_PAIR;
			handRank.HandRankCards.AddRange(cardsByRank[indexOfPairsByRankEnding]);
			handRank.HandRankCards.AddRange(tablecards.FindAll(x => !handRank.HandRankCards.Contains(x)));
			
			return handRank;
		}
		handRank.HandRankCards.Add(tablecards[0]);
		handRank.HandRankCards.AddRange(tablecards.FindAll(x => !handRank.HandRankCards.Contains(x)));
		return handRank;
	}

	/// <summary>
	/// Returns every subset of the given length drawn from cardSet from startingIndex on, each kept
	/// in cardSet order. For example, four cards and length 3 give (0,1,2), (0,1,3), (0,2,3) and
	/// (1,2,3).
	/// </summary>
	public static List<List<Card>> Combinations(CardSet cardSet, int startingIndex = 0, int combinationLenght = 2)
	{
		List<List<Card>> combinations = new List<List<Card>>();
		if (combinationLenght == 2)
		{
			int k = 0;
			for (int i = startingIndex; i < cardSet.Count; i++)
			{
				for (int j = i + 1; j < cardSet.Count; j++)
				{
					// Add a comibination [i, j]
					combinations.Add(new List<Card>());
					combinations[k].Add(cardSet[i]);
					// The list holds one card at this point, so this adds cardSet[j] exactly once.
					while (combinations[k].Count < combinationLenght)
					{
						combinations[k].Add(cardSet[j]);
					}
					k++;
				}
			}
			return combinations;
		}

		List<List<Card>> temp = new List<List<Card>>();
		// Each card i is prefixed to every shorter subset drawn after it, and the bound leaves
		// enough cards for the rest. The recursion bottoms out at length 2.
		for (int i = startingIndex; i < cardSet.Count - combinationLenght + 1; i++)
		{
			// Combinations of a given lenght is obtained by using
			// the getCombinations with a lenght smaller by 1
			combinations = Combinations(cardSet, i + 1, combinationLenght - 1);
			for (int j = 0; j < combinations.Count; j++)
			{
				combinations[j].Insert(0, cardSet[i]);
			}
			for (int j = 0; j < combinations.Count; j++)
			{
				temp.Add(combinations[j]);
			}
		}
		return temp;
	}

	private static string CreateHandRankMessage(string ids, List<Card> cards, int firstRankCount, int secondRankCount)
	{
        // Needs more cards than firstRankCount, because cards[firstRankCount] is read even when
        // secondRankCount is 0.
        if (cards.Count == 0 || cards.Count <= firstRankCount)
        {
            Singleton<ApplicationLogger>.Instance.HandleLog("Trying to create hand rank Message but there is only " + cards.Count + " cards when firstRankCount is " + firstRankCount,
                string.Empty, UnityEngine.LogType.Warning);
            return string.Empty;
        }

        string firstRankName = GetMultipleRank(cards[0], firstRankCount);
        string secondRankName = GetMultipleRank(cards[firstRankCount], secondRankCount);
        return string.Format(LocalizationManager.GetText(ids), firstRankName, secondRankName);
	}

    private static string GetMultipleRank(Card card, int count)
    {
        // Starts as null, so a count of 0 returns null, which string.Format renders as an empty
        // string.
        string rankMessage = null;
        for (int i = 0; i < count; i++)
        {
            rankMessage += CARD_RANK_NAME[((int)card.Rank) - 2];
        }
        return rankMessage;
    }
}
