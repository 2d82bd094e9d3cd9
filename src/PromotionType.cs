/// <summary>
/// Promotion kinds: a CRM view or a first-time offer.
/// </summary>
public enum PromotionType
{
    CRM_VIEW,
    FIRST_TIME_OFFER
}
