/*
 * Keeps one persistent game controller that holds the player's progress, currency, skins, ad
 * counters and unlock flags, and writes them to a binary save file. Awake makes the first instance
 * the shared Master and hooks scene loads. On each scene load, OnNewLevelLoaded has the child
 * MasterLoader load the save, collects component references, checks the ad reset time and creates
 * the scene's menu or in-game interface. OnLevelComplete records a finished level, unlocks the
 * next one and raises the saveGame flag. Update acts on that flag by serializing everything to
 * master.dat and asking the FirebaseManager to upload it.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{	
	/// <summary>
	/// Set by the first instance to wake. Any later copy destroys itself, so code elsewhere can
	/// reach shared state through GameManager.Master.
	/// </summary>
	public static GameManager Master;

	public string Version;
	public int BuildVersion;
	public string[] VersionHistory;
	public int[] BuildVersionHistory;
	public bool isDebugBuild;

	public int totalWorlds;
	public int totalW1Levels;
	public int totalW2Levels;
	public int totalRunes;

	public LevelData[] w1LevelData;
	public LevelData[] dw1LevelData;
	public LevelData[] w2LevelData;
	public LevelData[] dw2LevelData;
	public WorldInfo[] worldInfo;
	public ObjectiveObject[] objectiveList;

	public GameObject[] MainMenuPrefabs;
	public GameObject[] GlobalInterfacePrefabs;
	public GameObject[] InitMenuPrefabs;

	public GameObject buttonBouncePrefab;

	/// <summary>
	/// In every lock-state array, 1 marks an unlocked entry and 0 a locked one, indexed by world or
	/// level. The matching NewUnlock arrays flag entries unlocked since the last completion.
	/// </summary>
	public int[] worldLockState;
	public int[] worldNewUnlock;
	public int[] w1LevelLockState;
	public int[] w1LevelNewUnlock;
	public int[] dw1LevelLockState;
	public int[] dw1LevelNewUnlock;
	public int[] w2LevelLockState;
	public int[] w2LevelNewUnlock;
	public int[] dw2LevelLockState;
	public int[] dw2LevelNewUnlock;

	public int currentWorld;
	public int currentLevel;
	public int currentPath;

	public int currentCharacter;

	public int[] unlockedTrymSkins;
	public int[] unlockedFreiaSkins;
	public int[] runeInventory;
	public int[] upgradeStages;
	public int[] w1WarningPromptsSeen;
	public int[] w2WarningPromptsSeen;

	public int berries;
	public int totalTrymSkins;
	public int totalFreiaSkins;
	public int currentTrymSkin;
	public int currentFreiaSkin;

	public int adsWatchedToday;
	public int isAccountLocked;

	public DateTime adResetTime;
	public DateTime signUpPromptResetTime;
	public DateTime ratingPromptResetTime;

	public AudioMixer mixer;


	[HideInInspector]
	public AdManager adManager;
	[HideInInspector]
	public GlobalInterface globalInterface;
	[HideInInspector]
	public MainMenu mainMenu;


	[HideInInspector]
	public TimeKeeper timeKeeper;
	[HideInInspector]
	public SoundManager soundManager;
	[HideInInspector]
	public MasterLoader masterLoader;

	[HideInInspector]
	public TimeVariables GlobalTime;
	[HideInInspector]
	public FirebaseManager csm;


	public bool didIntro;
	public bool cleanCacheOnStart;
	public bool attemptSignUpPrompt;
	public MasterRawData rawData;
	/// <summary>
	/// Read once per frame by Update. Several changes in the same frame therefore produce a single
	/// file write and upload.
	/// </summary>
	public bool saveGame;

	/// <summary>
	/// Picks the build label by active scene name and returns early in the loading scene. In any
	/// other scene BuildText stays null and nothing is shown.
	/// </summary>
	void BuildTypeParameters()
	{
		Text BuildText = null;
		if(SceneManager.GetActiveScene().name == "MainMenu")
			BuildText = FindObjectOfType<Settings>().transform.Find("BuildType").GetComponent<Text>();
		else if(SceneManager.GetActiveScene().name == "LoadingScene")
			return;
		else if(SceneManager.GetActiveScene().name == "Game")
			BuildText = FindObjectOfType<GlobalInterface>().transform.Find("PauseMenu/BuildType").GetComponent<Text>();

		if(BuildText != null)
		{
			BuildText.enabled = true;
			BuildText.text = "Beta " + Version;
		}
	}

	/// <summary>
	/// The first instance survives scene changes and subscribes to sceneLoaded only once. A
	/// duplicate, such as one placed in a scene that is loaded again, is destroyed, so the handler
	/// never runs twice per load.
	/// </summary>
	void Awake()
	{
		if(!Master)
		{
			Master = this;
			DontDestroyOnLoad(gameObject);
			SceneManager.sceneLoaded += OnNewLevelLoaded;
		}
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Replaces arrays that are empty, or for skins of the wrong length, with fresh ones sized from
	/// the totals. For example, with totalTrymSkins at 5 and a stored array of length 3, a new
	/// array of 5 is made with only index 0 set to 1.
	/// </summary>
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;

		#region Fix Arrays and variables just in case
		if(runeInventory.Length == 0)
			runeInventory = new int[4];

		if(unlockedTrymSkins.Length != totalTrymSkins)
		{
			unlockedTrymSkins = new int[totalTrymSkins];
			unlockedTrymSkins[0] = 1;
		}
		if(unlockedFreiaSkins.Length != totalFreiaSkins)
		{
			unlockedFreiaSkins = new int[totalFreiaSkins];
			unlockedFreiaSkins[0] = 1;
		}
		if(worldLockState.Length == 0)
		{
			worldLockState = new int[totalWorlds];
			worldNewUnlock = new int[totalWorlds];
		}
		if(w1LevelLockState.Length == 0)
		{
			w1LevelLockState = new int[totalW1Levels];
			w1LevelNewUnlock = new int[totalW1Levels];
		}
		if(dw1LevelLockState.Length == 0)
		{
			dw1LevelLockState = new int[totalW1Levels];
			dw1LevelNewUnlock = new int[totalW1Levels];
		}
		if(w2LevelLockState.Length == 0)
		{
			w2LevelLockState = new int[totalW2Levels];
			w2LevelNewUnlock = new int[totalW2Levels];
		}
		if(dw2LevelLockState.Length == 0)
		{
			dw2LevelLockState = new int[totalW2Levels];
			dw2LevelNewUnlock = new int[totalW2Levels];
		}
		if(w1LevelData.Length == 0)
		{
			w1LevelData = new LevelData[totalW1Levels];
			for(int i = 0; i < totalW1Levels; i++)
			{
				w1LevelData[i].stars = new int[3];
			}
		}
		if(w2LevelData.Length == 0)
		{
			w2LevelData = new LevelData[totalW2Levels];
			for(int i = 0; i < totalW2Levels; i++)
			{
				w2LevelData[i].stars = new int[3];
			}
		}

		if(dw2LevelData.Length == 0)
		{
			dw2LevelData = new LevelData[totalW2Levels];
			for(int i = 0; i < totalW2Levels; i++)
			{
				dw2LevelData[i].stars = new int[3];
			}
		}
		#endregion end fix arrays

		// Applied on every start, after any resizing, so these entries are unlocked whatever the
		// loaded state held.
		worldLockState[0] = 1;
		w1LevelLockState[0] = 1;
		w1LevelLockState[2] = 1;

		if(Master.isDebugBuild)
		{
			UnlockAllLevels();
		}
	}

	void Update()
	{
		// timeKeeper is assigned in GatherSingletonVariables, which runs from the scene-load
		// handler.
		timeKeeper.Stopwatch(GlobalTime);

		if(saveGame)
		{
			SaveMasterFile();
			saveGame = false;
		}

		// The screenshot counter lives in PlayerPrefs, so file numbers keep rising across sessions
		// instead of overwriting earlier shots.
		if(Input.GetKeyDown(KeyCode.Z))
		{
			Application.CaptureScreenshot(Application.dataPath + "/Screenshots/" + "TrollTrail_Screenshot_" + PlayerPrefs.GetInt("ScreenshotIncrement", 0) + ".jpg", 1);
			PlayerPrefs.SetInt("ScreenshotIncrement", PlayerPrefs.GetInt("ScreenshotIncrement", 0) + 1);
		}
	}

	/// <summary>
	/// The object is destroyed only if it is non-null. Unused assets are released in either case.
	/// </summary>
	public void Unload(GameObject objectToDestroy)
	{
		if(objectToDestroy)
			Destroy(objectToDestroy);

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Copies the scene's LevelMaster data into the current level's slot. The NewUnlock array is
	/// rebuilt so that only the newest unlock is flagged. Example: world 0 with currentLevel 3 and
	/// totalW1Levels 14 unlocks index 4 and flags only index 4. Completing the last world-0 level
	/// instead unlocks world 1 and its first level.
	/// </summary>
	public void OnLevelComplete()
	{
		if(currentWorld == 0)
		{
			w1LevelData[currentLevel] = FindObjectOfType<LevelMaster>().data;
			if(currentLevel < (totalW1Levels - 1))
			{
				w1LevelLockState[currentLevel + 1] = 1;
				w1LevelNewUnlock = new int[totalW1Levels];
				w1LevelNewUnlock[currentLevel + 1] = 1;
			}
			else
			{
				worldLockState[currentWorld + 1] = 1;
				w2LevelLockState[0] = 1;
			}
			
			// Stops at the first zero star. Reaching i == 2 means all three stars are nonzero,
			// which unlocks the matching dw level. With stars {1,1,0}, the loop breaks at i == 2
			// before the check.
			for(int i = 0; i < 3; i++)
			{
				if(w1LevelData[currentLevel].stars[i] == 0)
					break;

				if(i == 2)
				{
					dw1LevelLockState[currentLevel] = 1;
					dw1LevelNewUnlock[currentLevel] = 1;
				}
			}
		}
		else
		{
			// The world-1 branch unlocks the next level in the same way, but it has no step that
			// unlocks a further world after its last level.
			w2LevelData[currentLevel] = FindObjectOfType<LevelMaster>().data;
			if(currentLevel < (totalW2Levels -1))
			{
				w2LevelLockState[currentLevel + 1] = 1;
				w2LevelNewUnlock = new int[totalW2Levels];
				w2LevelNewUnlock[currentLevel + 1] = 1;
			}

			for(int i = 0; i < 3; i++)
			{
				if(w2LevelData[currentLevel].stars[i] == 0)
					break;

				if(i == 2)
				{
					dw2LevelLockState[currentLevel] = 1;
					dw2LevelNewUnlock[currentLevel] = 1;
				}
			}
		}

		// The save is left to Update rather than written here.
		saveGame = true;
	}

	/// <summary>
	/// Each call recreates master.dat under persistentDataPath and copies every progress field into
	/// rawData before serializing it. Closing the stream before UploadMasterFile flushes the
	/// written bytes to disk first.
	/// </summary>
	void SaveMasterFile()
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(Application.persistentDataPath + "/master.dat");	

		rawData.buildVersion = BuildVersion;
		rawData.globalSeconds = GlobalTime.seconds;
		rawData.globalMinutes = GlobalTime.minutes;
		rawData.globalHours = GlobalTime.hours;
		rawData.globalDays = GlobalTime.days;
		rawData.globalTime = GlobalTime.time;

		rawData.worldLockState = worldLockState;
		rawData.worldNewUnlock = worldNewUnlock;
		rawData.w1LevelLockState = w1LevelLockState;
		rawData.w1LevelNewUnlock = w1LevelNewUnlock;
		rawData.w2LevelLockState = w2LevelLockState;
		rawData.w2LevelNewUnlock = w2LevelNewUnlock;
		rawData.w1LevelData = w1LevelData;
		rawData.w2LevelData = w2LevelData;
		rawData.dw1LevelLockState = dw1LevelLockState;
		rawData.dw1LevelNewUnlock = dw1LevelNewUnlock;
		rawData.dw2LevelLockState = dw2LevelLockState;
		rawData.dw2LevelNewUnlock = dw2LevelNewUnlock;
		rawData.dw1LevelData = dw1LevelData;
		rawData.dw2LevelData = dw2LevelData;

		rawData.berries = berries;
		rawData.runeInventory = runeInventory;
		rawData.upgradeStages = upgradeStages;


		rawData.currentCharacter = currentCharacter;
		rawData.currentTrymSkin = currentTrymSkin;
		rawData.currentFreiaSkin = currentFreiaSkin;
		rawData.unlockedTrymSkins = unlockedTrymSkins;
		rawData.unlockedFreiaSkins = unlockedFreiaSkins;

		rawData.adsWatchedToday = adsWatchedToday;
		rawData.adResetTime = adResetTime;
		rawData.signUpPromptResetTime = signUpPromptResetTime;

		rawData.username = csm.username;
		// The password stays out of the save, which is also uploaded to the cloud.
		rawData.password = string.Empty;

		rawData.w1WarningPromptsSeen = w1WarningPromptsSeen;
		rawData.w2WarningPromptsSeen = w2WarningPromptsSeen;

		rawData.isAccountLocked = isAccountLocked;

		bf.Serialize(file, rawData);
		file.Close();
		csm.UploadMasterFile();
	}

	/// <summary>
	/// The save is loaded first so that the state is current. GatherSingletonVariables must run
	/// before adManager and soundManager are used, because those fields are only assigned there.
	/// </summary>
	void OnNewLevelLoaded(Scene scene, LoadSceneMode m)
	{
		transform.Find("FileLoader").GetComponent<MasterLoader>().LoadMasterFile(scene, m);
		transform.Find("FileLoader").GetComponent<MasterLoader>().loadingNewScene = false;

		GatherSingletonVariables();
		CheckForVideoAdReset();
		adManager.firstRequest = false;
		soundManager.SetAudioMixerChannels();
		// The loading scene passes on to the scene asked for (GlobalInterface's retry, next level, quit).
		if(scene.name == "LoadingScene" && !string.IsNullOrEmpty(masterLoader.loadSceneName))
			StartCoroutine(masterLoader.LoadNewScene());
		BuildTypeParameters();
	}

	/// <summary>
	/// The gap to the reset time is truncated to whole seconds, and zero or less means the time has
	/// been reached. Example: a reset time 30 seconds ago gives -30, which clears the count and
	/// schedules a save. adResetTime itself is not moved here.
	/// </summary>
	public bool CheckForVideoAdReset()
	{
		if(((int)(adResetTime - DateTime.Now).TotalSeconds) <= 0)
		{
			adsWatchedToday = 0;
			saveGame = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the same test as the ad reset, but only reports the result and changes no state.
	/// </summary>
	public bool CheckForSignUpPromptReset()
	{
		if(((int)(signUpPromptResetTime - DateTime.Now).TotalSeconds) <= 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Relies on child order: child 0 holds MasterLoader, and child 1 holds both AdManager and
	/// FirebaseManager. A game scene is recognised by having a LevelMaster. The interface prefab is
	/// chosen by the LanguageIndex preference, which defaults to 0.
	/// </summary>
	void GatherSingletonVariables()
	{
		timeKeeper = GetComponent<TimeKeeper>();
		soundManager = GetComponent<SoundManager>();
		adManager = transform.GetChild(1).GetComponent<AdManager>();
		masterLoader = transform.GetChild(0).GetComponent<MasterLoader>();
		csm = transform.GetChild(1).GetComponent<FirebaseManager>();

		if(FindObjectOfType<LevelMaster>())
		{
			globalInterface = Instantiate(FindObjectOfType<LevelMaster>().globalInterfacePrefabs[PlayerPrefs.GetInt("LanguageIndex", 0)]).GetComponent<GlobalInterface>();
			// The instantiated canvas renders through the scene's main camera.
			globalInterface.GetComponent<Canvas>().worldCamera = Camera.main;
		}
		else if(SceneManager.GetActiveScene().name == "MainMenu")
		{
			// The scene's own menu comes before its intro.
			didIntro = false;
			mainMenu = Instantiate(GameObject.Find("Level").GetComponent<MainMenuHelper>().mainMenuPrefabs[PlayerPrefs.GetInt("LanguageIndex", 0)]).GetComponent<MainMenu>();
			adManager.InitMainMenu();
		}
	}

	/// <summary>
	/// Only 1 maps to true, so values such as 2 or -1 read as false.
	/// </summary>
	public bool IntToBool(int i)
	{
		if(i == 1)
			return true;

		return false;
	}

	public int BoolToInt(bool b)
	{
		if(b)
			return 1;

		return 0;
	}

	/// <summary>
	/// Sets fixed indices: world-0 levels 1 to 13, world 1, and world-1 levels 0 to 9. The arrays
	/// need at least 14 and 10 entries, and the dw arrays are left unchanged.
	/// </summary>
	public void UnlockAllLevels()
	{
		w1LevelLockState[1] = 1;
		w1LevelLockState[2] = 1;
		w1LevelLockState[3] = 1;
		w1LevelLockState[4] = 1;
		w1LevelLockState[5] = 1;
		w1LevelLockState[6] = 1;
		w1LevelLockState[7] = 1;
		w1LevelLockState[8] = 1;
		w1LevelLockState[9] = 1;
		w1LevelLockState[10] = 1;
		w1LevelLockState[11] = 1;
		w1LevelLockState[12] = 1;
		w1LevelLockState[13] = 1;

		worldLockState[1] = 1;
		w2LevelLockState[0] = 1;
		w2LevelLockState[1] = 1;
		w2LevelLockState[2] = 1;
		w2LevelLockState[3] = 1;
		w2LevelLockState[4] = 1;
		w2LevelLockState[5] = 1;
		w2LevelLockState[6] = 1;
		w2LevelLockState[7] = 1;
		w2LevelLockState[8] = 1;
		w2LevelLockState[9] = 1;
	}
}
