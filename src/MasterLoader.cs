using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits on GameManager's child "FileLoader". Reads master.dat back into GameManager.Master (the
/// reverse of GameManager.SaveMasterFile) and loads the scene named in loadSceneName.
/// </summary>
public class MasterLoader : MonoBehaviour
{
	public bool loadingNewScene;
	public int loadSceneIndex;
	public string loadSceneName;

	/// <summary>
	/// Called at every scene load and after a cloud download. Without a save file the values
	/// already on GameManager stay as they are.
	/// </summary>
	public void LoadMasterFile(Scene scene, LoadSceneMode mode)
	{
		string path = Application.persistentDataPath + "/master.dat";
		if(!File.Exists(path))
			return;

		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Open(path, FileMode.Open);
		MasterRawData rawData = (MasterRawData)bf.Deserialize(file);
		file.Close();

		GameManager gm = GameManager.Master;
		gm.rawData = rawData;

		gm.BuildVersion = rawData.buildVersion;
		// The stopwatch comes back only at the start, before it has counted; at later loads it counts on.
		// Stopwatch counts from secondsF, so the seconds go there too.
		if(gm.GlobalTime.trueTime == 0)
		{
			gm.GlobalTime.seconds = rawData.globalSeconds;
			gm.GlobalTime.secondsF = rawData.globalSeconds;
			gm.GlobalTime.minutes = rawData.globalMinutes;
			gm.GlobalTime.hours = rawData.globalHours;
			gm.GlobalTime.days = rawData.globalDays;
			gm.GlobalTime.time = rawData.globalTime;
		}

		gm.worldLockState = rawData.worldLockState;
		gm.worldNewUnlock = rawData.worldNewUnlock;
		gm.w1LevelLockState = rawData.w1LevelLockState;
		gm.w1LevelNewUnlock = rawData.w1LevelNewUnlock;
		gm.w2LevelLockState = rawData.w2LevelLockState;
		gm.w2LevelNewUnlock = rawData.w2LevelNewUnlock;
		gm.w1LevelData = rawData.w1LevelData;
		gm.w2LevelData = rawData.w2LevelData;
		// A save written before the dark levels were kept holds none; GameManager's own stay.
		if(rawData.dw1LevelLockState != null)
		{
			gm.dw1LevelLockState = rawData.dw1LevelLockState;
			gm.dw1LevelNewUnlock = rawData.dw1LevelNewUnlock;
			gm.dw2LevelLockState = rawData.dw2LevelLockState;
			gm.dw2LevelNewUnlock = rawData.dw2LevelNewUnlock;
			gm.dw1LevelData = rawData.dw1LevelData;
			gm.dw2LevelData = rawData.dw2LevelData;
		}

		gm.berries = rawData.berries;
		gm.runeInventory = rawData.runeInventory;
		gm.upgradeStages = rawData.upgradeStages;

		gm.currentCharacter = rawData.currentCharacter;
		gm.currentTrymSkin = rawData.currentTrymSkin;
		gm.currentFreiaSkin = rawData.currentFreiaSkin;
		gm.unlockedTrymSkins = rawData.unlockedTrymSkins;
		gm.unlockedFreiaSkins = rawData.unlockedFreiaSkins;

		gm.adsWatchedToday = rawData.adsWatchedToday;
		gm.adResetTime = rawData.adResetTime;
		gm.signUpPromptResetTime = rawData.signUpPromptResetTime;

		// csm is gathered only after this runs on a scene load, so it is found the same way here.
		FirebaseManager csm = gm.transform.GetChild(1).GetComponent<FirebaseManager>();
		csm.username = rawData.username;
		csm.password = rawData.password;

		gm.w1WarningPromptsSeen = rawData.w1WarningPromptsSeen;
		gm.w2WarningPromptsSeen = rawData.w2WarningPromptsSeen;

		gm.isAccountLocked = rawData.isAccountLocked;
	}

	/// <summary>
	/// Loads loadSceneName; loadingNewScene stays set until GameManager sees the new scene loaded.
	/// </summary>
	public IEnumerator LoadNewScene()
	{
		loadingNewScene = true;
		yield return SceneManager.LoadSceneAsync(loadSceneName);
	}
}
