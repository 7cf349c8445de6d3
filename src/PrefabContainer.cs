/*
 * Serializable wrapper around an array of named prefab sets (AssetSet).
 */
using UnityEngine;

[System.Serializable]
public struct PrefabContainer
{
    public AssetSet[] prefabs;
}
