/*
 * Runs a grid of toggles joined in one ToggleGroup as a radio group and reports the chosen index
 * through OnSelect. Subclasses call CreateItem to spawn toggles from the prefab. Each toggle's
 * listener captures that toggle's index and makes it non-interactable while it is on, so the
 * selected toggle cannot be clicked again. SelectItem turns every toggle off and then sets the
 * chosen one on, which runs the same listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[RequireComponent(typeof(ContentSizeFitter))]
public class RadioButtonsGrid<TToggle> : MonoBehaviour where TToggle : Toggle, new()
{
    public delegate void SelectEventHandler(int selectedToggleIndex);

    [SerializeField]
    private TToggle _toggleItemPrefab = null;

    [SerializeField]
    private ToggleGroup _toggleGroup = null;

    public SelectEventHandler OnSelect;
    protected List<TToggle> _itemList = new List<TToggle>();

    public void SelectItem(int index)
    {
        // Out-of-range indices are ignored.
        if (index >= 0 && index < _itemList.Count)
        {
            _toggleGroup.SetAllTogglesOff();

            TToggle item = _itemList[index];
            item.isOn = true;
        }
    }

    protected void OnDestroy()
    {
        // Clears listeners from every TToggle found under this object, not only those in
        // _itemList.
        var toggleItemList = transform.GetComponentsInChildren<TToggle>();
        foreach(TToggle item in toggleItemList)
        item.onValueChanged.RemoveAllListeners();
    }

    protected TToggle CreateItem()
    {
        GameObject itemGO = Instantiate(_toggleItemPrefab.gameObject, transform);

        TToggle item = itemGO.GetComponent<TToggle>();

        // The index is fixed as the list position at creation; for example, the third toggle
        // created always reports 2.
        int itemIndex = _itemList.Count;

        item.group = _toggleGroup;
        item.onValueChanged.AddListener((bool value) =>
        {
            item.interactable = !value;
            SelectButton(value, itemIndex);
        });

        _itemList.Add(item);

        return item;
    }

    private void SelectButton(bool value, int index)
    {
        if (value == true)
        {
            OnSelect?.Invoke(index);
        }
    }
}
