/*
 * Shows one buddy row. It toggles the online and selected marks from the bound model's events and
 * passes the bound model to OnClick when the button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the buddies list: marks the buddy online and selected, and reports clicks through
/// OnClick.
/// </summary>
public class BuddyView : InfiniteListItemView<BuddyModel, InfiniteListItemController<BuddyModel>>
{
    [SerializeField] private Button _button;
    [SerializeField] private GameObject _onlineMark;
    [SerializeField] private GameObject _selectedMark;

    public Action<BuddyModel> OnClick;

    protected override void Awake()
    {
        base.Awake();

        // The click listener is added once per row object, while the model listeners below follow
        // each Bind and Unbind pair.
        _button.onClick.AddListener(Click);
    }

    protected override void Bind()
    {
        base.Bind();

        Model.Selected.AddListener(UpdateSelected, true);
        Model.ModelUpdate.AddListener(UpdateOnline, true);
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.Selected.RemoveListener(UpdateSelected);
        Model.ModelUpdate.RemoveListener(UpdateOnline);
    }

    private void UpdateSelected(bool selected)
    {
        _selectedMark.SetActive(selected);
    }

    private void UpdateOnline(bool value)
    {
        // The event's value is ignored; the mark always shows the model's Online flag as it stands
        // when the update fires.
        _onlineMark.SetActive(Model.Online);
    }

    private void Click()
    {
        // Nothing is sent when no handler is set or no model is bound.
        if (OnClick != null && Model != null)
        {
            OnClick(Model);
        }
    }
}
