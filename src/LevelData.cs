/*
 * Serializable per-level record: world and level IDs, star values and score.
 */
using UnityEngine;

[System.Serializable]
public struct LevelData
{
    public int worldID;
    public int levelID;
    public int[] stars;
    public int score;
}
