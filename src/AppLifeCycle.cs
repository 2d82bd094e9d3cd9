/*
 * Base MonoBehaviour for the app's startup sequence. Awake resets the shared closed flag and the
 * connection state. A subclass calls RoomsReady once rooms are available, and RoomsReady asks
 * ConnectionManager to connect to the virtual lobby with three callbacks. On success,
 * VirtualLobbyConnected sets IsConnected and runs the subclass's connected coroutine; a closed or
 * rejected connection goes to subclass overrides. InstantiateGameScene creates the game scene from
 * its prefab, and InitializeAnalyticsFactories passes the same player and session values to each
 * analytics event factory singleton.
 */
using System.Collections;
using UnityEngine;

/// <summary>
///     Базовый класс жизненного цикла приложения.
/// </summary>
public abstract class AppLifeCycle : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it and it survives scene loads; it starts as true and is
    /// set to false in Awake.
    /// </summary>
    public static bool IsAppClosed = true;

    protected bool IsConnected;

    [SerializeField] protected GameScenePrefab _gameScenePrefab;
    private GameObject _gameScene;

    protected abstract IEnumerator VirtualLobbyConnectedCoroutine();

    protected abstract void VirtualLobbyClosed();


    protected virtual void Awake()
    {
        IsAppClosed = false;
        IsConnected = false;
    }

    protected virtual void RoomsReady()
    {
        Singleton<ConnectionManager>.Instance.ConnectToVirtualLobby(VirtualLobbyConnected, VirtualLobbyClosed,
            VirtualLobbyConnectionReject);
    }

    protected virtual void VirtualLobbyConnectionReject(string message)
    {
    }

    protected void VirtualLobbyConnected()
    {
        IsConnected = true;

        StartCoroutine(VirtualLobbyConnectedCoroutine());
    }

    protected virtual void InstantiateGameScene()
    {
        // The null check keeps repeat calls from creating a second copy, so later calls only
        // reorder the existing object.
        if (_gameScene == null)
        {
            _gameScene = Instantiate(_gameScenePrefab.gameObject);
        }

        // This runs on every call, so the scene is moved back to the front of its sibling order
        // even when it already exists.
        _gameScene.transform.SetAsFirstSibling();
    }

    protected void InitializeAnalyticsFactories(int playerID, int affiliateID, string localeChain, string accessSource,
        string timeZone, uint newUserInfo, int gameNumber)
    {
        Singleton<EFGamePreparation>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone,
            newUserInfo, gameNumber);
        Singleton<EFGame>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
        Singleton<EFGameStop>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone,
            newUserInfo, gameNumber);
        Singleton<EFView>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
        Singleton<EFSettings>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone,
            newUserInfo, gameNumber);
        Singleton<EFShop>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
        Singleton<EFDebug>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
        Singleton<EFSocial>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
        Singleton<EFBonus>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
        Singleton<EFMobile>.Instance.Initialize(playerID, affiliateID, localeChain, accessSource, timeZone, newUserInfo,
            gameNumber);
    }
}
