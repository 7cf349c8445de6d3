// Stand-in for the game engine's time, scene loading, preferences, logging, application, screen and
// input. What a device would report (platform, network, paths, keys, mouse, touches) is set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// Real time here is the sum of the frame steps the host passes in, not the wall clock
			// that Unity reports.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
		internal static void ResetState() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f; timeScale = 1f; frameCount = 0; }
	}

}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public string name { get; internal set; }
	}
	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
		static Scene active;
		static string pending;
		static AsyncOperation pendingOperation;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>For the host: a scene of the build, in build order, and the code that fills it.</summary>
		public static void Register(string name, Action build) { builders.RemoveAll(b => b.Key == name); builders.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static void ResetState() { active = default(Scene); pending = null; pendingOperation = null; sceneLoaded = null; }

		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!builders.Any(b => b.Key == sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			pending = sceneName;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		/// <summary>For the host: loads a scene at once, as the engine does with the first scene or the editor's Play.</summary>
		public static void Boot(string sceneName) { LoadSceneAsync(sceneName); Engine.EndOfFrame(); }

		internal static bool RunPendingLoad()
		{
			if (pending == null || !pendingOperation.allowSceneActivation) return false;
			string name = pending;
			AsyncOperation op = pendingOperation;
			pending = null;
			Engine.UnloadScene();
			int index = builders.FindIndex(b => b.Key == name);
			active = new Scene { name = name };
			Time.timeSinceLevelLoad = 0f;
			Debug.Log("[scene] " + name + " loaded");
			Engine.BeginBuild();
			try { builders[index].Value(); }
			finally { Engine.EndBuild(); }
			op.finished = true;
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
				{
					try { handler(active, LoadSceneMode.Single); }
					catch (Exception e) { Debug.LogException(e); }
				}
			return true;
		}
	}
}

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		/// <summary>The file the prefs are kept in; the host may point it elsewhere.</summary>
		public static string FilePath;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				string path = FilePath ?? Path.Combine(Application.persistentDataPath, "prefs.txt");
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}
		/// <summary>For the host: read the file again (a new start).</summary>
		public static void Reload() { values = null; }

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
		/// <summary>
		/// Each set writes the whole file at once; Unity keeps changes in memory until Save is
		/// called or the player quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }
		public static void Save()
		{
			string path = FilePath ?? Path.Combine(Application.persistentDataPath, "prefs.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public enum LogType { Error, Log }

	public static class Debug
	{
		public static bool isDebugBuild;
		/// <summary>For the host: where log lines go (the console unless set).</summary>
		public static Action<LogType, string> Output = (type, text) => Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		public static readonly List<string> Errors = new List<string>();

		public static void Log(object message) { Output(LogType.Log, message?.ToString() ?? "Null"); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogError(object message) { Errors.Add(message?.ToString()); Output(LogType.Error, message?.ToString()); }
		public static void LogException(Exception exception) { LogError(exception.ToString()); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		static string persistentPath = Path.Combine(Path.GetTempPath(), "runner-game", "persistent");
		static string dataFolder = Path.Combine(Path.GetTempPath(), "runner-game", "data");
		/// <summary>Set by the host; the folder exists whenever it is read, as on a device.</summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(persistentPath); return persistentPath; } set { persistentPath = value; } }
		public static string dataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } set { dataFolder = value; } }
		public static int targetFrameRate = -1;
		public static bool isQuitting { get; internal set; }

		/// <summary>
		/// Quit only sets the flag and logs a line; Unity ends the player.
		/// </summary>
		public static void Quit() { isQuitting = true; Debug.Log("[application] quit"); }
		/// <summary>No renderer here: writes a blank placeholder image at the path.</summary>
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(filename));
			File.WriteAllBytes(filename, new byte[0]);
			Debug.Log("[screenshot] " + filename);
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// These are plain settable fields with a fixed start size, not values read from a display
		/// as in Unity.
		/// </summary>
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class Handheld
	{
		public static int vibrations;
		/// <summary>
		/// Counts the calls instead of vibrating a device.
		/// </summary>
		public static void Vibrate() { vibrations++; }
	}

	public class TouchScreenKeyboard
	{
		public static bool visible;
	}

	public static class Resources
	{
		/// <summary>
		/// Unloads nothing; the operation comes back already finished.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { finished = true }; }
	}

	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Keys, mouse buttons and touches as the host presses them; a press shows as "Down" for one frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> queuedDown = new HashSet<KeyCode>(), queuedUp = new HashSet<KeyCode>();
		static Touch[] queuedTouches = new Touch[0];
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		/// <summary>For the host: press or release a key (or mouse button as Mouse0..2) before the next frame.</summary>
		public static void Press(KeyCode key) { queuedDown.Add(key); }
		public static void Release(KeyCode key) { queuedUp.Add(key); }
		/// <summary>For the host: the touches the next frame sees.</summary>
		public static void SetTouches(params Touch[] next) { queuedTouches = next; }

		internal static void BeginFrame()
		{
			down.Clear();
			foreach (KeyCode k in queuedDown) { if (held.Add(k)) down.Add(k); }
			foreach (KeyCode k in queuedUp) held.Remove(k);
			queuedDown.Clear(); queuedUp.Clear();
			touches = queuedTouches;
			queuedTouches = new Touch[0];
		}
		internal static void ResetState() { held.Clear(); down.Clear(); queuedDown.Clear(); queuedUp.Clear(); touches = queuedTouches = new Touch[0]; }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
	}
}
