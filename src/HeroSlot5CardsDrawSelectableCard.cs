/*
 * Passes a pointer click on this card to the nearest GameTableHeroSlotView above it, which toggles
 * the card's selection by its RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HeroSlot5CardsDrawSelectableCard : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        GameTableHeroSlotView heroSlotView = GetComponentInParent<GameTableHeroSlotView>();

        if (heroSlotView != null)
        {
            heroSlotView.ToggleCardSelection(GetComponent<RectTransform>());
        }
    }
}
