using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows a set of cards, one CardRenderer per card (made from _cardPrefab when the set has more
/// cards than renderers). Deals fly the cards in from a seat's dealer button position; folds fly them
/// back there and hide them; the winning cards stay lit while the others dim.
/// </summary>
public class CardSetRenderer : MonoBehaviour
{
    private const float DEAL_DURATION = 0.25f;
    private const float DEAL_DELAY_STEP = 0.1f;
    private const float FOLD_DURATION = 0.25f;
    private const float DIMMED_ALPHA = 0.5f;

    [SerializeField] private CardRenderer _cardPrefab;
    [SerializeField] private List<CardRenderer> _cardRenderers = new List<CardRenderer>();

    private readonly List<Vector3> _restPositions = new List<Vector3>();
    private CardSet _cardSet;

    private void Awake()
    {
        // A card prefab kept under the renderer is only a template.
        if (_cardPrefab != null && _cardPrefab.transform.parent == transform && !_cardRenderers.Contains(_cardPrefab))
        {
            _cardPrefab.gameObject.SetActive(false);
        }
    }

    public CardSet CardSet
    {
        get { return _cardSet; }
        set
        {
            _cardSet = value;
            UpdateCards();
        }
    }

    /// <summary>
    /// The card shown by the renderer on the given transform, or null.
    /// </summary>
    public Card GetCard(RectTransform cardTransform)
    {
        CardRenderer cardRenderer = _cardRenderers.Find(renderer => renderer != null && renderer.transform == cardTransform);
        return cardRenderer != null ? cardRenderer.Card : null;
    }

    /// <summary>
    /// Shows the cards; with animate and a start position each card flies in from there, one after
    /// the other in dealing order (delayCount cards were dealt before, playersInGame cards per round).
    /// </summary>
    public void DealCardsAnimation(CardSet cardSet, RectTransform from, int delayCount, int playersInGame, bool animate, string tableGID)
    {
        CardSet = cardSet;
        if (_cardSet == null)
        {
            return;
        }

        int players = playersInGame > 0 ? playersInGame : 1;
        for (int i = 0; i < _cardSet.Count && i < _cardRenderers.Count; i++)
        {
            CardRenderer cardRenderer = _cardRenderers[i];
            Transform cardTransform = cardRenderer.transform;
            cardTransform.DOKill();
            SetAlpha(cardRenderer, 1f);
            if (!animate || from == null)
            {
                cardTransform.localPosition = _restPositions[i];
                continue;
            }

            float delay = (delayCount + i * players) * DEAL_DELAY_STEP;
            cardTransform.position = from.position;
            cardTransform.DOLocalMove(_restPositions[i], DEAL_DURATION).SetDelay(delay).SetEase(Ease.Linear);
            cardRenderer.FadeCard(1f, DEAL_DURATION, delay, tableGID ?? string.Empty, SoundName.card_deal_3);
        }
    }

    public void FoldCardsAnimation(RectTransform to)
    {
        FoldCardsAnimation(to, true);
    }

    /// <summary>
    /// Takes the cards away: with animate they fly to the given position and fade out first.
    /// </summary>
    public void FoldCardsAnimation(RectTransform to, bool animate)
    {
        for (int i = 0; i < _cardRenderers.Count; i++)
        {
            CardRenderer cardRenderer = _cardRenderers[i];
            if (cardRenderer == null || !cardRenderer.gameObject.activeSelf)
            {
                continue;
            }

            Transform cardTransform = cardRenderer.transform;
            cardTransform.DOKill();
            if (!animate || to == null)
            {
                HideCard(i);
                continue;
            }

            int index = i;
            Vector3 target = to.position - transform.position;
            cardTransform.DOLocalMove(target, FOLD_DURATION).SetEase(Ease.Linear).OnComplete(() => HideCard(index));
            cardRenderer.FadeCard(0f, FOLD_DURATION, 0f);
        }
    }

    /// <summary>
    /// The cards of the set that are among the winning cards stay lit; the others dim.
    /// </summary>
    public void ShowWinningCards(CardSet winningCards)
    {
        if (_cardSet == null || winningCards == null)
        {
            return;
        }

        for (int i = 0; i < _cardSet.Count && i < _cardRenderers.Count; i++)
        {
            SetAlpha(_cardRenderers[i], winningCards.Contains(_cardSet[i]) ? 1f : DIMMED_ALPHA);
        }
    }

    private void UpdateCards()
    {
        int count = _cardSet != null ? _cardSet.Count : 0;
        while (_cardRenderers.Count < count)
        {
            AddCardRenderer();
        }

        while (_restPositions.Count < _cardRenderers.Count)
        {
            _restPositions.Add(_cardRenderers[_restPositions.Count].transform.localPosition);
        }

        for (int i = 0; i < _cardRenderers.Count; i++)
        {
            CardRenderer cardRenderer = _cardRenderers[i];
            if (cardRenderer == null)
            {
                continue;
            }

            if (i < count)
            {
                cardRenderer.gameObject.SetActive(true);
                cardRenderer.Card = _cardSet[i];
                SetAlpha(cardRenderer, 1f);
            }
            else
            {
                cardRenderer.Card = null;
                cardRenderer.gameObject.SetActive(false);
            }
        }
    }

    private void AddCardRenderer()
    {
        CardRenderer cardRenderer;
        if (_cardPrefab != null)
        {
            cardRenderer = Instantiate(_cardPrefab.gameObject, transform, false).GetComponent<CardRenderer>();
            cardRenderer.gameObject.SetActive(true);
        }
        else
        {
            GameObject card = new GameObject("Card" + _cardRenderers.Count);
            card.transform.SetParent(transform, false);
            cardRenderer = card.AddComponent<CardRenderer>();
        }

        cardRenderer.gameObject.name = "Card" + _cardRenderers.Count;
        _cardRenderers.Add(cardRenderer);
    }

    private void HideCard(int index)
    {
        if (index >= _cardRenderers.Count || _cardRenderers[index] == null)
        {
            return;
        }

        CardRenderer cardRenderer = _cardRenderers[index];
        cardRenderer.gameObject.SetActive(false);
        if (index < _restPositions.Count)
        {
            cardRenderer.transform.localPosition = _restPositions[index];
        }
    }

    private static void SetAlpha(CardRenderer cardRenderer, float alpha)
    {
        if (cardRenderer.CardImage != null)
        {
            Color color = cardRenderer.CardImage.color;
            color.a = alpha;
            cardRenderer.CardImage.color = color;
        }

        if (cardRenderer.CardReverseImage != null)
        {
            Color color = cardRenderer.CardReverseImage.color;
            color.a = alpha;
            cardRenderer.CardReverseImage.color = color;
        }
    }
}
