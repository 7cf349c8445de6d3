using UnityEngine;

/// <summary>
/// Serializable plain data, edited in the Inspector as part of WorldInfo.
/// </summary>
[System.Serializable]
public class LevelInfo  {

    // At which child gameobject is the puzzle held?
    public int pathIndex;

    // The name of the scene (not seen by player)
    public string levelName;

}
