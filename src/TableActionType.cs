/// <summary>
/// Table actions; the only member is a timeout sit-out.
/// </summary>
public enum TableActionType
{
    TIMEOUT_SITOUT
}
