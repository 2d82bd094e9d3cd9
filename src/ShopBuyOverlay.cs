/*
 * Overlay singleton: SetState(true) shows the canvas fully opaque and catching input, and
 * SetState(false) hides and disables it; Start applies the hidden state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyOverlay : Singleton<ShopBuyOverlay>
{
	[SerializeField]
	private Canvas _canvas;
	[SerializeField]
	private Image _overlay;
	[SerializeField]
	private CanvasGroup _canvasGroup;

	private void Start()
	{
		SetState(false);
	}

	public void SetState(bool active)
	{
		_canvasGroup.interactable = active;
		_canvasGroup.blocksRaycasts = active;
		_canvasGroup.alpha = active ? 1f : 0f;
		_canvas.gameObject.SetActive(active);
	}
}
