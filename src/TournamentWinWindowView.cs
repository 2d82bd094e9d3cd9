/*
 * Fills a tournament or jackpot arena win window from its model. On bind it totals prizes by kind,
 * shows a panel only for kinds with a positive total, inserts plus signs between the visible
 * panels, and sets the header and placement text. It also passes the buy-in and offer category to
 * the contextual offer panel and has it send its analytic. Closing, including from the play-again
 * button, runs the base close and then the controller's CloseTable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWinWindowView : BaseWindowView<TournamentWinWindowModel, TournamentWindowController<TournamentWinWindowModel>>
{
    [SerializeField] private LocalizableText _headerText;
    [SerializeField] private LocalizableText _infoText;
    [SerializeField] private Button _playAgainButton;
    /// <summary>
    /// Ticket images, chosen by tier in GetTicketSprite.
    /// </summary>
    [SerializeField] private Sprite _goldenTicketSprite;
    [SerializeField] private Sprite _silverTicketSprite;
    [SerializeField] private Sprite _bronzeTicketSprite;
    /// <summary>
    /// Parent whose direct children are the prize panels; their sibling order decides where the
    /// plus signs go.
    /// </summary>
    [SerializeField] private Transform _winPrizePanel;
    [SerializeField] private GameObject _gamechipsPanel;
    [SerializeField] private GameObject _goldPanel;
    [SerializeField] private GameObject _ticketPanel;
    [SerializeField] private GameObject _arenaPanel;
    [SerializeField] private GameObject _vipPanel;
    [SerializeField] private Text _gamechipsPrizeText;
    [SerializeField] private Text _goldPrizeText;
    [SerializeField] private Image _ticketImage;
    [SerializeField] private LocalizableText _ticketPrizeText;
    [SerializeField] private Text _arenaPrizeText;
    [SerializeField] private Text _vipPrizeText;
    /// <summary>
    /// Template cloned under the prize panel for each gap between visible prizes; each clone is
    /// activated, so the template itself may stay inactive.
    /// </summary>
    [SerializeField] private GameObject _plusSign;
    [SerializeField] private ContextualOffer _contextOfferWindowPanel;

    /// <summary>
    /// Runs the base close first, then lets the controller decide whether to disconnect from the
    /// table and which view comes next.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();
        Controller.CloseTable();
    }

    /// <summary>
    /// The listener is added once per instance here and routes to CloseWindow, so play again also
    /// closes the table.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _playAgainButton.onClick.AddListener(CloseWindow);
    }

    /// <summary>
    /// Prizes are filled before the description, and the offer panel gets the buy-in (cast to long)
    /// and category before SendAnalytic is called.
    /// </summary>
    protected override void Bind()
    {
        base.Bind();
        UpdatePrizes();
        UpdateDescription();
        _contextOfferWindowPanel.UpdateBuyIn((long)Model.BuyIn);
        _contextOfferWindowPanel.SetOfferCategory(Model.OfferCategory);
        _contextOfferWindowPanel.SendAnalytic();
    }

    /// <summary>
    /// Arena wins show round one text when Round is 1 and general arena win text otherwise. For
    /// other tournaments, first place passes the text ID itself. Any other placement passes
    /// already-localized text built from Placement, for example 3 formatted into
    /// IDS_TOURNAMENT_PLACE2.
    /// </summary>
    private void UpdateDescription()
    {
        _headerText.IDS = Model.IsJackpotArena ? "IDS_JACKPOT_ARENA" : "IDS_INFO";

        if (Model.IsJackpotArena)
            _infoText.SetParameter(0, (Model.Round == 1 ? "IDS_WIN_ROUND_1" : "IDS_JACKPOT_ARENA_WIN"));
        else
            _infoText.SetParameter(0, Model.Placement == 1 ? "IDS_TOURNAMENT_YOU_WON" : LocalizationManager.GetText("IDS_TOURNAMENT_PLACE2", Model.Placement));
    }

    /// <summary>
    /// Sums PrizeValues by matching index in PrizeTypes, so PrizeValues must be at least as long.
    /// Example: types [GAME_CHIPS, GAME_CHIPS, SILVER_TICKET] with values [500, 250, 1] give 750
    /// chips and one ticket with the silver sprite.
    /// </summary>
    private void UpdatePrizes()
    {
        long gold = 0;
        long gamechips = 0;
        int ticket = 0;
        long vip = 0;
        long arena = 0;
        for (int i = 0; i < Model.PrizeTypes.Length; i++)
        {
            switch (Model.PrizeTypes[i])
            {
                case TournamentPrizeType.ETP_GAME_CHIPS:
                    gamechips += Model.PrizeValues[i];
                    break;
                case TournamentPrizeType.ETP_GIFT_POINTS:
                    gold += Model.PrizeValues[i];
                    break;
                case TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA:
                case TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA:
                case TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA:
                    // The sprite follows the last ticket entry seen, so mixed tiers show that
                    // entry's image while their counts are added together.
                    _ticketImage.sprite = GetTicketSprite(Model.PrizeTypes[i]);
                    ticket += (int)Model.PrizeValues[i];
                    break;
                case TournamentPrizeType.ETP_VIP_POINTS:
                    vip += Model.PrizeValues[i];
                    break;
                case TournamentPrizeType.ETP_ARENA_GRIND_POINTS:
                    arena += Model.PrizeValues[i];
                    break;
            }
        }
        // Texts are set for every kind even when its panel is hidden below.
        _gamechipsPrizeText.text = Utilities.FormatMoneyDelimiter(gamechips, "undefined");
        _goldPrizeText.text = Utilities.FormatMoneyDelimiter(gold, "undefined");
        // A count of one uses the plain ID; any other count, including 0, builds text such as "3x
        // " plus the localized ticket word.
        _ticketPrizeText.IDS = ticket == 1 ? "IDS_TICKET" : $"{ticket}x {LocalizationManager.GetText("IDS_TICKET")}";
        _vipPrizeText.text = Utilities.FormatMoneyDelimiter(vip, "undefined");
        _arenaPrizeText.text = Utilities.FormatMoneyDelimiter(arena, "undefined");
        // Only positive totals keep a panel visible; zero or negative totals hide it.
        _gamechipsPanel.SetActive(gamechips > 0);
        _goldPanel.SetActive(gold > 0);
        _ticketPanel.SetActive(ticket > 0);
        _vipPanel.SetActive(vip > 0);
        _arenaPanel.SetActive(arena > 0);
        // Must run after the SetActive calls, because plus placement reads which children are
        // active.
        UpdatePlusSign();
    }

    /// <summary>
    /// Records the sibling indices of the active children, then places one plus sign right before
    /// each active prize after the first. Each earlier insertion shifts later children by one,
    /// hence the i - 1. Example: children A, B hidden, C, D give active [0, 2, 3]; the signs go to
    /// index 2, then 4, giving A, B, plus, C, plus, D.
    /// </summary>
    private void UpdatePlusSign()
    {
        List<int> activePrizesIndex = new List<int>();
        foreach (Transform prizeTransform in _winPrizePanel)
        {
            if (prizeTransform.gameObject.activeSelf)
            {
                activePrizesIndex.Add(prizeTransform.GetSiblingIndex());
            }
        }
        for (int i = 1; i < activePrizesIndex.Count; i++)
        {
            GameObject plusInstance = Instantiate(_plusSign, _winPrizePanel);
            plusInstance.SetActive(true);
            plusInstance.transform.SetSiblingIndex(activePrizesIndex[i] + i - 1);
        }
    }

    /// <summary>
    /// Maps each ticket tier to its sprite; any other type yields null.
    /// </summary>
    private Sprite GetTicketSprite(TournamentPrizeType ticketType)
    {
        switch (ticketType)
        {
            case TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA:
                return _bronzeTicketSprite;
            case TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA:
                return _silverTicketSprite;
            case TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA:
                return _goldenTicketSprite;
            default:
                return null;
        }
    }
}
