/*
 * Base for singleton analytics factories that stamp every event with the same player, device and
 * app fields. Initialize must run first: it stores the session values and starts an asynchronous
 * advertising-ID request. CreateEvent then builds a new AnalyticsEvent from these values, live
 * system information and other singletons, and subclasses add their event-specific keys to it.
 */
using UnityEngine;
using UnityEngine.Assertions.Comparers;

public class EventFactoryBase<T> : Singleton<T>
    where T : MonoBehaviour {

    private int _playerID;

    private int _affiliateID;
    private string _localeChain;
    private string _accessSource;
    private string _timeZone;
    private uint _newUserInfo;
    private string _gameID;
    private string _advertisingID;

    /// <summary>
    /// Until this runs, events carry default values: player and affiliate 0 and null strings.
    /// </summary>
    public virtual void Initialize(int playerID, int affiliateID, string localeChain, string accessSource, string timeZone, uint newUserInfo, int gameNumber) {
        _playerID = playerID;
        _affiliateID = affiliateID;
        _localeChain = localeChain;
        _accessSource = accessSource;
        _timeZone = timeZone;
        _newUserInfo = newUserInfo;
        // Only a game number equal to the Omaha constant selects the Omaha ID; any other number
        // gives the other ID.
        _gameID = gameNumber == Constants.GAME_TYPE_OMAHA ? "POKER_OMAHA_V2" : "POKER_LIVE_PRO";
        _advertisingID = string.Empty;
        // The ID arrives in a callback, so events created before it returns carry an empty
        // Advertisement_ID.
        GetAdvertisingID();
    }

    /// <summary>
    /// Keys added here cannot be added again by subclasses, because AnalyticsEvent.AddParam throws
    /// on duplicates. The uint New_user_info goes through the long overload and is stored as a
    /// decimal string.
    /// </summary>
    protected AnalyticsEvent CreateEvent(string category, string name) {

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.AddParam("Game_ID", _gameID);
        analyticsEvent.AddParam("Player_ID", _playerID);

        analyticsEvent.AddParam("Affiliate_ID", _affiliateID);
        analyticsEvent.AddParam("Platform_ID", "Unity3D");

        analyticsEvent.AddParam("OS_ID", GetDeviceOS());
        analyticsEvent.AddParam("OS_version", SystemInfo.operatingSystem);

        analyticsEvent.AddParam("Advertisement_ID", _advertisingID);

        analyticsEvent.AddParam("Device_category", GetDeviceCategory());
        analyticsEvent.AddParam("Device_version", SystemInfo.deviceModel);
        analyticsEvent.AddParam("Device_ID", SystemInfo.deviceUniqueIdentifier);

        analyticsEvent.AddParam("Language_ID", GetGameLanguage());
        analyticsEvent.AddParam("Device_language_ID", System.Enum.GetName(typeof(SystemLanguage), Application.systemLanguage));

        analyticsEvent.AddParam("App_version", Application.version);

        analyticsEvent.AddParam("Access_source", _accessSource);
        analyticsEvent.AddParam("Time_zone", _timeZone);
        analyticsEvent.AddParam("New_user_info", _newUserInfo);
        // These two keys are what AnalyticsEvent.Name and Category return, and the trackers filter
        // on them.
        analyticsEvent.AddParam("Event_category", category);
        analyticsEvent.AddParam("Event_name", name);
        analyticsEvent.AddParam("Tests", Singleton<ABTestManager>.Instance.ABTestAnalyticJson);
        analyticsEvent.AddParam("Appsflyer_ID", Singleton<AppsFlyerManager>.Instance.AppsFlyerId);

        return analyticsEvent;
    }

    private void GetAdvertisingID() {
        Application.RequestAdvertisingIdentifierAsync(
            delegate (string advertisingId, bool trackingEnabled, string error) {
                // A null or empty ID is stored as an empty string; the error text and tracking
                // flag are not used.
                this._advertisingID = !string.IsNullOrEmpty(advertisingId) ? advertisingId : string.Empty;
            }
        );
    }

    private string GetDeviceCategory() {
        switch (SystemInfo.deviceType) {
            case DeviceType.Desktop:
                return "Desktop";
            case DeviceType.Handheld:
                // Handheld devices with a screen diagonal over 6.5 inches count as tablets.
                return GetScreenDiagonalInches() > 6.5f ? "Tablet" : "Phone";
            default:
                return "Unknown";
        }
    }

    private static string GetGameLanguage() {
        // Maps the two-letter locale to a language_region code; any locale not listed gives
        // "en_EN".
        switch (LocalizationManager.FindLocalChain()) {
            case "cs":
                return "cs_CZ";
            case "de":
                return "de_DE";
            case "en":
                return "en_US";
            case "es":
                return "es_ES";
            case "fr":
                return "fr_FR";
            case "it":
                return "it_IT";
            case "pl":
                return "pl_PL";
            case "pt":
                return "pt_PT";
            case "ru":
                return "ru_RU";
            case "tr":
                return "tr_TR";
            default:
                return "en_EN";
        }
    }

    /// <summary>
    /// Screen.dpi is 0 when it is unknown, so any value outside 25 to 1000 is replaced by 150. For
    /// example, 1080×1920 at 420 dpi gives √4852800 ≈ 2202.9 pixels, about 5.2 inches, which makes
    /// the device a Phone.
    /// </summary>
    private float GetScreenDiagonalInches() {
        float dpi = Screen.dpi;

        if (dpi < 25f || dpi > 1000f) {
            dpi = 150;
        }

        int widthPixelSquared = Screen.width * Screen.width;
        int heightPixelSquared = Screen.height * Screen.height;
        float diagonalPixel = Mathf.Sqrt(widthPixelSquared + heightPixelSquared);
        float diagonalInches = diagonalPixel / dpi;
        return diagonalInches;
    }

    private string GetDeviceOS()
    {
        return "Android";
    }
}
