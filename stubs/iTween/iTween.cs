// Stand-in for the iTween tweening library's iTween component and its path helpers.
// PointOnPath is a Catmull-Rom curve through every node, the two ends extended by mirroring
// their neighbours. The component moves its object along a path over `time` seconds of scaled
// time (so Time.timeScale 0 halts it) while it is enabled and isRunning; at the end it stays
// on the path's last point, sends its "oncomplete" message (to its oncompletetarget, else its own
// object) and removes itself, as the library does. iTweenEvent is what adds and starts one.
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>Seconds the move along the path takes.</summary>
	public float time;
	/// <summary>True while moving; set it to false to halt the move where it is.</summary>
	public bool isRunning;

	const float LookAhead = 0.01f;

	internal Vector3[] path;
	internal float delay;
	internal bool orientToPath;
	internal Transform lookTarget;
	internal Vector3? lookPoint;
	internal string onComplete;
	internal GameObject onCompleteTarget;
	float elapsed;

	/// <summary>The point at `percent` (0 to 1, clamped) of the smooth curve through the nodes.</summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length == 1)
			return path[0];
		int n = path.Length;
		percent = Mathf.Clamp01(percent);
		int sections = n - 1;
		int section = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - section;
		Vector3 a = section == 0 ? path[0] + (path[0] - path[1]) : path[section - 1];
		Vector3 b = path[section];
		Vector3 c = path[section + 1];
		Vector3 d = section + 2 < n ? path[section + 2] : path[n - 1] + (path[n - 1] - path[n - 2]);
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
			+ (2f * a - 5f * b + 4f * c - d) * (u * u)
			+ (-a + c) * u
			+ 2f * b);
	}

	/// <summary>Places the object at `percent` of the curve through the path's nodes.</summary>
	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		PutOnPath(target.transform, path, percent);
	}

	public static void PutOnPath(Transform target, Vector3[] path, float percent)
	{
		target.position = PointOnPath(path, percent);
	}

	internal void Begin()
	{
		elapsed = 0;
		isRunning = true;
		if (delay <= 0)
			Step();
	}

	void Update()
	{
		if (!isRunning)
			return;
		elapsed += Time.deltaTime;
		if (elapsed >= delay)
			Step();
	}

	void Step()
	{
		float percent = time > 0 ? (elapsed - delay) / time : 1;
		if (percent >= 1)
		{
			percent = 1;
			isRunning = false;
		}
		PutOnPath(transform, path, percent);
		if (lookTarget)
			transform.LookAt(lookTarget);
		else if (lookPoint.HasValue)
			transform.LookAt(lookPoint.Value);
		else if (orientToPath && percent < 1)
			transform.LookAt(PointOnPath(path, percent + LookAhead));
		if (isRunning)
			return;
		if (onComplete != null)
			(onCompleteTarget ? onCompleteTarget : gameObject).SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
}
