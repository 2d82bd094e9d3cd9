/*
 * Pools RectTransform items under a content parent so they are reused rather than destroyed.
 * RequestItem takes an item from the free list, creating one from the prefab when the list is
 * empty, and ReleaseItem deactivates it and puts it back. _items holds the handed-out items and
 * _freeItems the idle ones, and each item moves between the two lists. ClearItems releases every
 * item and rewinds the scrollbar.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListPanel : MonoBehaviour
{
    [SerializeField]
    protected RectTransform _content;

    [SerializeField]
    private RectTransform _itemPrefab;

    [SerializeField]
    private Scrollbar _scrollbar;

    protected List<RectTransform> _items = new List<RectTransform>();
    protected List<RectTransform> _freeItems = new List<RectTransform>();

    public List<RectTransform> Items
    {
        get
        {
            return _items;
        }
    }

    public virtual RectTransform RequestItem()
    {
        if (_freeItems.Count == 0)
        {
            CreateItem();
        }

        // Takes the last free entry so removal is cheap; right after CreateItem this is the new
        // instance.
        var item = _freeItems.Last();
        _freeItems.RemoveAt(_freeItems.Count - 1);

        _items.Add(item);

        item.gameObject.SetActive(true);
        // Moving the item to the end of the siblings puts a reused item after those already shown,
        // so layout order follows request order.
        item.SetAsLastSibling();

        return item;
    }

    public virtual void ReleaseItem(RectTransform item)
    {
        _freeItems.Add(item);
        _items.Remove(item);

        item.gameObject.SetActive(false);
    }

    public void ClearItems()
    {
        // Loops over a copy because ReleaseItem removes entries from _items during the loop.
        var tempList = _items.ToList();

        foreach (var item in tempList)
        {
            ReleaseItem(item);
        }

        _items.Clear();

        ResetScroll();
    }

    public void ResetScroll()
    {
        if (_scrollbar != null)
        {
            // Puts the handle at the top end for a bottom-to-top bar and at 0 for every other
            // direction.
            _scrollbar.value = (_scrollbar.direction == Scrollbar.Direction.BottomToTop) ? 1 : 0;
        }
    }

    protected void CreateItem()
    {
        GameObject go = Instantiate(_itemPrefab.gameObject);
        RectTransform item = go.GetComponent<RectTransform>();
        item.SetParent(_content);
        // SetParent keeps the world transform by default, which can change localScale under a
        // scaled parent, so the scale is reset to one.
        item.localScale = Vector3.one;

        _freeItems.Add(item);
    }
}
