/*
 * A general message dialog. The title and message texts hide themselves when given null or empty
 * text. Each AddButton call instantiates the button prefab under the buttons group and colors it
 * from inspector arrays indexed by the ButtonColor value. A created button runs the caller's
 * action, if one is given, and then closes the window. OnDestroy strips every listener from the
 * buttons found under the group.
 */
using Core.Views;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using UnityEngine.Events;

public class MessageWindowView : BaseWindowView<Model, EmptyController<Model>>
{
    /// <summary>
    /// Members map by their integer value into _buttonColors and _buttonTextColors, so RED reads
    /// index 0 and BLUE reads index 3; reordering the members changes which colors are used.
    /// </summary>
    public enum ButtonColor
    {
        RED,
        YELLOW,
        GREEN,
        BLUE,
    }

    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _message;
    [SerializeField]
    private Transform _buttonsGroup;
    [SerializeField]
    private GameObject _buttonPrefab;
    [SerializeField]
    private Color[] _buttonColors;
    [SerializeField]
    private Color[] _buttonTextColors;

    public void SetTitle(string title)
    {
        _title.gameObject.SetActive(!string.IsNullOrEmpty(title));
        _title.text = title;
    }

    public void SetMessage(string message)
    {
        _message.gameObject.SetActive(!string.IsNullOrEmpty(message));
        _message.text = message;
    }

    public void AddButton(string label, ButtonColor buttonColor, UnityAction onClickAction)
    {
        // These defaults apply when an array is null or too short for the index; e.g. BLUE (index
        // 3) with a three-element array gives a black button with white text.
        Color buttonColorValue = Color.black;
        Color textColorValue = Color.white;

        int index = (int)buttonColor;

        if (_buttonColors != null)
        {
            if (index < _buttonColors.Length)
            {
                buttonColorValue = _buttonColors[index];
            }
        }

        if (_buttonTextColors != null)
        {
            if (index < _buttonTextColors.Length)
            {
                textColorValue = _buttonTextColors[index];
            }
        }

        var button = Instantiate(_buttonPrefab, _buttonsGroup);

        Text buttonText = button.GetComponentInChildren<Text>();
        buttonText.text = label;
        buttonText.color = textColorValue;

        Button buttonComponent = button.GetComponentInChildren<Button>();

        ColorBlock colorBlock = buttonComponent.colors;
        colorBlock.normalColor = buttonColorValue;
        colorBlock.highlightedColor = buttonColorValue;
        // Multiplying by gray (0.5 on each color channel, alpha 1) darkens the pressed state; e.g.
        // (1, 0.8, 0, 1) becomes (0.5, 0.4, 0, 1).
        colorBlock.pressedColor = buttonColorValue * Color.gray;
        buttonComponent.colors = colorBlock;

        if (onClickAction != null)
        {
            buttonComponent.onClick.AddListener(onClickAction);
        }

        // This is added after the caller's action, so that action runs before the window closes.
        buttonComponent.onClick.AddListener(CloseWindow);
    }

    protected override void OnDestroy()
    {
        var buttons = _buttonsGroup.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            button.onClick.RemoveAllListeners();
        }
    }
}
