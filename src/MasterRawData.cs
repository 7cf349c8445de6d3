/*
 * Holds one snapshot of progress, purchases, skins, ad timers and account details as a single
 * serializable object; MasterLoader copies its fields back onto GameManager one by one.
 */
using System;

/// <summary>
/// The save file's contents: GameManager.SaveMasterFile copies every field here and writes it to
/// master.dat with a BinaryFormatter; MasterLoader reads it back.
/// </summary>
[Serializable]
public class MasterRawData
{
	public int buildVersion;
	/// <summary>
	/// Restored only while GameManager's stopwatch still reads zero; globalSeconds also seeds
	/// secondsF.
	/// </summary>
	public int globalSeconds;
	public int globalMinutes;
	public int globalHours;
	public int globalDays;
	public string globalTime;

	public int[] worldLockState;
	public int[] worldNewUnlock;
	public int[] w1LevelLockState;
	public int[] w1LevelNewUnlock;
	public int[] w2LevelLockState;
	public int[] w2LevelNewUnlock;
	public LevelData[] w1LevelData;
	public LevelData[] w2LevelData;
	/// <summary>
	/// MasterLoader checks only this one for null, then takes all six dark-level fields together.
	/// </summary>
	public int[] dw1LevelLockState;
	public int[] dw1LevelNewUnlock;
	public int[] dw2LevelLockState;
	public int[] dw2LevelNewUnlock;
	public LevelData[] dw1LevelData;
	public LevelData[] dw2LevelData;

	public int berries;
	public int[] runeInventory;
	public int[] upgradeStages;

	public int currentCharacter;
	public int currentTrymSkin;
	public int currentFreiaSkin;
	public int[] unlockedTrymSkins;
	public int[] unlockedFreiaSkins;

	public int adsWatchedToday;
	public DateTime adResetTime;
	public DateTime signUpPromptResetTime;

	/// <summary>
	/// These go to the FirebaseManager on GameManager's second child, not to GameManager.
	/// </summary>
	public string username;
	public string password;

	public int[] w1WarningPromptsSeen;
	public int[] w2WarningPromptsSeen;

	public int isAccountLocked;
}
