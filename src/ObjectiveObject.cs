using UnityEngine;

/// <summary>
/// One objective as a shared asset: GameManager.objectiveList holds them all, and each level's
/// Objectives lists the ones it uses, read through objectiveInfo (its ID and text prefabs).
/// </summary>
public class ObjectiveObject : ScriptableObject
{
	public ObjectiveInfo objectiveInfo;
}
