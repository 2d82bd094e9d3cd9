/*
 * Caches sprites by URL and joins concurrent requests for the same URL. Callbacks are queued per
 * URL and a download is started through AssetDownloader. On completion the sprite is cached, every
 * queued callback runs once, and the queue is dropped. Later requests for a cached URL are
 * answered at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetManager : Singleton<AssetManager>
{
	private readonly Dictionary<string, Sprite> _spritesDownlodedFromUrlMapping = new Dictionary<string, Sprite>();
	private readonly Dictionary<string, List<Action<Sprite>>> _spriteFromUrlRequestsMapping = new Dictionary<string, List<Action<Sprite>>>();

	public void RemoveRequestForSpriteFromUrl(object requester)
	{
		foreach (var spriteRequests in _spriteFromUrlRequestsMapping)
		{
			// Matches on the delegate's Target. Passing a component therefore cancels only
			// callbacks that are instance methods of that component.
			spriteRequests.Value.RemoveAll(x => x.Target == requester);
		}
	}

	public void RequestSpriteFromUrlAsync(string url, Action<Sprite> onCompleteAction)
	{
		if (string.IsNullOrEmpty(url) || onCompleteAction == null)
		{
			return;
		}

		Sprite downloadedSprite;

		if (_spritesDownlodedFromUrlMapping.TryGetValue(url, out downloadedSprite) && downloadedSprite != null)
		{
			onCompleteAction(downloadedSprite);
		}
		else
		{
            if (!_spriteFromUrlRequestsMapping.ContainsKey(url))
            {
                _spriteFromUrlRequestsMapping.Add(url, new List<Action<Sprite>>());
            }

            _spriteFromUrlRequestsMapping[url].Add(onCompleteAction);

			// Each call asks again, but AssetDownloader ignores a URL that is already in flight.
			Singleton<AssetDownloader>.Instance.LoadSpriteFromUrl(url, (sprite) =>
			{
				OnSpriteFromUrlDownloadComplete(url, sprite);
			});
		}
	}

	private void OnSpriteFromUrlDownloadComplete(string url, Sprite sprite)
	{
		_spritesDownlodedFromUrlMapping[url] = sprite;

		if (_spriteFromUrlRequestsMapping.ContainsKey(url))
		{
			var actionsOnSpriteReceived = _spriteFromUrlRequestsMapping[url];
			foreach (var action in actionsOnSpriteReceived)
			{
				action(sprite);
			}

			_spriteFromUrlRequestsMapping.Remove(url);
		}
	}
}
