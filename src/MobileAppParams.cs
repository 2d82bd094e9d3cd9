using System;
using UnityEngine;

/// <summary>
///     Класс для получения параметров запуска приложения и данных сессии игрока.
///     OnSessionDataReady вызывается при получении данных сессии.
/// </summary>
public class MobileAppParams : Singleton<MobileAppParams>
{
    /// <summary>
    ///     Событие, вызываемое при получении данных сессии игрока.
    /// </summary>
    public Action<MobileSessionParams> OnSessionDataReady;

    private int _affiliateId;
    private int _gameNumber;
    /// <summary>
    /// This is static, so the session data outlives this instance and any reloaded scene.
    /// </summary>
    private static MobileSessionParams _sessionParams;

    public bool IsTexas
    {
        // Game number 3000 is Texas; every other value, including 3001, is not.
        get { return _gameNumber == Constants.GAME_TYPE_TEXAS_HOLDEM; }
    }

    /// <summary>
    ///     Получение данных для старта игры.
    /// </summary>
    /// <returns></returns>
    public MobileStartParams GetStartParams()
    {
        return new MobileStartParams
        {
            XmlHost = "https://www.garvotia.example",
            GameNumber = _gameNumber,
            AffiliateID = _affiliateId,
            VirtualLobbyRoom = 0,
            LocaleChain = LocalizationManager.FindLocalChain(),
            TimeZone = TimeUtils.GetTimeZone(),
            GameInstance = 0
        };
    }

    /// <summary>
    ///     Установка данных сессии.
    /// </summary>
    public void SetSessionParams(int playerID, string sid, uint newUserInfo)
    {
        _sessionParams.PlayerID = playerID;
        _sessionParams.SID = sid;
        _sessionParams.NewUserInfo = newUserInfo;
        // The access source is always "GooglePlay", whatever the device.
        _sessionParams.AccessSource = "GooglePlay";

        if (OnSessionDataReady != null)
        {
            // Listeners receive the session data first, and the device info event is sent after
            // them.
            OnSessionDataReady(_sessionParams);
        }

        string resolution = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString();
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFMobile>.Instance
            .CreateDeviceInfoEvent(Screen.dpi, resolution, false, false));
    }

    /// <summary>
    ///     Получение данных ок сессии.
    /// </summary>
    /// <returns></returns>
    public MobileSessionParams GetSessionParams()
    {
        return _sessionParams;
    }

    /// <summary>
    ///     Установка аффилиата в зависимости от игры.
    /// </summary>
    public void SetAffiliate()
    {
        bool isTexas = _gameNumber == Constants.GAME_TYPE_TEXAS_HOLDEM;
        // This reads _gameNumber, so it gives the right result only after Awake has set it.
        _affiliateId = isTexas ? 400385 : 400386;
    }

    private void Awake()
    {
        // An application identifier that contains "omaha" selects 3001; everything else falls back
        // to 3000.
        _gameNumber = Application.identifier.Contains("omaha") ? Constants.GAME_TYPE_OMAHA : Constants.GAME_TYPE_TEXAS_HOLDEM;
    }
}
