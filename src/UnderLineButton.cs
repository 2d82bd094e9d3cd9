/*
 * Colors a button's text and overlay graphic in three states: normal, highlighted while the
 * pointer is over it or its left button is held, and non-interactable. Pointer handlers set flags
 * and repaint. Awake forwards the Button's click to onClick and turns off keyboard and gamepad
 * navigation. OnDisable clears the flags, so the button comes back unhighlighted.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UnderLineButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent onClick;
	[SerializeField]
	private Text _text;
	[SerializeField]
	private Graphic _overlayGraphic;

	[SerializeField]
	private Color _normalTextColor = new Color(0, 0, 0, 1);

	[SerializeField]
	private Color _highlightedTextColor = new Color(0, 0, 0, 1);

	/// <summary>
	/// Defaults to dark grey, while normal and highlighted default to opaque black and only differ
	/// once set in the inspector.
	/// </summary>
	[SerializeField]
	private Color _nonInteractableTextColor = new Color32(53, 54, 59, 255);

	[SerializeField]
	private Color _normalOverlayColor = new Color(0, 0, 0, 1);

	[SerializeField]
	private Color _highlightedOverlayColor = new Color(0, 0, 0, 1);

	[SerializeField]
	private Color _nonInteractableOverlayColor = new Color32(53, 54, 59, 255);

	private Button _button;

	private bool _buttonDown;
	private bool _buttonOver;

	public bool Interactable
	{
		get { return _button.interactable; }
		set
		{
			_button.interactable = value;
			UpdateColors();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// The flag is stored even when the button is not interactable, so the hover shows if
		// Interactable turns true while the pointer is still over it.
		_buttonOver = true;
		if (_button.interactable)
		{
			UpdateColors();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_buttonOver = false;
		if (_button.interactable)
		{
			UpdateColors();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Only the left button presses it; other buttons leave the colors unchanged.
		if (_button.interactable && eventData.button == PointerEventData.InputButton.Left)
		{
			_buttonDown = true;
			UpdateColors();
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (_button.interactable && eventData.button == PointerEventData.InputButton.Left)
		{
			_buttonDown = false;
			UpdateColors();
		}
	}

	protected void Awake()
	{
		_button = GetComponent<Button>();
		// onClick fires only through the Button, so clicks on a non-interactable button do not
		// reach it.
		_button.onClick.AddListener(onClick.Invoke);
		// With navigation mode None the button cannot be reached by keyboard or gamepad
		// navigation.
		_button.navigation = new Navigation()
		{
			mode = Navigation.Mode.None
		};
		UpdateColors();
	}

	protected void OnEnable()
	{
		// Repaints on enable, using the flags that OnDisable cleared.
		UpdateColors();
	}

	protected void OnDisable()
	{
		_buttonOver = false;
		_buttonDown = false;
	}

	private void UpdateColors()
	{
		if (_button.interactable)
		{
			// Either hover or press is enough to highlight.
			if (_buttonDown || _buttonOver)
			{
				_text.color = _highlightedTextColor;
				_overlayGraphic.color = _highlightedOverlayColor;
			}
			else
			{
				_text.color = _normalTextColor;
				_overlayGraphic.color = _normalOverlayColor;
			}
		}
		else
		{
			_text.color = _nonInteractableTextColor;
			_overlayGraphic.color = _nonInteractableOverlayColor;
		}
	}
}
