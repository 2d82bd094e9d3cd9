using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloads feeds and posts form data with WWW, as coroutines on the GlobalCoroutineRunner.
/// The reply text goes to onData; a failed request is tried again as often as the caller says.
/// </summary>
public class DataFeedDownloader : Singleton<DataFeedDownloader>
{
	private const float RETRY_DELAY = 1f;

	public void RequestFeedDataAsync(string url, Action<string> onData)
	{
		RequestFeedDataAsync(url, onData, null, 0);
	}

	/// <summary>
	/// Makes one request and up to retries more while it fails; then onFail is called.
	/// </summary>
	public void RequestFeedDataAsync(string url, Action<string> onData, Action onFail, int retries)
	{
		Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(RequestRoutine(url, null, onData, onFail, retries));
	}

	public void PostDataAsync(string url, Action<string> onData, string postData)
	{
		Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(RequestRoutine(url, postData ?? string.Empty, onData, null, 0));
	}

	private IEnumerator RequestRoutine(string url, string postData, Action<string> onData, Action onFail, int retries)
	{
		for (int attempt = 0; attempt <= retries; attempt++)
		{
			if (attempt > 0)
			{
				yield return new WaitForSeconds(RETRY_DELAY);
			}
			WWW request = postData == null ? new WWW(url) : new WWW(url, Encoding.UTF8.GetBytes(postData));
			yield return request;
			if (string.IsNullOrEmpty(request.error))
			{
				if (onData != null)
				{
					onData(request.text);
				}
				yield break;
			}
			Debug.LogWarning("DataFeedDownloader: " + url + " failed: " + request.error);
		}
		if (onFail != null)
		{
			onFail();
		}
	}
}
