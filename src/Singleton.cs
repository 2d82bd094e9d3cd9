using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance of T per application. Instance gives the living instance: the one already made,
/// else one found among the loaded objects, else a new one on a GameObject of its own, which
/// belongs to the scene like every other object. While the application is shutting down, Instance gives null for a type
/// whose instance is gone, so objects destroyed at shutdown do not bring singletons back.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    // The singletons that heard OnApplicationQuit; the application is shutting down while one of
    // them lives. Kept on one constructed type, so that every singleton type shares it.
    private static readonly List<MonoBehaviour> _quitWitnesses = new List<MonoBehaviour>();

    public static T Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            if (IsShuttingDown())
            {
                return null;
            }

            _instance = FindObjectOfType<T>();
            if (_instance != null)
            {
                return _instance;
            }

            // Made inactive, so the instance is known before its Awake runs: an Awake that asks
            // for Instance gets this one instead of making another.
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            _instance = go.AddComponent<T>();
            go.SetActive(true);

            return _instance;
        }
    }

    /// <summary>
    /// Subclasses overriding this must call base.OnDestroy().
    /// </summary>
    public virtual void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
        {
            _instance = null;
        }
    }

    private void OnApplicationQuit()
    {
        Singleton<MonoBehaviour>._quitWitnesses.Add(this);
    }

    private static bool IsShuttingDown()
    {
        List<MonoBehaviour> witnesses = Singleton<MonoBehaviour>._quitWitnesses;
        witnesses.RemoveAll(witness => witness == null);
        return witnesses.Count > 0;
    }
}
