/*
 * Picks which prize icons to show for a cash grind prize list by checking which type codes appear
 * in it. Everything is hidden first. Chips and gold each show their own icon when alone, and one
 * combined icon when both appear. Ticket icons switch to their "and" variants whenever the
 * combined icon is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrizesImagePanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _gamechipsImage;
    [SerializeField]
    private GameObject _goldImage;
    [SerializeField]
    private GameObject _gamechipsGoldImage;
    [SerializeField]
    private GameObject _bronzeTicketImage;
    [SerializeField]
    private GameObject _silverTicketImage;
    [SerializeField]
    private GameObject _goldenTicketImage;
    [SerializeField]
    private GameObject _andBronzeTicketImage;
    [SerializeField]
    private GameObject _andSilverTicketImage;
    [SerializeField]
    private GameObject _andGoldenTicketImage;

    public void UpdatePrizesImage(List<CashGrindPrize> prizes)
    {
        ResetPrizesImage();

        // FindIndex returns -1 when no match exists, so each flag is true if any prize has that
        // type. Duplicates and unlisted types change nothing.
        var hasGold = prizes.FindIndex(x => x.type == "gift_points") > -1;
        var hasGamechips = prizes.FindIndex(x => x.type == "gc") > -1;

        var hasBronzeTicket = prizes.FindIndex(x => x.type == "bronze_ticket") > -1;
        var hasSilverTicket = prizes.FindIndex(x => x.type == "silver_ticket") > -1;
        var hasGoldenTicket = prizes.FindIndex(x => x.type == "golden_ticket") > -1;

        var showGamechipsGold = hasGamechips && hasGold;
        _gamechipsImage.SetActive(hasGamechips && !hasGold);
        _goldImage.SetActive(hasGold && !hasGamechips);
        _gamechipsGoldImage.SetActive(showGamechipsGold);

        // For example, chips, gold and a silver ticket show the combined icon and the "and" silver
        // variant, while chips with a silver ticket show the plain chips and silver icons.
        _bronzeTicketImage.SetActive(hasBronzeTicket && !showGamechipsGold);
        _silverTicketImage.SetActive(hasSilverTicket && !showGamechipsGold);
        _goldenTicketImage.SetActive(hasGoldenTicket && !showGamechipsGold);

        _andBronzeTicketImage.SetActive(hasBronzeTicket && showGamechipsGold);
        _andSilverTicketImage.SetActive(hasSilverTicket && showGamechipsGold);
        _andGoldenTicketImage.SetActive(hasGoldenTicket && showGamechipsGold);
    }

    private void ResetPrizesImage()
    {
        _gamechipsImage.SetActive(false);
        _goldImage.SetActive(false);
        _gamechipsGoldImage.SetActive(false);
        _bronzeTicketImage.SetActive(false);
        _silverTicketImage.SetActive(false);
        _goldenTicketImage.SetActive(false);
        _andBronzeTicketImage.SetActive(false);
        _andSilverTicketImage.SetActive(false);
        _andGoldenTicketImage.SetActive(false);
    }
}
