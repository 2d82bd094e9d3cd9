using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Badge on a table seat with the number of grind milestones the seated player has completed:
/// cash milestones at cash tables, arena milestones elsewhere. Clicking it calls OnClick.
/// </summary>
public class SlotGrindItem : MonoBehaviour
{
    [SerializeField] private Text _milestonesText;
    [SerializeField] private Button _button;

    public Action OnClick;

    private ObservableField<int> _milestones;
    private int _index;
    private TableSlotCount _slotCount;

    private void Awake()
    {
        _button.onClick.AddListener(Click);
    }

    private void OnDestroy()
    {
        StopListening();
    }

    /// <summary>
    /// The seat index and table size the badge belongs to.
    /// </summary>
    public void SetIndex(int index, TableSlotCount slotCount)
    {
        _index = index;
        _slotCount = slotCount;
    }

    public void SetPlayerId(int playerId, bool isCashTable)
    {
        StopListening();

        PlayerCashGrindBasicInfo info = Singleton<GrindManager>.Instance.GetCashGrindBasicInfo(playerId);
        _milestones = isCashTable ? info.MilestonesCompleted : info.ArenaMilestonesCompleted;
        _milestones.AddListener(UpdateMilestones, true);
    }

    private void StopListening()
    {
        if (_milestones != null)
        {
            _milestones.RemoveListener(UpdateMilestones);
            _milestones = null;
        }
    }

    private void UpdateMilestones(int value)
    {
        _milestonesText.text = value.ToString();
    }

    private void Click()
    {
        if (OnClick != null)
        {
            OnClick();
        }
    }
}
