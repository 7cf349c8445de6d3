/*
 * Wraps a string array in a serializable class so Unity can store it.
 */
using UnityEngine;

[System.Serializable]
public class StringNxArray {
    public string[] strings;
}
