using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Полупрозрачная подложка, с плавным затемнением под окнами.
/// </summary>
public class OverlayController : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private const float ANIMATION_DURATION = 0.1f;
    private EventTrigger _eventTrigger;

    protected virtual void Awake()
    {
        gameObject.SetActive(false);
        _canvasGroup.alpha = 0;
        _eventTrigger = GetComponent<EventTrigger>();
    }

    public void Show(Action onCompleteFunction)
    {
        gameObject.SetActive(true);
        // The overlay is activated before fading in, so the fade is visible from alpha 0. A running
        // fade-out is killed first, so it does not deactivate the overlay after this Show.
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(1, ANIMATION_DURATION).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (onCompleteFunction != null)
            {
                onCompleteFunction();
            }
        });
    }

    public void Hide(Action onCompleteFunction)
    {
        // The object is deactivated only after the fade-out finishes, so the fade can be seen.
        _canvasGroup.DOFade(0, ANIMATION_DURATION).SetEase(Ease.Linear).OnComplete(() =>
        {
            OnHideComplete();
            if (onCompleteFunction != null)
            {
                onCompleteFunction();
            }
        });
    }

    /// <summary>
    /// Turning the trigger off stops overlay clicks from reaching windows while one is closing.
    /// </summary>
    public void SetClickable(bool value)
    {
        _eventTrigger.enabled = value;
    }

    private void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

}
