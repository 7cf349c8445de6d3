/*
 * Serializable pairing of an objective ID with an array of text prefabs.
 */
using UnityEngine;

[System.Serializable]
public struct ObjectiveInfo
{
    public int ID;
    public GameObject[] textPF;
}
