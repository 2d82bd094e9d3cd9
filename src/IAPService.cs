/// <summary>
/// The "service" numbers of the payment items feed: what a purchased item credits.
/// </summary>
public static class IAPService
{
    /// <summary>
    /// The default for items that are not gold.
    /// </summary>
    public const int Gamechips = 0;

    /// <summary>
    /// The default for items of in_app_type "gold".
    /// </summary>
    public const int Gift_Gold = 6;
}
