/*
 * Downloads an image from a URL in a coroutine and hands it to a callback as a centered sprite on
 * an uncompressed 32-bit texture. A URL stays in the pending list from the request until its
 * download ends. A second call for the same URL in that window is ignored, callback included.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AssetDownloader : Singleton<AssetDownloader>
{
	private readonly List<string> _urlRequestsBeingProcessed = new List<string>();

	public void LoadSpriteFromUrl(string url, Action<Sprite> onCompleteAction)
	{
        if (!string.IsNullOrEmpty(url) && onCompleteAction != null && !_urlRequestsBeingProcessed.Contains(url))
		{
			_urlRequestsBeingProcessed.Add(url);
			StartCoroutine(LoadSpriteFromUrlInternalCoroutine(url, onCompleteAction));
		}
	}

    private IEnumerator LoadSpriteFromUrlInternalCoroutine(string url, Action<Sprite> onCompleteAction)
    {
        WWW request = new WWW(url);

        // Suspends the coroutine until the request has finished, with or without an error.
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
	        Debug.LogError(request.error);
		}
		else
		{
			Texture2D compressedTexture = request.texture;
			if (compressedTexture != null)
			{
				Texture2D nonCompressedTexture = new Texture2D(compressedTexture.width, compressedTexture.height, TextureFormat.ARGB32, false); // non compressed depth 32
				request.LoadImageIntoTexture(nonCompressedTexture);
				// Each read of request.texture makes a new texture; this one only gave the size.
				Destroy(compressedTexture);

				nonCompressedTexture.filterMode = FilterMode.Bilinear;
				nonCompressedTexture.wrapMode = TextureWrapMode.Clamp;

				Sprite sprite = Sprite.Create(nonCompressedTexture, new Rect(0f, 0f,
					nonCompressedTexture.width, nonCompressedTexture.height), new Vector2(0.5f, 0.5f));

				if (sprite != null)
				{
					onCompleteAction(sprite);
				}
			}
		}

		// Runs after success and failure alike, so a URL can be requested again afterwards. On
		// failure the callback is never invoked.
		RemoveUrlRequest(url);
    }

	private void RemoveUrlRequest(string url)
	{
		if (_urlRequestsBeingProcessed.Contains(url))
		{
			_urlRequestsBeingProcessed.Remove(url);
		}
	}
}
