/*
 * On Awake, instantiates each listed prefab that has a game object as a child of this object,
 * passing the entry's worldPositionStays flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour
{
    [SerializeField]
    private List<Prefab> prefabs;

    private void Awake()
    {
        foreach (var prefab in prefabs)
        {            
            if (prefab.gameObject != null)
                Instantiate(prefab.gameObject, transform, prefab.worldPositionStays);
        }
    }
}
