/// <summary>
/// Base controller of a seat: the seat's own card choices (the cards to change in a draw game).
/// </summary>
public class PlayerSlotController<TModel> : Controller<TModel> where TModel : GameTablePlayerSlotModel
{
    /// <summary>
    /// Flips the card's selection in the seat's cards and tells the views of the seat.
    /// </summary>
    public void ToggleCardSelection(Card card)
    {
        if (card == null || Model == null)
        {
            return;
        }

        CardSet cards = Model.ShowCards.Value;
        if (cards == null)
        {
            return;
        }

        foreach (Card item in cards)
        {
            if (ReferenceEquals(item, card) || item == card)
            {
                item.Selected = !item.Selected;
                break;
            }
        }

        Model.ShowCards.ForceValue = cards;
    }
}
