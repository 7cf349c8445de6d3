// Stand-in for the iTween library's iTweenPath component: a named list of path nodes. An enabled
// path puts itself in the static `paths` table under its pathName (unless a live path already
// holds that name), on OnEnable and again on Start, so a host that sets pathName and nodes
// after AddComponent is registered before the first frame's Update.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	/// <summary>The node count the scene stores beside the nodes (the path's inspector sizes the list by it).</summary>
	public int nodeCount;

	void OnEnable()
	{
		Register();
	}

	void Start()
	{
		Register();
	}

	void Register()
	{
		if (string.IsNullOrEmpty(pathName))
			return;
		if (!paths.TryGetValue(pathName, out iTweenPath held) || held == null)
			paths[pathName] = this;
	}

	/// <summary>A copy of the named path's nodes; null (with an error logged) when no path has the name.</summary>
	public static Vector3[] GetPath(string requestedName)
	{
		if (requestedName != null && paths.TryGetValue(requestedName, out iTweenPath path) && path != null)
			return path.nodes.ToArray();
		Debug.LogError("No path named " + requestedName + " is registered.");
		return null;
	}
}
