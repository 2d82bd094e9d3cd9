/*
 * Error screen that shows one of two layouts. One offers a retry. The other, for an outdated
 * client, offers only an exit button that quits the application. A retry click starts a delayed
 * coroutine that calls the callback stored by UpdateConectionError.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConnectionErrorView : MobileAuthenticationView
{
    [SerializeField]
    private LocalizableText _title;
    
    [SerializeField]
    private Text _message;

    [SerializeField]
    private Button _refresh;

    [SerializeField]
    private Button _exit;

    private Action _onRetry;

    private Coroutine _refreshCoroutine;

    /// <summary>
    /// Turns the refresh button back on, since Refresh disables it. Also drops the fade so the
    /// message can be read.
    /// </summary>
    public void UpdateConectionError(string message, Action onRetry)
    {
        _message.text = message;
        _onRetry = onRetry;

        _refresh.gameObject.SetActive(true);
        _refresh.interactable = true;

        _exit.gameObject.SetActive(false);

        OnUpdateFade(false);
    }

    /*
     * нет второго аргумента Action onRetry устанавливаем скрытие кнопки 
     * выход показываем
    */
    public void updateOldversionError(string message)
    {
        _message.text = message;
        _refresh.gameObject.SetActive(false);
        _exit.gameObject.SetActive(true);
        OnUpdateFade(false);
    }

	private void Start()
	{
        _refresh.onClick.AddListener(Refresh);

        _exit.onClick.AddListener(Application.Quit);
	}
		
	private void OnDestroy()
	{
        _onRetry = null;
        _refresh.onClick.RemoveListener(Refresh);
        _exit.onClick.RemoveAllListeners();
	}

	private void Refresh()
	{
		// A running coroutine means a retry is already pending, so extra clicks during the
		// 0.8-second wait are ignored.
		if (_refreshCoroutine != null)
		{
			return;
		}
		OnUpdateFade(true);
		_refresh.interactable = false;
        _refreshCoroutine = StartCoroutine(RefreshCoroutine());
	}

	private IEnumerator RefreshCoroutine()
	{
		yield return new WaitForSeconds(0.8f);
		if (_onRetry != null)
		{
			_onRetry();
		}
            
		// Cleared after the callback so a later Refresh can start again. The button stays
		// non-interactable until UpdateConectionError runs again.
		_refreshCoroutine = null;
	}
}
