/*
 * Renders one column of the VIP level table: badge, level title and per-level bonus texts. The
 * Selected flag recolors the bonus texts and shows a highlight background. UpdateData fills the
 * column from one level's LevelInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipProgramLevel : MonoBehaviour
{
    [SerializeField]
    private Image _vipBadge;

    [SerializeField]
    private Text _vipLevel;

    [SerializeField]
    private Text _levelBonus;

    [SerializeField]
    private Text _happyHours;

    [SerializeField]
    private Text _dailyBonus;

    [SerializeField]
    private Text _freeArena;

    [SerializeField]
    private Text _missions;

    [SerializeField]
    private Text _grindCase;

    [SerializeField]
    private Image _background;

    [SerializeField]
    private Color _selected;

    [SerializeField]
    private Color _deselected;

    [SerializeField]
    private Sprite[] _badges;

    private bool _highlighted;

    public bool Selected
    {
        get
        {
            return _highlighted;
        }
        set
        {
            this._highlighted = value;

            // The title and badge keep their colors; only the six bonus texts switch.
            var m_color = this._highlighted ? _selected : _deselected;

            _levelBonus.color = m_color;
            _happyHours.color = m_color;
            _dailyBonus.color = m_color;
            _freeArena.color = m_color;
            _missions.color = m_color;
            _grindCase.color = m_color;

            _background.gameObject.SetActive(this._highlighted);
        }
    }

    public void UpdateData(int level, VipProgramModel.LevelInfo levelInfo)
    {
        // The level is a zero-based index into _badges. A level beyond the array hides the badge,
        // and nothing in this class turns it back on.
        if (_badges != null && level < _badges.Length)
        {
            _vipBadge.sprite = _badges[level];
        }
        else
        {
            _vipBadge.gameObject.SetActive(false);
        }

        // The displayed level is one-based, so level 0 shows as VIP 1.
        _vipLevel.text = LocalizationManager.GetText("IDS_MOBILE_VIP") + " " + (level + 1);
        _freeArena.text = LocalizationManager.GetText(Utilities.GetVipBonusTicketIDS(levelInfo.FreeArenaName));
        _levelBonus.text = Utilities.FormatMoneyDelimiter(levelInfo.LevelBonus, "undefined");
        // HappyHoursPercent is a total, and the text shows the part above 100: 150 displays as
        // +50%.
        _happyHours.text = "+" + (levelInfo.HappyHoursPercent - 100) + "%";
        _dailyBonus.text = Utilities.FormatVipBonusFactor(levelInfo.DailyBonusFactor);
        _missions.text = Utilities.FormatVipBonusFactor(levelInfo.MissionsFactor);
        _grindCase.text = Utilities.FormatVipBonusFactor(levelInfo.GrindCaseFactor);
    }
}
