/*
 * Drives a button's label colour and optional UIPolyLine fill from hover, press and interactable
 * state, and forwards clicks to its own onClick event. Pointer handlers update two flags and call
 * UpdateColors, which applies one of three looks. Disabling the object clears the flags so it does
 * not come back highlighted.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DefaultButton : MonoBehaviour, 
    IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler{

    /// <summary>
    /// Invoked through the Button's own onClick, which Awake wires up.
    /// </summary>
    public UnityEvent onClick;

    [SerializeField] private Text _text;

    [SerializeField] private Color _normalTextColor = new Color(0, 0, 0, 1);
    [SerializeField] private Color _highlightedTextColor = new Color(0, 0, 0, 1);
    [SerializeField] private Color _nonInteractableTextColor = new Color32(53, 54, 59, 255);

    private Button _button;
    private UIPolyLine _polyLine;

    private bool _buttonDown;
    private bool _buttonOver;

    public bool Interactable {
        get { return _button.interactable; }
        set {
            _button.interactable = value;
            UpdateColors();
        }
    }

    /// <summary>
    /// The hover flag is recorded even while the button is not interactable, so the highlight
    /// appears at once if it becomes interactable under the pointer.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        _buttonOver = true;

        if (_button.interactable) {
            UpdateColors();
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        _buttonOver = false;

        if (_button.interactable) {
            UpdateColors();
        }
    }

    /// <summary>
    /// Only the left button counts as a press; right and middle clicks leave the look unchanged.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (_button.interactable && eventData.button == PointerEventData.InputButton.Left) {
            _buttonDown = true;
            UpdateColors();
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (_button.interactable && eventData.button == PointerEventData.InputButton.Left) {
            _buttonDown = false;
            UpdateColors();
        }
    }

    protected void Awake() {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(onClick.Invoke);
        _polyLine = GetComponent<UIPolyLine>();
        // Keyboard and gamepad navigation is turned off for this button.
        _button.navigation = new Navigation() { mode = Navigation.Mode.None };
        UpdateColors();
    }

    protected void OnEnable() {        
        UpdateColors();
    }

    /// <summary>
    /// Pointer exit or up may never arrive while the object is inactive, so stale flags are cleared
    /// here.
    /// </summary>
    protected void OnDisable() {
        _buttonOver = false;
        _buttonDown = false;
    }

    /// <summary>
    /// Interactable with hover or press gives the highlighted text colour and an opaque white fill;
    /// interactable otherwise gives the normal colour with alpha 0; not interactable gives the grey
    /// colour with alpha 0. The fill is skipped when there is no UIPolyLine.
    /// </summary>
    private void UpdateColors() {

        float fillAlpha = 0;

        if (_button.interactable) {
            if (_buttonDown || _buttonOver) {
                _text.color = _highlightedTextColor;
                fillAlpha = 1;

            }
            else {
                _text.color = _normalTextColor;
            }
        }
        else {
            _text.color = _nonInteractableTextColor;
        }

        if (_polyLine) {
            _polyLine.fill = new Color(1, 1, 1, fillAlpha);
            _polyLine.SetVerticesDirty();            
        }
    }    
}
