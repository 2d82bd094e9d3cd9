/*
 * Shows a fading loading indicator while a subclass loads an asset named by bundle and asset.
 * Load, or Start when _loadOnStart is set, runs ShowLoader on the global runner. ShowLoader starts
 * the subclass's LoadAsset and, only if HideLoader has not been called within 0.1 seconds, creates
 * or reshows the indicator. Subclasses call HideLoader when they finish and OnLoadComplete to run
 * the caller's callback.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class AssetId
{
	public string Bundle;
	public string Asset;
}

public abstract class VisualLoader : MonoBehaviour
{
	[SerializeField] private bool _loadOnStart = true;
	[SerializeField] protected AssetId _asset;

	[SerializeField]
	private CanvasGroup _loaderPrefab;

	private bool _isFirstLoad = true;

	protected const float LOADER_SHOW_TIME = 0.125f;
	protected const float LOADER_HIDE_TIME = 0.125f;
	protected const float INSTANT_ASSET_LOADING_TIME = 0.1f;
	protected const float ASSET_SHOW_TIME = 0.25f;
	private CanvasGroup _loaderCanvasGroup;
	protected Action _onLoadCompleted;
	private bool _hidden;
	private Coroutine _loader;

	public void Load(AssetId assetId, Action onLoadCompleted = null)
	{
		// After the first load, a null id or the same bundle and asset as the current one skips
		// loading and runs the callback at once. The first call always loads, even for the
		// serialized asset.
		if (!_isFirstLoad && (assetId == null || _asset != null && assetId.Bundle == _asset.Bundle && assetId.Asset == _asset.Asset))
		{
			if (onLoadCompleted != null)
			{
				onLoadCompleted();
			}
			return;
		}

		_isFirstLoad = false;
		// Only the latest callback is kept; the callback of an earlier load still in progress is
		// replaced.
		_onLoadCompleted = onLoadCompleted;
		_asset = assetId;

		GlobalCoroutineRunner.Instance.StartCoroutine(ShowLoader());
	}

	public AssetId GetAsset()
	{
		return _asset;
	}

	protected void HideLoader()
	{
		// Setting this before the indicator exists stops ShowIfNotAlreadyHidden from showing it at
		// all.
		_hidden = true;

		if (_loaderCanvasGroup != null)
		{
			// Stops a fade-in that is still running, so it cannot override the fade-out.
			_loaderCanvasGroup.DOKill();
			_loaderCanvasGroup.DOFade(0, LOADER_HIDE_TIME).OnComplete(() => _loaderCanvasGroup.gameObject.SetActive(false));
		}
	}

	protected void OnLoadComplete()
	{
		if (_onLoadCompleted != null)
		{
			_onLoadCompleted();
		}
	}

	private void Start()
	{
		if (_loadOnStart)
			GlobalCoroutineRunner.Instance.StartCoroutine(ShowLoader());
	}

	protected virtual void OnDestroy()
	{
		// Stops a load still running on the global runner once this object is gone.
		if (_loader != null && GlobalCoroutineRunner.Instance != null)
		{
			GlobalCoroutineRunner.Instance.StopCoroutine(_loader);
			_loader = null;
		}
	}

	private IEnumerator ShowLoader()
	{
		// A new load replaces one still running, and may show the indicator again.
		if (_loader != null)
		{
			GlobalCoroutineRunner.Instance.StopCoroutine(_loader);
		}
		_hidden = false;
		_loader = GlobalCoroutineRunner.Instance.StartCoroutine(LoadAsset());
		// For example, a load that calls HideLoader within 0.1 seconds never shows the indicator.
		yield return new WaitForSeconds(INSTANT_ASSET_LOADING_TIME);
		ShowIfNotAlreadyHidden();
	}

	private void ShowIfNotAlreadyHidden()
	{
		// The indicator is created once, only when a prefab is set, and reused by later loads.
		if (!_hidden && _loaderPrefab != null && _loaderCanvasGroup == null)
		{
			GameObject go = Instantiate(_loaderPrefab.gameObject);
			Transform goTransform = go.transform;
			goTransform.SetParent(transform);
			goTransform.ResetTransform();
			_loaderCanvasGroup = go.GetComponent<CanvasGroup>();
			_loaderCanvasGroup.alpha = 0;
			_loaderCanvasGroup.DOFade(1, LOADER_SHOW_TIME);
		}
		else if (!_hidden && _loaderCanvasGroup != null)
		{
			// The indicator of an earlier load is shown again.
			_loaderCanvasGroup.DOKill();
			_loaderCanvasGroup.gameObject.SetActive(true);
			_loaderCanvasGroup.DOFade(1, LOADER_SHOW_TIME);
		}
	}

	protected abstract IEnumerator LoadAsset();
}
