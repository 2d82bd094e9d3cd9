/*
 * Drives an on/off switch whose handle slides between its starting x and x = 0, with the handle
 * and background swapping sprites. A click only raises OnClick; the state changes only when a
 * caller sets IsOn or calls Toggle. UpdateToggle does nothing until Start records the handle's
 * position, then snaps to the current state without animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderToggle : MonoBehaviour, IPointerClickHandler
{
    public delegate void OnClickEventHandler();

    public OnClickEventHandler OnClick = null;

    [SerializeField]
    private Image _background = null;

    [SerializeField]
    private Image _handle = null;

    [SerializeField]
    private Sprite _handleOnSprite = null;

    [SerializeField]
    private Sprite _handleOffSprite = null;

    [SerializeField]
    private Sprite _backgroundOnSprite = null;

    [SerializeField]
    private Sprite _backgroundOffSprite = null;

    [SerializeField]
    private float _toggleDuration;

    [SerializeField]
    private bool _isOn = true;
    private Vector2 _initialHandleIOffset;
    private bool _initialized = false;

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            // Setting the same value is ignored, so no tween restarts.
            if (_isOn != value)
            {
                _isOn = value;
                UpdateToggle(false);
            }
        }
    }

    public void Toggle()
    {
        IsOn = !IsOn;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick();
        }
    }

    private void Start()
    {
        _initialHandleIOffset = _handle.rectTransform.anchoredPosition;

        _initialized = true;
        UpdateToggle(true);
    }

    private void UpdateToggle(bool immediate = false)
    {
        if (_initialized == false)
            return;

        _handle.rectTransform.DOKill();

        // On uses the x captured in Start and off uses 0; for example, a handle placed at x 40
        // slides between 40 and 0.
        float handleOffset = IsOn ? _initialHandleIOffset.x : 0f;

        // Sprites swap only when the slide ends; a slide killed by a newer change never runs its
        // swap, so the sprites follow the latest state.
        _handle.rectTransform.DOAnchorPosX(handleOffset, immediate ? 0f : _toggleDuration)
            .OnComplete(() =>
           {
               _handle.sprite = IsOn ? _handleOnSprite : _handleOffSprite;
               _background.sprite = IsOn ? _backgroundOnSprite : _backgroundOffSprite;
           });
    }
}
