/*
 * Unity window component that gives the window system its inspector-set priority, overlay and
 * back-button flags. It hands its show and hide fades to a DefaultWindowAnimation and sends close
 * and back requests to the WindowsManager singleton. Instantiate clones the whole GameObject, so
 * each opened window is its own copy of this component.
 */
using UnityEngine;

public class BaseWindowView<TModel, TController> : View<TModel, TController>, IWindow where TModel : Model where TController : Controller<TModel>
{
    [SerializeField]
    private DefaultWindowAnimation _windowAnimation;
    
    [SerializeField]
    private WindowPriority _priority;

    [SerializeField]
    private bool _activeOverlay = false;

    [SerializeField]
    private bool _activeBackButton = false;
    
    private Transform _transform; 

    public WindowPriority GetPriority()
    {
        return _priority;
    }

    public bool GetActiveOverlay()
    {
        return _activeOverlay;
    }

    public void SetParent(Transform parent)
    {
        // Passing false keeps the local position, scale and rotation, so the prefab's layout is
        // kept under the new parent.
        transform.SetParent(parent, false);
    }

    public virtual void Show(System.Action onCompleteFunction)
    {
        _windowAnimation.Show(
            () => onCompleteFunction());
    }

    public virtual void Hide(System.Action onCompleteFunction)
    {
        _windowAnimation.Hide(onCompleteFunction);
    }

    public virtual void CloseWindow()
    {
        WindowsManager.Instance.CloseWindow(this);
    }

    public virtual void Destroy()
    {
        // Resolves to the static Object.Destroy taking the GameObject, not to this parameterless
        // method, so the whole window object is removed.
        Destroy(gameObject);
    }

    public IWindow Instantiate()
    {
        GameObject inst = Instantiate(this.gameObject);
        return inst.GetComponent<BaseWindowView<TModel, TController>>();
    }

    public bool GetActiveBackButton()
    {
        return _activeBackButton;
    }

    public virtual void OnBackAction()
    {
        WindowsManager.Instance.CloseWindow(this);
    }
}
