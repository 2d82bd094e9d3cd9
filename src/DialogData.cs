/// <summary>
/// Negative codes that tag dialogs for low chips, failed quickplay or failed auto-rebuy.
/// </summary>
public enum DialogData
{
    DLG_DATA_GAME_CHIPS_TOO_LOW = -1,
    DLG_DATA_QUICKPLAY_FAILED = -2,
    DLG_DATA_AUTOREBUY_FAILED = -3
}
