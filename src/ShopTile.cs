/*
 * Fills one purchasable tile from item values and raises OnClick with the stored item id when its
 * button is pressed. The button listener is added in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopTile : MonoBehaviour
{

    public Action<string> OnClick;

    [SerializeField]
    private Button _button;
    [SerializeField]
    private Text _bonus;
    [SerializeField]
    private Text _vipPoints;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Text _oldValue;
    [SerializeField]
    private Text _newValue;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Sprite[] _indexSprites;
    [SerializeField]
    private GameObject _mostPopular;
    [SerializeField]
    private GameObject _bestValuePanel;
    [SerializeField]
    private GameObject _bonusPanel;
    [SerializeField]
    private GameObject _vipPanel;

    /// <summary>
    /// SetData sets this, so a click before SetData passes null.
    /// </summary>
    private string _id;

    /// <summary>
    /// The panels follow the numbers: the bonus panel and the old value show only when bonusPercent
    /// &gt; 0, and the VIP panel only when vipPoints &gt; 0.
    /// </summary>
    public void SetData(string id, int bonusPercent, int vipPoints, string price, long oldValue, long newValue, bool isMostPopular = false, bool isBestValue = false, int index = -1)
    {
        _id = id;
        _bonus.text = "+" + bonusPercent + "%";
        _vipPoints.text = "+" + vipPoints;
        _price.text = price;
        _oldValue.text = Utilities.FormatMoneyDelimiter(oldValue, "undefined");
        _newValue.text = Utilities.FormatMoneyDelimiter(newValue, "undefined");


        // An out-of-range index falls back to the last sprite. With 3 sprites, index -1 and index
        // 5 both pick sprite 2.
        if (index < 0)
        {
            _icon.sprite = _indexSprites[_indexSprites.Length - 1];
        }
        else
        {
            _icon.sprite = index < _indexSprites.Length ? _indexSprites[index] : _indexSprites[_indexSprites.Length - 1];
        }
        _mostPopular.SetActive(isMostPopular);
        _bestValuePanel.SetActive(isBestValue);
        _bonusPanel.SetActive(bonusPercent > 0);
        _vipPanel.SetActive(vipPoints > 0);
        _oldValue.gameObject.SetActive(bonusPercent > 0);
    }

    private void Start()
    {
        _button.onClick.AddListener(OnButtonClick);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        if (OnClick != null)
        {
            OnClick(_id);
        }
    }
}
