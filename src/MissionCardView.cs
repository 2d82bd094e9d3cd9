using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mission card: description, progress, prize, and the claim, abort and cancel (failed) buttons. A click
/// disables the buttons until the server's answer brings the mission in the slot back.
/// </summary>
public class MissionCardView : MonoBehaviour
{
    private const string GROUP_LOCKED = "locked";
    private const string GROUP_WAITING = "waiting";

    [SerializeField] private Text _description;
    [SerializeField] private Text _progress;
    [SerializeField] private Slider _progressBar;
    [SerializeField] private Text _prize;
    [SerializeField] private Button _claimButton;
    [SerializeField] private Button _abortButton;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private GameObject _lockedPanel;

    private MissionModel _model;
    private bool _requestSent;

    /// <summary>
    /// Setting a model shows it as a new mission.
    /// </summary>
    public MissionModel Model
    {
        get { return _model; }
        set
        {
            _model = value;
            ModelUpdate(true);
        }
    }

    /// <summary>
    /// Shows the model's current values; isNew means another mission took the slot.
    /// </summary>
    public void ModelUpdate(bool isNew)
    {
        if (_model == null)
        {
            return;
        }

        // The answer to a claim or abort is a change of the slot's mission, or its new state.
        _requestSent = false;

        bool locked = _model.Group == GROUP_LOCKED || _model.Group == GROUP_WAITING;
        bool completed = _model.Target > 0 && _model.Counter >= _model.Target;
        // Failed: the deadline passed before the target was reached; only cancelling frees the slot.
        bool failed = !locked && !completed && _model.DeadlineTimestamp > 0 && _model.DeadlineTimestamp <= TimeUtils.GetCurrentServerTime();

        _description.text = _model.Description;
        _progress.text = Mathf.Min(_model.Counter, _model.Target) + "/" + _model.Target;
        _progressBar.minValue = 0;
        _progressBar.maxValue = Mathf.Max(_model.Target, 1);
        _progressBar.value = Mathf.Min(_model.Counter, _model.Target);
        _prize.text = "+" + Utilities.FormatMoneyDelimiter(_model.PrizeValue);
        _lockedPanel.SetActive(locked);

        _claimButton.interactable = !locked && completed;
        _cancelButton.gameObject.SetActive(failed);
        _cancelButton.interactable = failed;
        _abortButton.interactable = !locked && !completed && !failed && _model.Abortable &&
                                    Singleton<DashboardModelsContainer>.Instance.MissionsModel.AbortMission;
    }

    private void Awake()
    {
        _claimButton.onClick.AddListener(OnClaimClick);
        _abortButton.onClick.AddListener(OnAbortClick);
        _cancelButton.onClick.AddListener(OnCancelClick);
    }

    private void OnDestroy()
    {
        _claimButton.onClick.RemoveListener(OnClaimClick);
        _abortButton.onClick.RemoveListener(OnAbortClick);
        _cancelButton.onClick.RemoveListener(OnCancelClick);
    }

    private void OnClaimClick()
    {
        if (_model == null || _requestSent)
        {
            return;
        }

        SetRequestSent();
        Singleton<MissionService>.Instance.ClaimMissionPrize(_model.Slot);
    }

    private void OnAbortClick()
    {
        if (_model == null || _requestSent)
        {
            return;
        }

        SetRequestSent();
        Singleton<MissionService>.Instance.AbortMission(_model.Slot);
    }

    private void OnCancelClick()
    {
        if (_model == null || _requestSent)
        {
            return;
        }

        SetRequestSent();
        Singleton<MissionService>.Instance.CancelFailedMission(_model.Slot);
    }

    private void SetRequestSent()
    {
        _requestSent = true;
        _claimButton.interactable = false;
        _abortButton.interactable = false;
        _cancelButton.interactable = false;
    }
}
