// Start and progress: boot, save and load of master.dat, scene changes, daily resets, sounds, screenshot.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test boots the game, changes GameManager state or sends input, and then checks the
	/// result directly or after a second start.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void BootKeepsOneGameManagerAndOpensTheFirstLevels()
		{
			// Loading another scene keeps the same GameManager and only one of it. World 1 starts
			// open and world 2 locked, World 1's levels 0 and 2 are open but level 1 is not, and
			// only the first skin is unlocked.
			TestGame.Start();
			GameManager first = GameManager.Master;
			Engine.Frame();
			SceneManager.LoadScene("LoadingScene");
			Engine.Frames(3);
			Assert.Same(first, GameManager.Master);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<GameManager>());
			Assert.Equal(new[] { 1, 0 }, first.worldLockState);
			Assert.Equal(new[] { 1, 0, 1 }, first.w1LevelLockState.Take(3));
			Assert.Equal(new[] { 1, 0, 0, 0 }, first.unlockedTrymSkins);
			Assert.Equal(3, first.w2LevelData[0].stars.Length);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void DebugBuildUnlocksAllLevels()
		{
			// The flag is reset in finally so that later tests start as a normal build even if
			// this start throws.
			Debug.isDebugBuild = true;
			try { TestGame.Start(); Engine.Frame(); }
			finally { Debug.isDebugBuild = false; }
			Assert.All(GameManager.Master.w1LevelLockState, s => Assert.Equal(1, s));
			Assert.All(GameManager.Master.w2LevelLockState, s => Assert.Equal(1, s));
			Assert.Equal(1, GameManager.Master.worldLockState[1]);
		}

		[Fact]
		public void SaveComesBackAtTheNextStartAndIsUploaded()
		{
			// Start returns the root so the second start reads what the first wrote.
			string root = TestGame.Start();
			Engine.Frame();
			GameManager gm = GameManager.Master;
			gm.berries = 120;
			gm.runeInventory[2] = 3;
			gm.upgradeStages[1] = 2;
			gm.currentTrymSkin = 1;
			gm.unlockedTrymSkins[1] = 1;
			gm.w1LevelLockState[1] = 1;
			gm.w1LevelData[0] = new LevelData { stars = new[] { 1, 1, 0 }, score = 950 };
			gm.adsWatchedToday = 2;
			gm.adResetTime = DateTime.Now.AddHours(5);
			gm.csm.isSignedIn = true;
			gm.csm.username = "ann";
			// Setting saveGame writes within a frame, and a signed-in user's save is also stored
			// under their username.
			gm.saveGame = true;
			Engine.Frame();
			Assert.True(File.Exists(Firebase.Storage.FirebaseStorage.LocalPathOf("gs://YOUR_FIREBASE_STORAGE_BUCKET/ann/master.dat")));

			TestGame.Start(root: root);
			gm = GameManager.Master;
			Assert.Equal(120, gm.berries);
			Assert.Equal(3, gm.runeInventory[2]);
			Assert.Equal(2, gm.upgradeStages[1]);
			Assert.Equal(1, gm.currentTrymSkin);
			Assert.Equal(new[] { 1, 1, 0, 0 }, gm.unlockedTrymSkins);
			Assert.Equal(1, gm.w1LevelLockState[1]);
			Assert.Equal(950, gm.w1LevelData[0].score);
			Assert.Equal(new[] { 1, 1, 0 }, gm.w1LevelData[0].stars);
			Assert.Equal(2, gm.adsWatchedToday);
			Assert.Equal("ann", gm.csm.username);
		}

		[Fact]
		public void LevelCompleteOpensTheNextLevelAndTheDarkOneAfterThreeStars()
		{
			// Completing level index 2 with three stars opens index 3 as the only new unlock,
			// opens dark level 2, stores the score and asks for a save.
			string root = TestGame.Start(Scenes.Level);
			Engine.Frame();
			GameManager gm = GameManager.Master;
			gm.currentLevel = 2;
			UnityEngine.Object.FindObjectOfType<LevelMaster>().data = new LevelData { stars = new[] { 1, 1, 1 }, score = 500 };
			gm.OnLevelComplete();
			Assert.Equal(1, gm.w1LevelLockState[3]);
			Assert.Equal(1, gm.w1LevelNewUnlock[3]);
			Assert.Equal(1, gm.w1LevelNewUnlock.Sum());
			Assert.Equal(1, gm.dw1LevelLockState[2]);
			Assert.Equal(500, gm.w1LevelData[2].score);
			Assert.True(gm.saveGame);
			// The dark level stays open at the next start.
			Engine.Frame();
			TestGame.Start(root: root);
			Engine.Frame();
			Assert.Equal((1, 1), (GameManager.Master.dw1LevelLockState[2], GameManager.Master.dw1LevelNewUnlock[2]));
		}

		[Fact]
		public void LastLevelOfWorldOneOpensWorldTwo()
		{
			TestGame.Start(Scenes.Level);
			Engine.Frame();
			GameManager gm = GameManager.Master;
			// The last World 1 level opens world two and its first level; two stars leave the dark
			// level shut.
			gm.currentLevel = Scenes.W1Levels - 1;
			UnityEngine.Object.FindObjectOfType<LevelMaster>().data = new LevelData { stars = new[] { 1, 1, 0 } };
			gm.OnLevelComplete();
			Assert.Equal(1, gm.worldLockState[1]);
			Assert.Equal(1, gm.w2LevelLockState[0]);
			Assert.Equal(0, gm.dw1LevelLockState[Scenes.W1Levels - 1]);
		}

		[Fact]
		public void SoundsGoToTheirChannelAndOneShotsAreRemoved()
		{
			TestGame.Start();
			Engine.Frame();
			SoundManager sm = GameManager.Master.soundManager;
			// By default a sound goes under FX at pitch 1 and volume 1 without looping. The second
			// call puts it under Music at pitch 0.9, volume 0.5 and looping. The third call
			// returns no source.
			AudioSource hit = sm.NewSound(Scenes.Clip("hit", 1f));
			AudioSource music = sm.NewSound(Scenes.Clip("theme", 1f), 1, true, false, 0.9f, 0.5f);
			Assert.Null(sm.NewSound(Scenes.Clip("hit"), 0, false, true));
			// The one-second clip plus 0.5 s extra keeps the source alive at 1.4 s; by 1.6 s it
			// has been destroyed, while the looping music plays on.
			hit.GetComponent<SoundHelper>().extraTime = 0.5f;
			Assert.Equal("GlobalAudio/FX/hit", Device.PathOf(hit.transform));
			Assert.Equal("FX", hit.outputAudioMixerGroup.name);
			Assert.Equal((1f, 1f, false), (hit.pitch, hit.volume, hit.loop));
			Assert.Equal("GlobalAudio/Music/theme", Device.PathOf(music.transform));
			Assert.Equal((0.9f, 0.5f, true), (music.pitch, music.volume, music.loop));
			Engine.Frame();
			Assert.True(hit.isPlaying);
			Engine.Run(1.4f);
			Assert.True(hit);
			Engine.Run(0.2f);
			Assert.False(hit);
			Assert.True(music && music.isPlaying);
			// The music source's group reads Music once the channels are set.
			sm.SetAudioMixerChannels();
			Assert.Equal("Music", music.outputAudioMixerGroup.name);

			SceneManager.LoadScene("LoadingScene");
			Engine.Frame();
			// After a scene load the manager still holds the GlobalAudio transform.
			Assert.Same(GameObject.Find("GlobalAudio").transform, sm.globalAudio);
		}

		[Fact]
		public void KeyZWritesNumberedScreenshots()
		{
			TestGame.Start();
			// Each Z press writes one jpg under dataPath/Screenshots, numbered _0 and then _1, and
			// leaves ScreenshotIncrement at 2.
			for (int i = 0; i < 2; i++) { Input.Press(KeyCode.Z); Engine.Frame(); Input.Release(KeyCode.Z); Engine.Frame(); }
			string[] shots = Directory.GetFiles(Path.Combine(Application.dataPath, "Screenshots")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
			Assert.Equal(2, shots.Length);
			Assert.EndsWith("_0.jpg", shots[0]);
			Assert.EndsWith("_1.jpg", shots[1]);
			Assert.Equal(2, PlayerPrefs.GetInt("ScreenshotIncrement"));
		}
	}
}
