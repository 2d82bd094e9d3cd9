/*
 * Shows the mobile hand strength meter: a panel with a fill bar for the percentage and a localized
 * best-rank label, shown only while the model's state is ACTIVE. Awake registers the view with the
 * TablesView above it and starts with the panel hidden. Bind listens to state, best rank and
 * percentage, and the button opens an introduction dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HandStrengthMeterMobileView : View<HandStrengthMeterModel, EmptyController<HandStrengthMeterModel>>
{
    [SerializeField]
    private LocalizableText _bestRankLocalizableText;
    [SerializeField]
    private Image _meter;
    [SerializeField]
    private GameObject _hsmPanel;
    [SerializeField]
    private Button _button;

    protected override void Awake()
    {
        base.Awake();

        gameObject.GetComponentInParent<TablesView>().SetHandStrengthMeterView(this);
        _hsmPanel.SetActive(false);
    }

    protected override void Bind()
    {
        base.Bind();

        Model.State.AddListener(OnStateChange, true);
        Model.BestRank.AddListener(OnBestRankChanged, true);
        Model.Percentage.AddListener(OnPercentageChanged, true);

        _button.onClick.AddListener(OnButtonClick);
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.State.RemoveListener(OnStateChange);
        Model.BestRank.RemoveListener(OnBestRankChanged);
        Model.Percentage.RemoveListener(OnPercentageChanged);

        // The panel is hidden whenever the view is unbound.
        _hsmPanel.SetActive(false);

        _button.onClick.RemoveListener(OnButtonClick);
    }

    private void OnBestRankChanged(string bestRank)
    {
        // The label needs both an ACTIVE state and a non-empty rank; its parameter is updated even
        // while hidden.
        _bestRankLocalizableText.gameObject.SetActive(Model.State.Value == HandStrengthMeterStateType.ACTIVE && !string.IsNullOrEmpty(bestRank));
        _bestRankLocalizableText.SetParameter(1, bestRank);
    }

    private void OnPercentageChanged(int percentage)
    {
        _hsmPanel.SetActive(Model.State.Value == HandStrengthMeterStateType.ACTIVE);
        // Converts the percentage to a fill fraction: 75 gives 0.75.
        _meter.fillAmount = percentage / 100f;
    }

    private void OnStateChange(HandStrengthMeterStateType state)
    {
        _hsmPanel.SetActive(state == HandStrengthMeterStateType.ACTIVE);
        // Recomputed here too, because a state change alone can show or hide the label.
        _bestRankLocalizableText.gameObject.SetActive(state == HandStrengthMeterStateType.ACTIVE && !string.IsNullOrEmpty(Model.BestRank.Value));
    }

    private void OnButtonClick()
    {
        Singleton<WindowsManager>.Instance.ShowWindow(Singleton<WindowViewFactory>.Instance.CreateMessageDialogWindow(LocalizationManager.GetText("IDS_MOBILE_HSM_INTRODUCTION_BODY_TOP"), DialogType.DLG_INFO, false, "CONTEXT_GLOBAL"));
    }
}
