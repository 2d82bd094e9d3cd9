/*
 * Shows a cloud chat panel for each seat of a game table and keeps them in step with the model.
 * Bind puts listeners on the observable model fields: a SlotCount change rebuilds the seat views.
 * Changes to the seat offset or the active slot refresh which panel is open, and a new sender
 * shows the received message. Each seat's PlayerCloudChatView forwards its button presses to the
 * controller. The overlay button and the hero leaving the table both close the panel through the
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameTableCloudChatContainerView : View<GameTableCloudChatContainerModel, GameTableCloudChatContainerController<GameTableCloudChatContainerModel>>
{
    [SerializeField]
    private TransformSet _2TransformSetPrefab;
    [SerializeField]
    private TransformSet _6TransformSetPrefab;
    [SerializeField]
    private TransformSet _10TransformSetPrefab;

    [SerializeField]
    private Button _cloudChatOverlay;

    protected TransformSet _currentTransformSet;

    protected List<PlayerCloudChatView> _playerCloudChatViews = new List<PlayerCloudChatView>();

    protected override void Bind()
    {
        base.Bind();
        Model.SlotCount.AddListener(value =>
        {
            PrepareCloudChatView();
        }, true);

        Model.SlotSeatOffset.AddListener(value =>
        {
            UpdateCloudChatSlot();
        }, true);

        Model.ActiveSlotID.AddListener(value =>
        {
            UpdateCloudChatSlot();
        }
        , true);

       Model.IsHeroOnTable.AddListener(OnIsHeroOnTableChanged, true);

        Model.MessageFromSlotID.AddListener(value =>
        {
            ShowSendedMessage();
        }
        , true);

        _cloudChatOverlay.onClick.AddListener(Controller.HideCloudChatPanel);
    }

    protected override void Unbind()
    {
        base.Unbind();
        Model.SlotCount.RemoveAllListeners(this);
        Model.SlotSeatOffset.RemoveAllListeners(this);
        Model.ActiveSlotID.RemoveAllListeners(this);
        Model.IsHeroOnTable.RemoveAllListeners(this);
        Model.MessageFromSlotID.RemoveAllListeners(this);
        _cloudChatOverlay.onClick.RemoveAllListeners();

        // Runs after the listeners are removed, so panel and overlay visibility is refreshed once
        // more from the model as it stands.
        UpdateCloudChatSlot();
    }

    private void PrepareCloudChatView()
    {
        // The previous transform set is passed in with the 2, 6 and 10 seat prefabs, so the layout
        // follows the new slot count. The list is then rebuilt with one seat view per transform,
        // in view order.
        _currentTransformSet = GameTableViewUtilities.CreateSlotTransforms(_currentTransformSet, Model.SlotCount.Value, _2TransformSetPrefab, _6TransformSetPrefab, _10TransformSetPrefab, transform);
        _playerCloudChatViews.Clear();
        for (int i = 0; i < _currentTransformSet.Transforms.Length; i++)
        {
            PlayerCloudChatView playerCloudChatView = _currentTransformSet.Transforms[i].GetComponent<PlayerCloudChatView>();
            // Each seat's send event goes to the controller, which sends the message and then
            // hides the panel.
            playerCloudChatView.OnSendChatMessage += Controller.SendCloudChatMessage;
            _playerCloudChatViews.Add(playerCloudChatView);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        for (int i = 0; i < _currentTransformSet.Transforms.Length; i++)
        {
            // Clearing the delegate detaches the controller's handler from each seat view.
            _playerCloudChatViews[i].OnSendChatMessage = null;
        }
    }

    private void UpdateCloudChatSlot()
    {
        // ActiveSlotID is a board index. It is mapped with the seat offset to the seat's on-screen
        // position. A negative value gives -1, which matches no index, so every panel closes.
        int myPosition = Model.ActiveSlotID.Value >= 0 ? GameTableViewUtilities.BoardIndexToViewIndexTransform(Model.ActiveSlotID.Value, Model.SlotSeatOffset.Value, Model.SlotCount.Value) : -1;
        for (int i = 0; i < _playerCloudChatViews.Count; i++)
            _playerCloudChatViews[i].ActivePanel(i == myPosition && Model.IsHeroOnTable.Value);

        // The overlay follows the active slot alone, not whether the hero is on the table.
        _cloudChatOverlay.gameObject.SetActive(myPosition >= 0);
    }

    private void OnIsHeroOnTableChanged(bool value)
    {
        if (!value)
            Controller.HideCloudChatPanel();
    }

    private void ShowSendedMessage()
    {
        // The range check is made on the board index against the number of seat views. The mapped
        // view position is what indexes the list.
        if (Model.MessageFromSlotID.Value >= 0 && Model.MessageFromSlotID.Value < _playerCloudChatViews.Count)
        {
            int position = GameTableViewUtilities.BoardIndexToViewIndexTransform(Model.MessageFromSlotID.Value, Model.SlotSeatOffset.Value, Model.SlotCount.Value);
            _playerCloudChatViews[position].ShowSendedMessage(Model.MessageToPlayerID, Model.SendedMessage, Model.IsGlobalMessage);
        }
    }
}
