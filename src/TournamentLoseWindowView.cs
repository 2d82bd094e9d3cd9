/*
 * Shows the finishing place and a contextual offer for the buy-in, and sends the offer's analytics
 * on bind. Every close, whether from the OK button or any other caller of CloseWindow, also runs
 * the controller's table cleanup and navigation.
 */
using Core.Logger;
using Core.Views;
using Core.Views.Windows;

using Evrotia.AuthSystems.Helpers;


using UnityEngine;
using UnityEngine.UI;

public class TournamentLoseWindowView : BaseWindowView<TournamentLoseWindowModel, TournamentLoseWindowController<TournamentLoseWindowModel>>
{
    [SerializeField]
    Button _okButton;
    [SerializeField]
    Text _placementText;
    [SerializeField]
    ContextualOffer _contextOfferWindowPanel;

    /// <summary>
    /// The controller runs after the base close, on every path that closes this window.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();
        Controller.CloseTable();
    }

    protected override void Awake()
    {
        base.Awake();

        _okButton.onClick.AddListener(CloseWindow);
    }

    protected override void Bind()
    {
        base.Bind();

        _placementText.text = Model.Placement.ToString();
        // The unsigned buy-in is cast to long for the offer panel.
        _contextOfferWindowPanel.UpdateBuyIn((long)Model.BuyIn);

        _contextOfferWindowPanel.SendAnalytic();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _okButton.onClick.RemoveListener(CloseWindow);
    }
}
