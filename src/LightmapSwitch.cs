using UnityEngine;

/// <summary>
/// Sits on LevelMaster's first child and holds the level's baked lightmaps for day and for night.
/// LevelMaster picks one set by the path it runs.
/// </summary>
public class LightmapSwitch : MonoBehaviour
{
	public Texture2D[] dayColor;
	public Texture2D[] dayDir;
	public Texture2D[] nightColor;
	public Texture2D[] nightDir;

	public void SetToDay()
	{
		LightmapSettings.lightmaps = BuildLightmaps(dayColor, dayDir);
	}

	public void SetToNight()
	{
		LightmapSettings.lightmaps = BuildLightmaps(nightColor, nightDir);
	}

	/// <summary>
	/// One LightmapData per colour map, with its directional map when the set has one.
	/// </summary>
	LightmapData[] BuildLightmaps(Texture2D[] color, Texture2D[] dir)
	{
		LightmapData[] lightmaps = new LightmapData[color.Length];
		for(int i = 0; i < color.Length; i++)
		{
			lightmaps[i] = new LightmapData();
			lightmaps[i].lightmapColor = color[i];
			if(i < dir.Length)
				lightmaps[i].lightmapDir = dir[i];
		}
		return lightmaps;
	}
}
