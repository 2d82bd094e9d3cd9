/*
 * Serializable sprite set for one collection: one sprite per card and one ring sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class CashCollectionMilestoneAssets
{
	public Sprite[] CardSprites;
	public Sprite RingSprite;
}
