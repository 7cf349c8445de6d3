/*
 * Serializable bundle of debug switches with one int field per feature: the debug mode itself,
 * post-processing effects such as SSAO, bloom and antialiasing, world content groups like trees
 * and rocks, collision, and the timer and FPS displays.
 */
using UnityEngine;

[System.Serializable]
public struct DebugSettingsValues
{
    public int debugEnabled;
    public int postProcessingEnabled;
    public int edgeDetectionEnabled;
    public int treesEnabled;
    public int plantsEnabled;
    public int rocksEnabled;
    public int terrainEnabled;
    public int structuresEnabled;
    public int sunspotsEnabled;
    public int obstaclesEnabled;
    public int ssaoEnabled;
    public int antialiasingEnabled;
    public int bloomEnabled;
    public int colorGradingEnabled;
    public int collisionEnabled;
    public int timeSliderEnabled;
    public int pickupAnimsEnabled;
    public int timerEnabled;
    public int fpsEnabled;
}
