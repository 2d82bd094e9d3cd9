/*
 * Offers check and fold buttons; either one sends that action with amount 0 through the controller
 * and then closes the window.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CheckFoldWindowView : BaseWindowView<CheckFoldWindowModel, CheckFoldWindowController<CheckFoldWindowModel>>
{
    [SerializeField]
    private Button _checkButton;
    [SerializeField]
    private Button _foldButton;

    protected override void Bind()
    {
        base.Bind();

        _checkButton.onClick.AddListener(() =>
        {
            Controller.OnActionButtonClick(PokerQueryType.CHECK, Model.Step, Model.PokerAnswerCategory, Model.tableGID, 0);
            CloseWindow();
        });

        _foldButton.onClick.AddListener(() =>
        {
            Controller.OnActionButtonClick(PokerQueryType.FOLD, Model.Step, Model.PokerAnswerCategory, Model.tableGID, 0);
            CloseWindow();
        });

        // Any later change of FoldButtonState closes the window without sending an action.
        Model.FoldButtonState.AddListener(value =>
        {
            CloseWindow();
        }, false);
    }

    protected override void Unbind()
    {
        base.Unbind();

        // RemoveAllListeners clears every click listener on these buttons, including any that Bind
        // did not add.
        _checkButton.onClick.RemoveAllListeners();
        _foldButton.onClick.RemoveAllListeners();

        Model.FoldButtonState.RemoveAllListeners(this);
    }
}
