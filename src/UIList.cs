/*
 * Keeps one view per model inside a panel, creating views from a prefab and destroying them on
 * removal. Subclasses fix the model, view and controller types. Models are matched with ==, so
 * adding a model already listed is ignored and removing one that is not listed does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIList<TModel, TView, TController> : MonoBehaviour
  where TModel : Model
  where TView : View<TModel, TController>
  where TController : Controller<TModel>, new()
{
    [SerializeField] private RectTransform _itemsPanel;

    [SerializeField] private TView _itemPrefab;

    protected List<TView> _views = new List<TView>();

    public virtual void AddItem(TModel item)
    {
        if (_views.Find(x => x.Model == item) != null)
        {
            return;
        }

        GameObject go = Instantiate(_itemPrefab.gameObject);

        Transform goTransform = go.transform;
        goTransform.SetParent(_itemsPanel, false);
        goTransform.localPosition = Vector3.zero;
        goTransform.localScale = Vector3.one;
        // Activated explicitly, so the copy shows whether or not the prefab is active.
        go.SetActive(true);

        TView view = go.GetComponent<TView>();

        // Handing the model to the view is left to the view's Model setter.
        view.Model = item;

        _views.Add(view);
    }

    public virtual void RemoveItem(TModel item)
    {
        int viewToRemoveIndex = _views.FindIndex(x => x.Model == item);

        if (viewToRemoveIndex < 0)
        {
            return;
        }

        // Unity destroys the object at the end of the frame, but the view leaves the list at once.
        Destroy(_views[viewToRemoveIndex].gameObject);
        _views.RemoveAt(viewToRemoveIndex);
    }

    public int GetItemsCount()
    {
        return _views.Count;
    }

    /// <summary>
    /// Destroys every view and empties the list, so GetItemsCount returns zero afterwards.
    /// </summary>
    public virtual void Clear()
    {
        foreach (var view in _views)
        {
            Destroy(view.gameObject);
        }

        _views.Clear();
    }

    protected virtual void Awake()
    {
    }
}
