/// <summary>
/// Error codes numbered from 1000 for internal, connection, data and cancellation failures.
/// </summary>
public enum ErrorCode
{
    INTERNAL_ERROR = 1000,
    CONNECTION_FAILED = 1001,
    INVALID_DATA = 1002,
    USER_CANCELED = 1003
}
