using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Posts a JSON body to a REST service and hands the reply to onResult; a failed request or a
/// reply that onResult rejects (false) is tried again, up to MAX_ATTEMPTS times.
/// </summary>
public class RestApiRequest : Singleton<RestApiRequest>
{
	private const int MAX_ATTEMPTS = 3;

	private const float RETRY_DELAY = 2f;

	public Coroutine RequestAsync(string url, string body, Func<string, bool> onResult)
	{
		return StartCoroutine(RequestRoutine(url, body, onResult));
	}

	public void AbortRequest(Coroutine request)
	{
		if (request != null)
		{
			StopCoroutine(request);
		}
	}

	private IEnumerator RequestRoutine(string url, string body, Func<string, bool> onResult)
	{
		for (int attempt = 0; attempt < MAX_ATTEMPTS; attempt++)
		{
			if (attempt > 0)
			{
				yield return new WaitForSeconds(RETRY_DELAY);
			}
			WWW request = new WWW(url, Encoding.UTF8.GetBytes(body ?? string.Empty));
			yield return request;
			if (!string.IsNullOrEmpty(request.error))
			{
				Debug.LogWarning("RestApiRequest: " + url + " failed: " + request.error);
			}
			else if (onResult == null || onResult(request.text))
			{
				yield break;
			}
		}
	}
}
