/// <summary>
/// Adds parallel prize type and value arrays, round, template ID and offer category to the
/// lose-window model.
/// </summary>
public class TournamentWinWindowModel : TournamentLoseWindowModel
{
    public TournamentPrizeType[] PrizeTypes;
    public long[] PrizeValues;
    public int Round;
    public int TemplateId;
    public ShopModel.ShopCategory OfferCategory;
}
