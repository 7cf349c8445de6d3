/*
 * Serializable world definition: a name and its array of level layouts.
 */
using UnityEngine;

[System.Serializable]
public struct WorldStructure
{
    public string name;
    public LevelStructure[] levelStructure;
}
