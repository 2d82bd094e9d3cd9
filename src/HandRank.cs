using System.Collections.Generic;

/// <summary>
/// The rank of a five-card hand and its deciding cards, then the kickers from high to low.
/// </summary>
public class HandRank
{
	public HandRankType HandRankType;
	public List<Card> HandRankCards = new List<Card>();
}
