/*
 * Checks the card evaluator and the card types against fixed hands written as two-character
 * rank-and-suit strings. A CardSet parsed from such a string goes through CardUtilities, and the
 * tests compare the rank, the ordered deciding cards and the readable message it produces.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CardRulesTests
{
    [Theory]
    [InlineData("AsKsQsJsTs", HandRankType.ROYAL_STRAIGHT_FLUSH, "AKQJT")]
    [InlineData("5h4h3h2hAh", HandRankType.STRAIGHT_FLUSH, "5432A")]
    [InlineData("9c9d9h9sKd", HandRankType.FOUR_OF_A_KIND, "9999K")]
    [InlineData("9cKd9hKs9s", HandRankType.FULL_HOUSE, "999KK")]
    [InlineData("2d9d5dJdKd", HandRankType.FLUSH, "KJ952")]
    [InlineData("As2d3c4h5s", HandRankType.STRAIGHT, "5432A")]
    [InlineData("7c7d7hAs2d", HandRankType.THREE_OF_A_KIND, "777A2")]
    [InlineData("4c4dJhJs9d", HandRankType.TWO_PAIRS, "JJ449")]
    [InlineData("QcQd2h7s9d", HandRankType.ONE_PAIR, "QQ972")]
    [InlineData("Ac3d8hTs5d", HandRankType.HIGH_CARD, "AT853")]
    public void FiveCardsRankAndOrderTheirDecidingCards(string cards, HandRankType rank, string order)
    {
        // The whole five-card string becomes one CardSet, so the evaluator always judges exactly
        // these five cards.
        HandRank handRank = CardUtilities.CalculateWinCards(new CardSet(cards));

        Assert.Equal(rank, handRank.HandRankType);
        // Only the first character of each short name is kept, so a ten shows as "T". A wheel
        // straight such as A-2-3-4-5 puts the ace last and reads "5432A".
        Assert.Equal(order, string.Concat(handRank.HandRankCards.Select(c => c.GetShortName()[0])));
    }

    [Fact]
    public void HandMessageNamesTheRanksOfAnOrderedHand()
    {
        Assert.Equal("Full house, KKK full of 99", CardUtilities.GetHandRankCardMessage(new CardSet("KcKdKh9s9d")));
        Assert.Equal("Royal flush", CardUtilities.GetHandRankCardMessage(new CardSet("AsKsQsJsTs")));
    }

    [Fact]
    public void HandMessageNamesTheRanksOfAnUnorderedHand()
    {
        // The same hands as in the ordered test, listed in another order, must give the same
        // message, so the message cannot depend on input order.
        Assert.Equal("Full house, KKK full of 99", CardUtilities.GetHandRankCardMessage(new CardSet("9s9dKcKdKh")));
        Assert.Equal("Four of a kind, 9999", CardUtilities.GetHandRankCardMessage(new CardSet("Kd9c9d9h9s")));
    }

    [Fact]
    public void CardIdsAndNamesMapToRankAndSuit()
    {
        // Ids run 1 for 2c and 5 for 3c up to 52 for As, so they go in steps of four per rank. Id
        // 0 has rank X.
        Assert.Equal("2c", new Card(1).GetShortName());
        Assert.Equal("3c", new Card(5).GetShortName());
        Assert.Equal("As", new Card(52).GetShortName());
        Assert.Equal(Card.RankType.X, new Card(0).Rank);
        // A card built from enums and one parsed from "Qh" must be equal and must hash alike, or
        // the HashSet lookup on the next line fails.
        Assert.Equal(new Card(Card.RankType.QUEEN, Card.SuitType.HEARTS), new Card("Qh"));
        Assert.True(new HashSet<Card> { new Card(Card.RankType.QUEEN, Card.SuitType.HEARTS) }.Contains(new Card("Qh")));
        // A string with a dangling character yields an empty set.
        Assert.Empty(new CardSet("AhK"));
    }

    [Fact]
    public void CombinationsKeepInputOrder()
    {
        var cards = new CardSet("AhKhQhJh");

        // Four cards give six combinations by default, the same count as unordered pairs.
        Assert.Equal(6, CardUtilities.Combinations(cards).Count);
        var triples = CardUtilities.Combinations(cards, 0, 3);
        // Asking for threes gives four sets, and the first keeps the input's order.
        Assert.Equal(4, triples.Count);
        Assert.Equal("AhKhQh", string.Concat(triples[0].Select(c => c.GetShortName())));
    }
}
