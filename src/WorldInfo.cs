using UnityEngine;

/// <summary>
/// Serializable so that worlds and their levels can be edited in the Inspector.
/// </summary>
[System.Serializable]
public class WorldInfo  {

    // Your name for the world (not seen by player)
    public string name;

    // All the level information - must match parent gameobject path indexes when parsed until level data is created automatically
    public LevelInfo[] levelInfo;
}
