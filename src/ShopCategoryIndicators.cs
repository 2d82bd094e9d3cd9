/*
 * Gives every child indicator the shared offsets and listens for side reports. When an indicator
 * reports a side, it is moved under the left or right holder and that holder is re-sorted. The
 * sort uses each indicator's position in the list gathered in Awake, so the hierarchy's category
 * order at start decides the stacking on both sides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ShopCategoryIndicators : MonoBehaviour
{

    [SerializeField]
    private float _firstLeftOffset;
    [SerializeField]
    private float _leftOffset;
    [SerializeField]
    private float _rightOffset;
    [SerializeField]
    private RectTransform _leftParent;
    [SerializeField]
    private RectTransform _rightParent;

    private List<ShopCategoryIndicator> _indicators;

    public ShopCategoryIndicator GetIndicatorForTransform(RectTransform tr)
    {
        // Returns null when no registered indicator tracks the given panel.
        return _indicators.Find(x => x.TileRectTransform == tr);
    }

    private void Awake()
    {
        // GetComponentsInChildren skips inactive objects by default, so only indicators active at
        // Awake are set up and listened to.
        _indicators = GetComponentsInChildren<ShopCategoryIndicator>().ToList();

        for (int i = 0; i < _indicators.Count; i++)
        {
            _indicators[i].SetOffsets(_firstLeftOffset, _leftOffset, _rightOffset);
            _indicators[i].OnLeftSide += OnLeftSide;
            _indicators[i].OnRightSide += OnRightSide;
        }

    }

    private void OnLeftSide(ShopCategoryIndicator indicator)
    {
        ChangeIndicatorParent(indicator, _leftParent);
        SortOrder(_leftParent, false);
    }

    private void OnRightSide(ShopCategoryIndicator indicator)
    {
        ChangeIndicatorParent(indicator, _rightParent);
        SortOrder(_rightParent, true);
    }

    /// <summary>
    /// Since an indicator's order is child count minus sibling index, each side puts a different
    /// category at order 1, the stop nearest its edge. On the left this is the earliest category
    /// and on the right the latest, so both stacks keep category order from left to right.
    /// </summary>
    private void SortOrder(RectTransform parent, bool ascending)
    {
        List<ShopCategoryIndicator> childIndicators = new List<ShopCategoryIndicator>();
        for (int i = 0; i < parent.childCount; i++)
        {
            childIndicators.Add(parent.GetChild(i).GetComponent<ShopCategoryIndicator>());
        }

        if (ascending)
        {
            childIndicators = childIndicators.OrderBy(x => _indicators.IndexOf(x)).ToList();
        }
        else
        {
            childIndicators = childIndicators.OrderByDescending(x => _indicators.IndexOf(x)).ToList();
        }

        for (int i = 0; i < childIndicators.Count; i++)
        {
            childIndicators[i].transform.SetSiblingIndex(i);
        }
    }

    private void ChangeIndicatorParent(ShopCategoryIndicator indicator, RectTransform parent)
    {
        indicator.transform.SetParent(parent);
    }
}
