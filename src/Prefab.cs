/*
 * A serializable pair of a prefab object and the worldPositionStays flag used when parenting it.
 */
using UnityEngine;

[System.Serializable]
public struct Prefab
{
    public GameObject gameObject;
    public bool worldPositionStays;
}
