/// <summary>
/// Outcomes of an in-app purchase, from success through duplicates, cancellations, validation
/// failures and unknown errors.
/// </summary>
public enum IAPPurchaseResult
{
    OK,
    DUPLICATED_TRANSACTION,
    DUPLICATED_RECEIPT,
    DEFFERED,
    USER_CANCELLED,
    PAYMENT_DECLINED,
    PURCHASING_UNAVAILABLE,
    EXISTING_PURCHASE_PENDING,
    PRODUCT_UNAVAILABLE,
    SIGNATURE_INVALID,
    RECEIPT_INVALID,
    UNKNOWN_ERROR
}
