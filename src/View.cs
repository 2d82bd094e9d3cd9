using System;
using UnityEngine;

/// <summary>
/// A MonoBehaviour showing a model. Setting Model unbinds the previous model and binds the new one
/// at once when the view has started, or is awake and active; else at its Start (a view's Start
/// builds what Bind fills before it calls base.Start). The controller (made on first use when the
/// view has none) gets the same model. The model is unbound when the view is destroyed, and
/// onDestroy is called after that.
/// </summary>
public class View<TModel, TController> : MonoBehaviour
    where TModel : Model
    where TController : Controller<TModel>
{
    /// <summary>
    /// Called when the view is destroyed, after the model is unbound.
    /// </summary>
    public Action onDestroy;

    private TModel _model;
    private TController _controller;
    private bool _isBound;
    private bool _awake;
    private bool _started;

    public TModel Model
    {
        get { return _model; }
        set
        {
            if (_isBound)
            {
                _isBound = false;
                Unbind();
            }

            _model = value;

            TController controller = Controller;
            if (controller != null)
            {
                controller.Model = value;
            }

            if (_model != null && (_started || (_awake && gameObject.activeInHierarchy)))
            {
                _isBound = true;
                Bind();
            }
        }
    }

    public TController Controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = CreateController();
                if (_controller != null)
                {
                    _controller.Model = _model;
                }
            }

            return _controller;
        }
        set
        {
            _controller = value;
            if (_controller != null)
            {
                _controller.Model = _model;
            }
        }
    }

    protected virtual void Awake()
    {
        _awake = true;
    }

    protected virtual void Start()
    {
        _started = true;
        if (_model != null && !_isBound)
        {
            _isBound = true;
            Bind();
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
        if (_isBound)
        {
            _isBound = false;
            Unbind();
        }

        if (onDestroy != null)
        {
            onDestroy();
        }
    }

    /// <summary>
    /// Called when a model is set; Model is not null here.
    /// </summary>
    protected virtual void Bind()
    {
    }

    /// <summary>
    /// Called before the model is replaced and when the view is destroyed.
    /// </summary>
    protected virtual void Unbind()
    {
    }

    private static TController CreateController()
    {
        Type type = typeof(TController);
        if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
        {
            return null;
        }

        return (TController)Activator.CreateInstance(type);
    }
}
