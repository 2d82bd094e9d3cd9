/*
 * Shows the player's VIP status and a horizontally scrolling table of all VIP levels. Bind
 * subscribes to the model's config and data callbacks and then runs them once. ConfigReady builds
 * the level columns from LevelsInfo a single time, and DataChanged refreshes the header, badge,
 * progress bar and claim button, then selects the current level. Selecting a level highlights its
 * column, copies its bonuses into the summary texts and scrolls it into view one frame later.
 * Claiming disables the button, clears the model flag and calls VIPManager.ClaimVIP.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VipProgramView : View<VipProgramModel, EmptyController<VipProgramModel> >
{
    [SerializeField]
    private Text _vipLevel;

    [SerializeField]
    private Text _vipPoints;

    [SerializeField]
    private Image _vipBadge;

    [SerializeField]
    private Image _vipProgress;

    [SerializeField]
    private Button _claimLevelPrizes;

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
    private ScrollRect _scrollRect;

    [SerializeField]
    private Transform _levelsGroup;

    [SerializeField]
    private VipProgramLevel _levelPrefab;

    [SerializeField]
    private GameObject _separatorPrefab;

    [SerializeField]
    private Image _overlay;

    [SerializeField]
    private Sprite[] _badges;

    private List<VipProgramLevel> _levels;
    
    protected override void Awake()
    {
        base.Awake();
        // Falls back to the shared model in the dashboard container when none is set after
        // base.Awake.
        if (Model == null)
        {
            Model = Singleton<DashboardModelsContainer>.Instance.VipProgramModel;
        }

        _scrollRect.onValueChanged.AddListener(OnsScrollValueChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _scrollRect.onValueChanged.RemoveListener(OnsScrollValueChanged);
    }

    protected override void Bind()
    {
        Model.OnConfigReady += ConfigReady;
        Model.OnDataChanged += DataChanged;
        _claimLevelPrizes.onClick.AddListener(ClaimPrizes);
        // Without level config the table stays empty until OnConfigReady fires. DataChanged still
        // runs, so the header shows current values.
        if (Model.LevelsInfo != null)
        {
            ConfigReady();
        }
        DataChanged();
    }

    protected override void Unbind()
    {
        Model.OnConfigReady -= ConfigReady;
        Model.OnDataChanged -= DataChanged;
        _claimLevelPrizes.onClick.RemoveListener(ClaimPrizes);
    }

    private void OnsScrollValueChanged(Vector2 value)
    {
        _overlay.DOKill();
        // The overlay fades out once the scroll is at least 95% of the way right and fades back in
        // otherwise. DOKill stops any running fade first, so fast scrolling doesn't stack tweens.
        _overlay.DOFade(value.x >= 0.95f ? 0.0f : 1.0f, 0.25f);
    }

    private void ConfigReady()
    {
        // The null check means the levels are created only once, even if the config callback fires
        // again.
        if (_levels == null)
        {
            CreateLevels();
            SelectLevel(Model.VipLevel);
        }
    }

    private void DataChanged()
    {
        _claimLevelPrizes.gameObject.SetActive(Model.ClaimPrizes);
        _claimLevelPrizes.interactable = (Model.ClaimPrizes);

        if (_badges != null && Model.VipLevel < _badges.Length)
        {
            _vipBadge.gameObject.SetActive(true);
            _vipBadge.sprite = _badges[Model.VipLevel];
        }else
        {
            _vipBadge.gameObject.SetActive(false);
        }

        _vipLevel.text = (Model.VipLevel + 1) + "";

        if (Singleton<VIPManager>.Instance.IsCompleted())
        {
            _vipPoints.text = LocalizationManager.GetText("IDS_MOBILE_VIP_MAX");
            _vipProgress.fillAmount = 1;
        }
        else
        {
            _vipPoints.text = "<color=#FFCD47FF>" + Utilities.FormatMoneyDelimiter(Model.CurrentPoints, "undefined") + "</color> / " + Utilities.FormatMoneyDelimiter(Model.LevelPoints, "undefined");
            // The fill is points earned over points needed: 250 of 1000 gives 0.25.
            _vipProgress.fillAmount = (float)Model.CurrentPoints / Model.LevelPoints;
        }

        SelectLevel(Model.VipLevel);
    }

    private void CreateLevels()
    {
        _levels = new List<VipProgramLevel>();
        for (var i = 0; i < Model.LevelsInfo.Count; i++)
        {
            // Separators go only between columns, so n levels get n-1 separators.
            if (i > 0) AddSeparator();

            AddLevel(i, Model.LevelsInfo[i]);
        }
    }

    private void SelectLevel(int level)
    {
        if (_levels != null)
        {
            for (var i = 0; i < _levels.Count; i++)
            {
                if (level == i)
                {
                    _levels[i].Selected = true;
                    // LevelsInfo and _levels share indexes because CreateLevels adds one column
                    // per entry, in order.
                    var levelInfo = Model.LevelsInfo[i];
                    _freeArena.text = LocalizationManager.GetText(Utilities.GetVipBonusTicketIDS(levelInfo.FreeArenaName));
                    _levelBonus.text = Utilities.FormatMoneyDelimiter(levelInfo.LevelBonus, "undefined");
                    _happyHours.text = "+" + (levelInfo.HappyHoursPercent - 100) + "%";
                    _dailyBonus.text = Utilities.FormatVipBonusFactor(levelInfo.DailyBonusFactor);
                    _missions.text = Utilities.FormatVipBonusFactor(levelInfo.MissionsFactor);
                    _grindCase.text = Utilities.FormatVipBonusFactor(levelInfo.GrindCaseFactor);
                }
                else
                {
                    _levels[i].Selected = false;
                }
            }
        }

        // Coroutines cannot start on an inactive object, so scrolling is skipped while the panel
        // is hidden, and until the levels are built.
        if (gameObject.activeSelf && _levels != null && _levels.Count > 0)
        {
            StartCoroutine(ScrollToIndex(level));
        }
    }

    IEnumerator ScrollToIndex(int index)
    {
        // waiting for ui components to be initialized
        yield return null;

        var content = _levelsGroup.GetComponent<RectTransform>();
        var contentWidth = content.rect.width;
        var viewWidth = content.parent.GetComponent<RectTransform>().rect.width;
        var columnWidth = _levels[0].GetComponent<RectTransform>().rect.width;
        var spacing = content.GetComponent<HorizontalLayoutGroup>().spacing;

        // The normalized position is the column's left offset divided by the scrollable width.
        // With 200-wide columns, spacing 20, content 1500 and view 400, index 2 gives 2 × 220 /
        // 1100 = 0.4.
        var newValue = index * ((columnWidth + spacing) / (contentWidth - viewWidth));

        _scrollRect.horizontalNormalizedPosition = newValue;
    }

    private void AddLevel(int index, VipProgramModel.LevelInfo info)
    {
        var level = Object.Instantiate(_levelPrefab, _levelsGroup);
        level.UpdateData(index, info);
        _levels.Add(level);
    }

    private void AddSeparator()
    {
        Object.Instantiate(_separatorPrefab, _levelsGroup);
    }

    private void ClaimPrizes()
    {
        // The button is disabled and the flag cleared before the manager call, so a second tap in
        // this view cannot trigger another claim.
        _claimLevelPrizes.interactable = false;
        Model.ClaimPrizes = false;
        Singleton<VIPManager>.Instance.ClaimVIP();
    }
}
