// The first scene, "LoadingScene": the GameManager object as the scripts find it, and GlobalAudio.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace Example
{
	public static partial class Scenes
	{
		public const int Languages = 2;
		public const int W1Levels = 14, W2Levels = 10, Skins = 4;
		/// <summary>The level scene's name, as worldInfo names it for every level.</summary>
		public const string Level = "Game";
		/// <summary>World 1's first two levels: the level scene with the tutorial.</summary>
		public const string Tutorial = "Tutorial";
		/// <summary>The paths of the level scene, "New Path 1" and on.</summary>
		public const int Paths = 3;

		static void LoadingScene()
		{
			GameManager gm = GameManagerObject();
			GlobalAudio();
			LoadingSceneContent(gm);
		}

		// Filled by the content download's part of this scene.
		static partial void LoadingSceneContent(GameManager gm);
		// Assets that the menu and level parts hand to GameManager.
		static partial void MenuAssets(GameManager gm);
		static partial void LevelAssets(GameManager gm);

		static GameManager GameManagerObject()
		{
			var root = new GameObject("GameManager");
			GameManager gm = root.AddComponent<GameManager>();
			root.AddComponent<TimeKeeper>();
			SoundManager sm = root.AddComponent<SoundManager>();
			var loader = new GameObject("FileLoader");
			loader.transform.SetParent(root.transform);
			loader.AddComponent<MasterLoader>();
			var services = new GameObject("Services");
			services.transform.SetParent(root.transform);
			AdManager ads = services.AddComponent<AdManager>();
			ads.useTestAds = true;
			services.AddComponent<FirebaseManager>();

			gm.Version = "0.9.3";
			gm.BuildVersion = 93;
			gm.isDebugBuild = Debug.isDebugBuild;
			gm.totalWorlds = 2;
			gm.totalW1Levels = W1Levels;
			gm.totalW2Levels = W2Levels;
			gm.totalRunes = 4;
			gm.totalTrymSkins = Skins;
			gm.totalFreiaSkins = Skins;
			gm.upgradeStages = new int[4];
			gm.w1WarningPromptsSeen = new int[W1Levels];
			gm.w2WarningPromptsSeen = new int[W2Levels];
			gm.worldInfo = new[] { World("World 1", W1Levels), World("World 2", W2Levels) };
			gm.mixer = Mixer();
			sm.audioChannels = gm.mixer.groups;
			gm.InitMenuPrefabs = Enumerable.Range(0, Languages).Select(LoadingContent.InitMenu).ToArray();
			MenuAssets(gm);
			LevelAssets(gm);
			return gm;
		}

		static WorldInfo World(string name, int levels)
		{
			var w = new WorldInfo { name = name, levelInfo = new LevelInfo[levels] };
			for (int i = 0; i < levels; i++)
				w.levelInfo[i] = new LevelInfo { pathIndex = i % Paths, levelName = name == "World 1" && i < 2 ? Tutorial : Level };
			return w;
		}

		/// <summary>The mixer with its groups in channel order: Master, FX, Music, Ambient.</summary>
		static AudioMixer Mixer()
		{
			var mixer = new AudioMixer { name = "Mixer" };
			mixer.groups = new[] { "Master", "FX", "Music", "Ambient" }.Select(n => new AudioMixerGroup { name = n, audioMixer = mixer }).ToArray();
			return mixer;
		}

		/// <summary>Every scene's "GlobalAudio" with its FX, Music and Ambient children.</summary>
		public static Transform GlobalAudio()
		{
			var audio = new GameObject("GlobalAudio");
			foreach (string channel in new[] { "FX", "Music", "Ambient" })
				new GameObject(channel).transform.SetParent(audio.transform);
			return audio.transform;
		}

		/// <summary>A child object under a parent, found by the scripts by its name.</summary>
		public static GameObject Child(Transform parent, string name, params System.Type[] components)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			foreach (System.Type t in components) go.AddComponent(t);
			return go;
		}

		/// <summary>Blank placeholder art and sound.</summary>
		public static AudioClip Clip(string name, float seconds = 1f) { return new AudioClip { name = name, length = seconds }; }
		public static Sprite Sprite(string name) { return new Sprite { name = name }; }
	}
}
