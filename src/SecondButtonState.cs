/*
 * Swaps a Button between its original sprites and an alternate set, and can flip the set on each
 * click. The original sprites are captured in Awake before any swap. ChangeState always records
 * the state but only changes sprites when the button had a base sprite.
 */
using UnityEngine;
using UnityEngine.UI;

class SecondButtonState : MonoBehaviour
{
    [SerializeField]
    private Button _button = null;

    [SerializeField]
    private Sprite _normalSprite = null;

    [SerializeField]
    private SpriteState _secondState = default;

    [SerializeField]
    private bool _changeOnClick = false;

    private Sprite _baseNormalSprite = null;

    private SpriteState _baseSpriteState = default;

    private bool _secondStateActive = false;

    protected void Awake()
    {
        GetBaseSprites();

        if (_changeOnClick)
        {
            _button.onClick.AddListener(() => { ChangeState(!_secondStateActive); });
        }
    }

    private void GetBaseSprites()
    {
        _baseNormalSprite = _button.image.sprite;
        _baseSpriteState = _button.spriteState;

        // Applies the stored state, which is false during Awake, so the button starts on its
        // original sprites.
        ChangeState(_secondStateActive);
    }

    public void ChangeState(bool secondState)
    {
        _secondStateActive = secondState;

        if(_baseNormalSprite != null)
        {
            _button.image.sprite = secondState ? _normalSprite : _baseNormalSprite;
            _button.spriteState = secondState ? _secondState : _baseSpriteState;
        }
    }
}
