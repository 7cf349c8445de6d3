/*
 * Serializable named array of GameObjects; PrefabContainer holds these sets.
 */
using UnityEngine;

[System.Serializable]
public struct AssetSet
{
    public string name;
    public GameObject[] objects;
}
