/// <summary>
/// Availability of in-app purchasing: ready, not available, or still initializing.
/// </summary>
public enum IAPStatus
{
    READY,
    NOT_AVAILABLE,
    INITIALIZING
}
