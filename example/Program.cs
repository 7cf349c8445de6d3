// The start: does the engine's part and no more. It registers the game's scenes, loads the first one
// (or the one named, as the editor's Play does), runs frames and prints each enabled text as it changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static class Program
	{
		/// <summary>dotnet run --project example [SceneName] [seconds]</summary>
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : Scenes.First;
			float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 20f;
			Device.Setup(Environment.GetEnvironmentVariable("RUNNER_DATA"));
			Scenes.Register();
			SceneManager.Boot(scene);
			var shown = new Dictionary<object, string>();
			string save = System.IO.Path.Combine(Application.persistentDataPath, "master.dat");
			DateTime saved = default(DateTime);
			for (float t = 0; t < seconds && !Application.isQuitting; t += 0.5f)
			{
				Engine.Run(0.5f);
				foreach (var pair in Device.VisibleTexts())
					if (!shown.TryGetValue(pair.Key, out string old) || old != pair.Value)
					{
						shown[pair.Key] = pair.Value;
						if (pair.Value.Trim().Length > 0)
							Console.WriteLine("[screen] " + Device.PathOf(((Component)pair.Key).transform) + ": " + pair.Value.Replace("\n", " | "));
					}
				if (System.IO.File.Exists(save) && System.IO.File.GetLastWriteTimeUtc(save) != saved)
				{
					saved = System.IO.File.GetLastWriteTimeUtc(save);
					Console.WriteLine("[save] " + Device.Saved(GameManager.Master.rawData));
				}
			}
			Console.WriteLine("[example] stopped in scene " + SceneManager.GetActiveScene().name + " after " + Time.realtimeSinceStartup.ToString("F1", CultureInfo.InvariantCulture) + " s");
			return 0;
		}
	}

	/// <summary>What a device would report, and reading the screen.</summary>
	public static class Device
	{
		/// <summary>Points the game's folders (save file, prefs, downloads, cloud) under one root.</summary>
		public static string Setup(string root)
		{
			root = root ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "runner-example");
			Application.persistentDataPath = System.IO.Path.Combine(root, "persistent");
			Application.dataPath = System.IO.Path.Combine(root, "data");
			// The project's assets hold the folder of the lane files.
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.dataPath, "LanePositions"));
			Application.platform = RuntimePlatform.Android;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.FilePath = null;
			PlayerPrefs.Reload();
			return root;
		}

		public static IEnumerable<KeyValuePair<object, string>> VisibleTexts()
		{
			foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
				if (t.enabled) yield return new KeyValuePair<object, string>(t, t.text ?? "");
			foreach (var t in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
				if (t.enabled) yield return new KeyValuePair<object, string>(t, t.text ?? "");
		}

		/// <summary>What master.dat was last written with (or read back from at the start), in short.</summary>
		public static string Saved(MasterRawData d)
		{
			Func<int[], string> all = a => a == null ? "-" : string.Concat(a);
			return "berries " + d.berries + ", runes " + all(d.runeInventory) + ", upgrades " + all(d.upgradeStages)
				+ ", skins " + all(d.unlockedTrymSkins) + "/" + all(d.unlockedFreiaSkins) + " worn " + d.currentCharacter + ":" + d.currentTrymSkin + "/" + d.currentFreiaSkin
				+ ", worlds " + all(d.worldLockState) + ", w1 " + all(d.w1LevelLockState) + ", w2 " + all(d.w2LevelLockState)
				+ ", w1 level 1 stars " + all(d.w1LevelData[0].stars) + " score " + d.w1LevelData[0].score
				+ ", ads " + d.adsWatchedToday + ", account '" + d.username + "'";
		}

		public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }
	}
}
