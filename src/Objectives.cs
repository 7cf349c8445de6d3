/*
 * Serializable objective state: objective objects and IDs, plus int and float arrays of dynamic
 * values and their progress.
 */
using UnityEngine;

[System.Serializable]
public struct Objectives
{
    public ObjectiveObject[] objectives;
    public int[] objectiveIDs;
    public int[] objectiveDynamicInts;
    public int[] objectiveDynamicIntProgress;
    public float[] objectiveDynamicFloats;
    public float[] objectiveDynamicFloatProgress;
}
