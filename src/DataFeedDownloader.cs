using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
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
			Debug.Log("DataFeedDownloader: " + (postData == null ? "GET " : "POST ") + HidePasswords(url));
			WWW request = postData == null ? new WWW(url) : new WWW(url, Encoding.UTF8.GetBytes(postData));
			yield return request;
			if (string.IsNullOrEmpty(request.error))
			{
				Debug.Log("DataFeedDownloader: answered, " + (request.text ?? string.Empty).Length + " chars");
				if (onData != null)
				{
					onData(request.text);
				}
				yield break;
			}
			Debug.LogWarning("DataFeedDownloader: " + HidePasswords(url) + " failed: " + request.error);
		}
		if (onFail != null)
		{
			onFail();
		}
	}

	/// <summary>
	/// The URL for the log, with the values of password parameters (_pass, _pass_repeat) hidden.
	/// </summary>
	private static string HidePasswords(string url)
	{
		return Regex.Replace(url, @"([?&]_pass[a-z_]*=)[^&]*", "$1***");
	}
}
