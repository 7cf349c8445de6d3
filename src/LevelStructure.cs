/*
 * Serializable level layout: an array of lanes, each holding a row of int cell codes whose
 * meanings the tooltip lists, with 0 as empty.
 */
using UnityEngine;

[System.Serializable]
public struct LevelStructure
{
    [Tooltip("0 - Empty\r\n1 - Berry\r\n2 - Melon\r\n3 - Tail\r\n4 - Amulet of Protection\r\n5 - Score Multiplier\r\n6 - Time Slow\r\n7 - Magnet\r\n8 - Spikes\r\n9 - Wall\r\n10 - Pitfall\r\n11 - Sunray\r\n12 - Rock\r\n13 - Troll")]public LaneStructure[] laneStructure;
}
[System.Serializable]
public struct LaneStructure
{
    public int[] row;
}
