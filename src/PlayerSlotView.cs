using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base view of a seat. Setting CurrentState keeps the previous state and calls every Update* hook,
/// so each part of the seat (label, cards, timer, money, avatar...) follows the seat's state.
/// </summary>
public class PlayerSlotView<TModel, TController> : View<TModel, TController>
    where TModel : GameTablePlayerSlotModel
    where TController : PlayerSlotController<TModel>
{
    [SerializeField] protected Image _activePlayerGlow;
    [SerializeField] protected Image _avatarImage;
    [SerializeField] protected GameObject _avatarProBorderPanel;
    [SerializeField] protected GameObject _avatarProTitlePanel;
    [SerializeField] protected AnimatedCounter _moneyText;
    [SerializeField] protected Text _nickText;

    protected SlotState _currentState = SlotState.NONE;

    public SlotState CurrentState
    {
        get { return _currentState; }
        set
        {
            SlotState lastState = _currentState;
            _currentState = value;

            // Each part of the seat follows on its own: one failing part does not stop the others.
            Run(UpdateSitButton);
            Run(UpdatePlayerAvatar);
            Run(UpdatePlayerGrindItem);
            Run(UpdateInfoPanel);
            Run(UpdateMoneyField);
            Run(UpdateCards);
            Run(() => UpdateActionLabel(lastState));
            Run(UpdateTimerView);
            Run(UpdateWinPercentView);
            Run(UpdateWinView);
            Run(UpdateContextMenu);
        }
    }

    protected override void Bind()
    {
        base.Bind();
        Model.Nick.AddListener(value => _nickText.text = value, true);
    }

    protected override void Unbind()
    {
        base.Unbind();
        Model.Nick.RemoveAllListeners(this);
    }

    private static void Run(Action update)
    {
        try
        {
            update();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected virtual void StopTimer()
    {
    }

    protected virtual void UpdateActionLabel(SlotState lastState)
    {
    }

    protected virtual void UpdateCards()
    {
    }

    protected virtual void UpdateContextMenu()
    {
    }

    protected virtual void UpdateInfoPanel()
    {
    }

    protected virtual void UpdateMoneyField()
    {
    }

    protected virtual void UpdatePlayerAvatar()
    {
    }

    protected virtual void UpdatePlayerGrindItem()
    {
    }

    protected virtual void UpdateSitButton()
    {
    }

    protected virtual void UpdateTimerView()
    {
    }

    protected virtual void UpdateWinPercentView()
    {
    }

    protected virtual void UpdateWinView()
    {
    }
}
