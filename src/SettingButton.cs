/*
 * A settings row button that can also act as a toggle. Awake caches the Button that Initialize and
 * SetState use, so it must run before them. Initialize wires the click, sets the starting state,
 * label and icon. SetState maps the four states to interactivity, overlay, toggle value and alpha.
 * A click flips the toggle (in toggle mode) and passes the toggle's value to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingButton : MonoBehaviour
{
    [SerializeField] private SliderToggle _toggle;
    [SerializeField] private GameObject _content;
    [SerializeField] private LocalizableText _label;
    [SerializeField] private GameObject _overlay;
    [SerializeField] private Image _background;
    [SerializeField] private Image _icon;

    private bool _isToggle;
    private Button _button;
    private Action<bool> _onClick;

    public void Initialize(bool isToggle, Action<bool> action, Sprite icon = null, SettingButtonState state = SettingButtonState.DISABLED, string ids = "")
    {
        _isToggle = isToggle;
        if(!_isToggle)
        {
            _toggle.gameObject.SetActive(false);
        }

        // A null action keeps any earlier callback.
        if(action != null)
        {
            _onClick = action;
        }
        // Each Initialize call adds another listener, so calling it twice runs OnClick twice per
        // click.
        _button.onClick.AddListener(OnClick);
        SetState(state);
        _label.IDS = ids;
        // The icon is hidden when none is given.
        _icon.gameObject.SetActive(icon != null);
        _icon.sprite = icon;
    }

    public void SetState(SettingButtonState state)
    {
        switch (state)
        {
            case (SettingButtonState.ON):
                _button.interactable = true;
                _overlay.SetActive(false);
                _toggle.IsOn = true;
                _icon.color = new Color(1, 1, 1, 0.75f);
                break;
            case (SettingButtonState.OFF):
                _button.interactable = true;
                _overlay.SetActive(false);
                _toggle.IsOn = false;
                _icon.color = new Color(1, 1, 1, 0.25f);
                break;

            // Suspended leaves the toggle value as it was.
            case (SettingButtonState.SUSPENDED):
                _button.interactable = false;
                _overlay.SetActive(true);
                _icon.color = new Color(1, 1, 1, 0.25f);
                break;
            // Disabling turns off the Button component and hides the content; no other state turns
            // them back on.
            case (SettingButtonState.DISABLED):
                _overlay.SetActive(false);
                _content.SetActive(false);
                GetComponent<Button>().enabled = false;
                _icon.color = new Color(1, 1, 1, 0.25f);
                _background.color = new Color(1, 1, 1, 0.25f);
                break;
        }
    }

    public void SetButtonSuspended(bool suspended)
    {
        SetState(suspended ? SettingButtonState.SUSPENDED : SettingButtonState.ON);
    }

    public void UpdateTranslation(string ids)
    {
        _label.IDS = ids;
    }

    private void Awake()
    {
        _button = GetComponent<Button>();
    }

    private void OnClick()
    {
        if (_isToggle)
        {
            _toggle.Toggle();
            SetState(_toggle.IsOn ? SettingButtonState.ON : SettingButtonState.OFF);
        }
        // A non-toggle button still passes the hidden toggle's current value.
        _onClick?.Invoke(_toggle.IsOn);
    }
}
