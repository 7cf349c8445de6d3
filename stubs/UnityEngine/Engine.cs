// Stand-in for the game engine's player loop: the one static entry (Engine.Frame) that a host (the
// example, the tests) calls to run frames. It keeps the scene's objects, calls Awake, OnEnable, Start,
// FixedUpdate, Update and LateUpdate, runs coroutines, sends trigger messages, answers scene searches
// on the thread that runs the frames only,
// destroys objects at the end of the frame and loads scenes through the builders the host registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Object> endOfFrameDestroys = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static bool building;
		static readonly List<GameObject> builtDuringLoad = new List<GameObject>();
		static System.Threading.Thread mainThread;

		/// <summary>The engine's scene API answers only the thread that runs the frames.</summary>
		internal static void MainThreadOnly(string api)
		{
			// Until the first Frame call no main thread is recorded, so every thread passes this
			// check; Unity always knows its main thread and refuses other threads from the start.
			if (mainThread != null && System.Threading.Thread.CurrentThread != mainThread)
				throw new InvalidOperationException(api + " can only be called from the main thread.");
		}

		/// <summary>Forgets every object, scene, pref change in memory and the clock (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) Forget(go);
			roots.Clear(); endOfFrameDestroys.Clear(); timedDestroys.Clear(); running.Clear(); builtDuringLoad.Clear();
			building = false;
			SceneManager.ResetState();
			Time.ResetState();
			Input.ResetState();
			Physics.ResetState();
			Application.isQuitting = false;
		}

		static void Forget(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) Forget(child.gameObject);
		}

		/// <summary>Makes an object that lives outside the scene (a prefab or asset): never found, never updated.</summary>
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name);
			MarkAsset(go);
			return go;
		}

		/// <summary>Runs one frame of dt real seconds.</summary>
		public static void Frame(float dt = 1f / 60f)
		{
			mainThread = System.Threading.Thread.CurrentThread;
			Time.Advance(dt);
			Input.BeginFrame();
			// What is made during the frame starts and updates from the next one.
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour b in behaviours)
				if (b.live && !b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
			// FixedUpdate and Physics.Step run exactly once in each frame whose timeScale is above
			// zero, whatever dt is, unlike Unity, which runs them zero or more times per frame to
			// keep pace with its fixed timestep.
			if (Time.timeScale > 0f)
			{
				foreach (MonoBehaviour b in behaviours) if (b.live && b.started) Call(b, "FixedUpdate");
				Physics.Step();
			}
			foreach (MonoBehaviour b in behaviours) if (b.live && b.started) Call(b, "Update");
			ResumeCoroutines(false);
			foreach (MonoBehaviour b in behaviours) if (b.live && b.started) Call(b, "LateUpdate");
			ResumeCoroutines(true);
			EndOfFrame();
		}
		public static void Frames(int count, float dt = 1f / 60f) { for (int i = 0; i < count; i++) Frame(dt); }
		/// <summary>Runs frames for the given real seconds.</summary>
		public static void Run(float seconds, float dt = 1f / 60f) { for (float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt); }

		internal static void EndOfFrame()
		{
			foreach (var pair in timedDestroys.ToArray())
				if (Time.time >= pair.Value) { timedDestroys.Remove(pair); DestroyAtEndOfFrame(pair.Key); }
			FlushDestroys();
			if (SceneManager.RunPendingLoad()) FlushDestroys();
		}

		// Destroys what was asked for this frame (and what that destroyed in turn); run again after a scene
		// load, so what a new scene's Awake destroyed is gone before any Start.
		static void FlushDestroys()
		{
			while (endOfFrameDestroys.Count > 0)
			{
				Object[] batch = endOfFrameDestroys.ToArray();
				endOfFrameDestroys.Clear();
				foreach (Object o in batch) if (!o.destroyed) DestroyNow(o);
			}
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects()) list.AddRange(go.components.OfType<MonoBehaviour>());
			return list;
		}

		internal static void AddRoot(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }
		internal static IEnumerable<GameObject> Roots() { return roots.ToArray(); }
		internal static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			roots.Remove(go);
			foreach (Transform c in go.transform.children) MarkAsset(c.gameObject);
		}

		/// <summary>Active objects of the loaded scenes, depth first in hierarchy order.</summary>
		internal static List<GameObject> LiveObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) AddLive(root, list);
			return list;
		}
		static void AddLive(GameObject go, List<GameObject> list)
		{
			if (go.destroyed || !go.activeSelf) return;
			list.Add(go);
			foreach (Transform c in go.transform.children.ToArray()) AddLive(c.gameObject, list);
		}

		// Brings the life cycle of a hierarchy up to date: Awake once active, OnEnable/OnDisable as the
		// behaviour's enabled state and the object's active state change.
		internal static void Wake(GameObject go)
		{
			if (go == null || go.isAsset) return;
			if (building) { if (!builtDuringLoad.Contains(go)) builtDuringLoad.Add(go); return; }
			bool active = go.activeInHierarchy;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.destroyed) continue;
				if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
				bool shouldLive = active && b.enabled && !b.destroyed && go.activeInHierarchy;
				if (shouldLive && !b.live) { b.live = true; Call(b, "OnEnable"); }
				else if (!shouldLive && b.live) { b.live = false; Call(b, "OnDisable"); }
			}
			if (!active)
				foreach (Coroutine c in running.ToArray()) if (c.owner.gameObject == go) c.Stop();
			foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
		}

		internal static void DestroyAtEndOfFrame(Object obj) { if (!endOfFrameDestroys.Contains(obj)) endOfFrameDestroys.Add(obj); }
		internal static void DestroyLater(Object obj, float at) { timedDestroys.Add(new KeyValuePair<Object, float>(obj, at)); }
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is Transform t) obj = t.gameObject;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.live) { b.live = false; Call(b, "OnDisable"); }
				foreach (Coroutine co in b.coroutines.ToArray()) co.Stop();
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		internal static void BeginBuild() { building = true; builtDuringLoad.Clear(); }
		internal static void EndBuild()
		{
			building = false;
			foreach (GameObject go in roots.ToArray()) if (!go.keepOnLoad) Wake(go);
			foreach (GameObject go in builtDuringLoad.ToArray()) Wake(go);
			builtDuringLoad.Clear();
		}
		internal static void UnloadScene()
		{
			foreach (GameObject go in roots.ToArray()) if (!go.keepOnLoad) DestroyNow(go);
			foreach (Coroutine c in running.ToArray()) if (!c.owner) running.Remove(c);
		}

		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			methodCache[key] = m;
			return m;
		}

		static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null) return;
			object result = Invoke(m, b, null);
			if (result is IEnumerator routine) b.StartCoroutine(routine);
		}

		/// <summary>Calls a method by name with no argument or with the given one, as messages do.</summary>
		internal static bool CallByName(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = null;
			if (value != null)
			{
				m = FindMethod(b.GetType(), name, 1);
				if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
			}
			if (m == null) m = FindMethod(b.GetType(), name, 0);
			if (m == null) return false;
			object result = Invoke(m, b, m.GetParameters().Length == 1 ? new[] { value } : null);
			if (result is IEnumerator routine) b.StartCoroutine(routine);
			return true;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			// As the engine does: an exception in a script is logged and the frame goes on.
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				// Starting a coroutine on an inactive object gives back a Coroutine already marked
				// done in this stub; Unity logs the same error but returns null.
				return new Coroutine(owner, routine) { done = true };
			}
			var c = new Coroutine(owner, routine);
			owner.coroutines.Add(c);
			running.Add(c);
			c.Step();
			return c;
		}
		internal static void Finished(Coroutine c) { running.Remove(c); c.owner.coroutines.Remove(c); }

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.Ready(endOfFrame)) c.Step();
		}
	}

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool finished;
		public virtual bool isDone { get { return finished; } }
		public bool allowSceneActivation = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waitingOn;
		float resumeAt;
		int yieldFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
		internal void Stop() { done = true; Engine.Finished(this); }

		internal bool Ready(bool endOfFrame)
		{
			if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return false; }
			if (waitingOn is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (waitingOn)
			{
				case WaitForSeconds _: return Time.time >= resumeAt;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return Time.frameCount > yieldFrame;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingOn = current;
				yieldFrame = Time.frameCount;
				if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				if (current is Coroutine c && c.done) continue;
				return;
			}
		}
	}
}
