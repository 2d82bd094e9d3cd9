/*
 * Fades a window's CanvasGroup in and out with DOTween and keeps the GameObject inactive while
 * hidden. Awake starts it transparent and inactive. Show activates it before fading in, and Hide
 * deactivates it after the fade ends and before calling back.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class DefaultWindowAnimation : MonoBehaviour
{
    private CanvasGroup _canvasGroup;

    protected virtual void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0;
        gameObject.SetActive(false);
    }

    public void Show(System.Action onCompleteFunction)
    {
        gameObject.SetActive(true);
        // Stops any running fade first, so a Show issued during a Hide does not race it.
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(1, 0.25f)
            .OnComplete(() => onCompleteFunction());
    }

    public void Hide(System.Action onCompleteFunction)
    {
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(0, 0.25f)
            .OnComplete(() =>
            {
                OnHideComplete();
                onCompleteFunction();
            });
    }

    private void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _canvasGroup.DOKill(true);
    }
}
