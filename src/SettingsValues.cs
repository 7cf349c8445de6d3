/*
 * Serializable user settings: a quality index, several int toggles and an array of volumes.
 */
using UnityEngine;

[System.Serializable]
public struct SettingsValues
{
    public int qualityIndex;
    public int isLeftHandMode;
    public int isMuted;
    public int tutorialEnabled;
    public int canUseData;
    public float[] volume;
}
