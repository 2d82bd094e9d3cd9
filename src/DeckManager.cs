using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the sprite of a card face at a size. The card art is not part of the project, so each card
/// and size gets a blank sprite named after the card ("Ah_FULL"; the back is "Xx"), made once and
/// kept.
/// </summary>
public class DeckManager : Singleton<DeckManager>
{
    private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

    public Sprite GetCardSprite(Card card, CardSizeType cardSizeType)
    {
        if (card == null)
        {
            return null;
        }

        string key = CardName(card) + "_" + cardSizeType;
        Sprite sprite;
        if (!_sprites.TryGetValue(key, out sprite) || sprite == null)
        {
            int width = cardSizeType == CardSizeType.MINI ? 4 : 8;
            int height = cardSizeType == CardSizeType.MINI ? 6 : 12;
            Texture2D texture = new Texture2D(width, height);
            texture.name = key;
            sprite = Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = key;
            _sprites[key] = sprite;
        }

        return sprite;
    }

    private static string CardName(Card card)
    {
        bool known = card.Rank >= Card.RankType.PIP_2 && card.Rank <= Card.RankType.X && card.Suit >= Card.SuitType.CLUBS &&
            card.Suit <= Card.SuitType.X;
        return known ? card.GetShortName() : (int)card.Rank + "." + (int)card.Suit;
    }
}
