// Stand-in for the iTween library's iTweenEvent component, for its "move along a path" use.
// When it is enabled (OnEnable, or Start for one that was enabled from the beginning) and
// Values holds a "path", it adds an iTween to its object and starts it, unless the tween it
// started before is still there. Values keys read: "path" (an iTweenPath's pathName, or a
// Vector3[]), "time" (seconds, default 1), "delay" (seconds), "orienttopath" (bool: face along
// the path), "looktarget" (a Transform or a Vector3 to face instead), "oncomplete" (a method name
// sent when the move ends) and "oncompletetarget" (the GameObject it is sent to).
using System.Collections.Generic;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
	public Dictionary<string, object> Values = new Dictionary<string, object>();

	iTween started;

	void OnEnable()
	{
		Play();
	}

	void Start()
	{
		Play();
	}

	/// <summary>Starts the path move now (see the file's head for the Values it reads).</summary>
	public void Play()
	{
		if (started != null || !Values.TryGetValue("path", out object pathValue))
			return;
		Vector3[] path = pathValue as Vector3[] ?? iTweenPath.GetPath(pathValue as string);
		if (path == null || path.Length == 0)
			return;
		started = gameObject.AddComponent<iTween>();
		started.path = path;
		started.time = Values.TryGetValue("time", out object t) ? System.Convert.ToSingle(t) : 1f;
		started.delay = Values.TryGetValue("delay", out object d) ? System.Convert.ToSingle(d) : 0f;
		started.orientToPath = Values.TryGetValue("orienttopath", out object o) && (bool)o;
		if (Values.TryGetValue("looktarget", out object look))
		{
			if (look is Transform lookTransform)
				started.lookTarget = lookTransform;
			else if (look is Vector3 lookVector)
				started.lookPoint = lookVector;
		}
		started.onComplete = Values.TryGetValue("oncomplete", out object done) ? done as string : null;
		started.onCompleteTarget = Values.TryGetValue("oncompletetarget", out object doneTarget) ? doneTarget as GameObject : null;
		started.Begin();
	}
}
