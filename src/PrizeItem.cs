/*
 * Shows one prize as an icon with an amount label. The string overload maps server type codes to
 * TournamentPrizeType and passes the result to the enum overload. The enum overload picks the
 * sprite, formats the value and decides whether the icon takes raycasts. An unknown type gets no
 * sprite, and its image stays active but is made fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeItem : MonoBehaviour
{
    [SerializeField]
    private Sprite _gamechipsSprite;
    [SerializeField]
    private Sprite _goldSprite;
    [SerializeField]
    private Sprite _bronzeTicketSprite;
    [SerializeField]
    private Sprite _silverTicketSprite;
    [SerializeField]
    private Sprite _goldenTicketSprite;
    [SerializeField]
    private Sprite _vipSprite;
    [SerializeField]
    private Sprite _buyinSprite;

    [SerializeField]
    private Image _image;
    [SerializeField]
    private Text _value;

    public void SetPrize(TournamentPrizeType prizeType, long prizeValue)
    {
        // Types not listed in the switch, such as ETP_NONE, leave the sprite null.
        Sprite sprite = null;

        switch (prizeType)
        {
            case TournamentPrizeType.ETP_GAME_CHIPS:
                sprite = _gamechipsSprite;
                break;
            case TournamentPrizeType.ETP_GIFT_POINTS:
                sprite = _goldSprite;
                break;
            case TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA:
                sprite = _bronzeTicketSprite;
                break;
            case TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA:
                sprite = _silverTicketSprite;
                break;
            case TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA:
                sprite = _goldenTicketSprite;
                break;
            case TournamentPrizeType.ETP_VIP_POINTS:
                sprite = _vipSprite;
                break;
            case TournamentPrizeType.ETP_BUYIN:
                sprite = _buyinSprite;
                break;
        }

        if (sprite == null)
        {
            _image.color = Color.clear;
        }
        else
        {
            _image.color = Color.white;
            _image.sprite = sprite;
            // SetNativeSize resizes the image to the sprite's own pixel size, so each prize icon
            // keeps its artwork's proportions.
            _image.SetNativeSize();
        }

        if (prizeType == TournamentPrizeType.ETP_BUYIN)
        {
            // Buy-in prizes show a count of entries: 3 gives "3x " followed by the entry text,
            // while 1 or less shows only the entry text.
            if (prizeValue > 1)
                _value.text = prizeValue + "x " + LocalizationManager.GetText("IDS_ENTRY");
            else
                _value.text = LocalizationManager.GetText("IDS_ENTRY");
        }
        else
            _value.text = Utilities.FormatMoneyDelimiter(prizeValue, "undefined");

        // Only gift points take raycasts, and only where the sprite's alpha is at least 0.5.
        // Unity's alpha hit test requires the sprite texture to be readable.
        if (prizeType == TournamentPrizeType.ETP_GIFT_POINTS)
        {
            _image.raycastTarget = true;
            _image.alphaHitTestMinimumThreshold = 0.5f;
        }
        else
        {
            _image.raycastTarget = false;
        }
    }

    public void SetPrize(string prizeType, long prizeValue)
    {
        SetPrize(GetPrizeType(prizeType), prizeValue);
    }

    /// <summary>
    /// No code here maps to ETP_BUYIN, and any unmatched code becomes ETP_NONE.
    /// </summary>
    private TournamentPrizeType GetPrizeType(string type)
    {
        switch (type)
        {
            case "gc":
                return TournamentPrizeType.ETP_GAME_CHIPS;
            case "gift_points":
                return TournamentPrizeType.ETP_GIFT_POINTS;
            case "bronze_ticket":
                return TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA;
            case "silver_ticket":
                return TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA;
            case "golden_ticket":
                return TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA;
            case "vip_points":
                return TournamentPrizeType.ETP_VIP_POINTS;
            default:
                return TournamentPrizeType.ETP_NONE;
        }
    }

    void Awake()
    {
        // Raycasts start off until SetPrize decides.
        _image.raycastTarget = false;
    }
}
