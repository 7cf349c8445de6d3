// The in-game interface in the example's level scene: the heads-up display, the flower multiplier, hotbar
// runes, pause and resume, the level end, the fail prompts with retry, next level and quit, objectives,
// the watch-out prompt, debug read-outs and the tutorial. Animation events are sent by name as the
// clips send them; trigger volumes get the trigger message the engine sends.
using System;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class InterfaceTests : IDisposable
	{
		GlobalInterface gi;
		LevelMaster lm;
		PlayerController pc;

		public void Dispose() { Debug.isDebugBuild = false; }

		// The level (world 0 unless asked) as the editor's Play starts it, for a returning player, up to
		// where the interface lets the run go.
		void Play(int level = 0, int world = 0, Action<GameManager> before = null, bool run = true)
		{
			TestGame.Start(Scenes.Level);
			GameManager gm = GameManager.Master;
			gm.currentWorld = world;
			gm.currentLevel = level;
			gm.currentPath = gm.worldInfo[world].levelInfo[level].pathIndex;
			gm.w1WarningPromptsSeen = Enumerable.Repeat(1, Scenes.W1Levels).ToArray();
			gm.w2WarningPromptsSeen = Enumerable.Repeat(1, Scenes.W2Levels).ToArray();
			before?.Invoke(gm);
			Engine.Frame();
			gi = gm.globalInterface;
			lm = Object.FindObjectOfType<LevelMaster>();
			pc = Object.FindObjectOfType<PlayerController>();
			Until(() => pc.done2);
			if (run)
				Until(() => lm.running);
		}

		static void Until(Func<bool> done, float dt = 0.1f, float seconds = 60f)
		{
			for (float t = 0; t < seconds && !done(); t += dt)
				Engine.Frame(dt);
			Assert.True(done());
		}

		Transform UI(string path) { return gi.transform.Find(path); }
		T UI<T>(string path) where T : Component { return gi.transform.Find(path).GetComponent<T>(); }
		string Text(string path) { return UI<TextMeshProUGUI>(path).text; }
		bool Shown(string path) { return UI<CanvasGroup>(path).interactable; }
		string LastTrigger(string path) { return UI<Animator>(path).triggers.LastOrDefault(); }
		void Tap(string path) { UI<Button>(path).OnPointerClick(new PointerEventData(EventSystem.current)); }

		// What the player's trigger collider gets from the engine when it meets an obstacle, pickup or the finish line.
		void Touch(string set, string name, string trigger = "HazardCollider")
		{
			Collider other = lm.transform.Find("Level/" + set + "/Path " + (lm.currentPath + 1) + "/" + name).GetComponentInChildren<Collider>();
			pc.transform.GetChild(0).Find(trigger).SendMessage("OnTriggerStay", other);
		}
		string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
		static AudioSource[] Sounds(string clip) { return GameObject.Find("GlobalAudio/FX").GetComponentsInChildren<AudioSource>().Where(a => a.clip.name == clip).ToArray(); }

		[Fact]
		public void HudShowsCountsScoreFlyUpsProgressAndTheSpecialFill()
		{
			Play();
			Transform score = UI("InGame/Score");
			float x = score.localPosition.x;
			lm.AddBerries(1);
			lm.AddBerries(5);
			lm.currentRuneShards = 2;
			lm.AddToScore(50, 3);
			Engine.Frame();
			Assert.Equal("6", Text("InGame/BerryCount/Text"));
			Assert.Equal("2", Text("InGame/ShardCount/Text"));
			Assert.Equal(Mathf.RoundToInt(lm.currentScore).ToString(), Text("InGame/Score"));
			// The digits grew (in one frame): shifted left once.
			Assert.Equal(x - 15, score.localPosition.x);

			Transform[] berries = UI("InGame").Cast<Transform>().Where(t => t.name == "BerryFlyUp(Clone)").ToArray();
			Assert.Equal(new[] { "+1", "+5" }, berries.Select(b => b.GetChild(0).GetComponent<TextMeshProUGUI>().text));
			Assert.True(berries[1].GetChild(0).localScale.x > berries[0].GetChild(0).localScale.x + 0.9f);
			Transform fly = UI("InGame/ScoreFlyUp(Clone)");
			Assert.Equal("+50", fly.GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(new Vector3(4, 4, 1), fly.localScale);
			Assert.True(fly.GetComponent<Animator>().enabled);

			Until(() => pc.levelProgress >= 0.21f);
			Assert.Equal(pc.levelProgress, UI<Slider>("InGame/ProgressSlider").value, 3);
			Assert.Contains("Grow", UI<Animator>("InGame/ProgressSlider/Flower1").triggers);
			Assert.Empty(UI<Animator>("InGame/ProgressSlider/Flower2").triggers);
			Assert.Equal(pc.specialAttackFillPercent, UI<Image>("InGame/SpecialButton/BarFill").fillAmount, 3);
			Assert.False(UI("InGame/SpecialButton/IconFull").gameObject.activeSelf);
			pc.specialAttackFillPercent = 1;
			Engine.Frame();
			Assert.True(UI("InGame/SpecialButton/IconFull").gameObject.activeSelf);
			Assert.True(UI<Animator>("InGame/SpecialButton").enabled);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LeftHandModeMirrorsTheScoreShiftAndTheFlyUps()
		{
			Play(before: gm => PlayerPrefs.SetInt("Gameplay_leftHandMode", 1));
			Assert.Equal(-1, UI("InGame").localScale.x);
			float x = UI("InGame/Score").localPosition.x;
			lm.AddToScore(50, 2);
			lm.AddBerries(1);
			Engine.Frame();
			Assert.Equal(x + 15, UI("InGame/Score").localPosition.x);
			Assert.Equal(new Vector3(-2, 2, 1), UI("InGame/ScoreFlyUp(Clone)").localScale);
			Assert.True(UI("InGame/BerryFlyUp(Clone)/Text").localScale.x < 0);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void FlowerPassesRaiseTheMultiplierAndAFlinchBurstsItBackToOne()
		{
			Play();
			Transform flower = UI("InGame/Flower");
			Assert.Contains("Grow", flower.Find("x2").GetComponent<Animator>().triggers);
			foreach (var (x, mult) in new[] { ("x2", 2), ("x3", 3), ("x4", 4), ("x4", 4) })
			{
				flower.Find(x).SendMessage("PassToNext");
				Assert.Equal(mult, lm.currentScoreMult);
				Assert.Equal(mult.ToString(), Text("InGame/Flower/Text/Value"));
			}
			Assert.True(flower.Find("x4").gameObject.activeSelf);
			Assert.Equal("Shrink", flower.Find("x3").GetComponent<Animator>().triggers.Last());

			Touch("Obstacles", "Spikes");
			Assert.Equal(1, lm.currentScoreMult);
			Assert.Equal("1", Text("InGame/Flower/Text/Value"));
			Assert.Equal(new[] { "x2" }, flower.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.Length == 2).Select(t => t.name));
			Assert.True(flower.Find("x2").GetComponent<Animator>().GetBool("Grow"));
			Transform burst = flower.GetChild(5);
			Assert.Equal("x4(Clone)", burst.name);
			Assert.Contains("Hit", burst.GetComponent<Animator>().triggers);
			burst.SendMessage("Burst");
			Engine.Frame();
			Assert.Null(flower.Find("x4(Clone)"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheScoreBuffTakesTheFlowerToSixAndEightAndBackWhenItEnds()
		{
			Play(before: gm => gm.runeInventory = new[] { 0, 0, 1, 0 });
			Transform flower = UI("InGame/Flower");
			flower.Find("x2").SendMessage("PassToNext");
			Tap("InGame/HotBar/Rune_ScoreX");
			Until(() => pc.buffsActive[2], 1f / 30f);
			Assert.Equal(4, lm.currentScoreMult);
			Assert.True(flower.Find("x6").gameObject.activeSelf);
			Assert.False(flower.Find("x3").gameObject.activeSelf);
			flower.Find("x6").SendMessage("PassToNext");
			Assert.Equal(6, lm.currentScoreMult);
			flower.Find("x8").SendMessage("PassToNext");
			Assert.Equal(8, lm.currentScoreMult);
			Assert.Equal(Vector3.one, flower.Find("x8").GetChild(0).localScale);

			// No obstacle in the way while the buff runs out (the debug collision switch).
			pc.ignoreHazards = true;
			Until(() => !pc.buffsActive[2]);
			Assert.Equal(4, lm.currentScoreMult);
			Assert.Equal("4", Text("InGame/Flower/Text/Value"));
			Assert.True(flower.Find("x4").gameObject.activeSelf);
			Assert.False(flower.Find("x8").gameObject.activeSelf);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AFlinchUnderTheScoreBuffBurstsTheShownFlower()
		{
			Play(before: gm => gm.runeInventory = new[] { 0, 0, 1, 0 });
			Transform flower = UI("InGame/Flower");
			flower.Find("x2").SendMessage("PassToNext");
			Tap("InGame/HotBar/Rune_ScoreX");
			Until(() => pc.buffsActive[2], 1f / 30f);
			Touch("Obstacles", "Spikes");
			Assert.Equal(1, lm.currentScoreMult);
			Assert.Equal("x6(Clone)", flower.GetChild(5).name);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ARuneFromTheHotbarTakesOneStartsItsBuffAndTheSlotsWaitUntilItEnds()
		{
			Play(before: gm => gm.runeInventory = new[] { 3, 1, 0, 2 });
			string[] counts = Scenes.RuneSlots.Select(r => Text("InGame/HotBar/" + r + "/CountBack/Count")).ToArray();
			Assert.Equal(new[] { "2", "1", "0", "2" }, counts);
			Assert.Equal(new[] { Color.green, Color.yellow, Color.red, Color.green }, Scenes.RuneSlots.Select(r => UI<TextMeshProUGUI>("InGame/HotBar/" + r + "/CountBack/Count").color));
			Assert.False(UI<Button>("InGame/HotBar/Rune_ScoreX").interactable);

			Tap("InGame/HotBar/Rune_Protection");
			Assert.Equal(1, pc.usableRunes[0]);
			Assert.Equal(2, GameManager.Master.runeInventory[0]);
			Assert.True(GameManager.Master.saveGame);
			Assert.Equal("1", Text("InGame/HotBar/Rune_Protection/CountBack/Count"));
			Assert.Equal(Color.yellow, UI<TextMeshProUGUI>("InGame/HotBar/Rune_Protection/CountBack/Count").color);
			Until(() => pc.buffsActive[0], 1f / 30f);
			Assert.Equal("BigEnter", LastTrigger("InGame/BuffBar/BBAnim"));
			Assert.Same(gi.buffIcons[0], UI<Image>("InGame/BuffBar/BBAnim/BuffBar/Icon").sprite);
			Assert.All(Scenes.RuneSlots, r => Assert.False(UI<Button>("InGame/HotBar/" + r).interactable));
			Engine.Run(2f, 0.1f);
			float left = UI<Image>("InGame/BuffBar/BBAnim/BuffBar/FillBar").fillAmount;
			Assert.InRange(left, 0.1f, 0.9f);
			Assert.Equal(pc.buffRemainingPercents[0], left, 3);

			Until(() => !pc.buffsActive[0]);
			Assert.Equal("Exit", LastTrigger("InGame/BuffBar/BBAnim"));
			Assert.Equal("Exit", LastTrigger("InGame/HotBar/Rune_Protection"));
			Assert.Equal(new[] { true, true, false, true }, Scenes.RuneSlots.Select(r => UI<Button>("InGame/HotBar/" + r).interactable));
			Tap("InGame/HotBar/Rune_Special");
			Assert.Equal(1, GameManager.Master.runeInventory[3]);
			Assert.Contains("Shoot", pc.a.triggers);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void PauseStopsTimeAndResumeCountsDownThreeRealSeconds()
		{
			Play();
			Tap("InGame/PauseButton");
			Assert.Equal(0, Time.timeScale);
			Assert.True(Shown("PauseMenu"));
			Assert.False(lm.running);
			float score = lm.currentScore;
			Engine.Run(1f, 0.1f);
			Assert.Equal(score, lm.currentScore);

			Tap("PauseMenu/ResumeButton");
			Assert.False(Shown("PauseMenu"));
			Assert.Equal("Go", LastTrigger("InGame/Countdown"));
			Engine.Run(2.8f, 0.1f);
			Assert.False(lm.running);
			Assert.Equal(0, Time.timeScale);
			Engine.Run(0.4f, 0.1f);
			Assert.True(lm.running);
			Assert.Equal(1, Time.timeScale);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LevelEndCountsBerriesSlamsStarsCombinesShardsAndGoesOnToTheNextLevel()
		{
			Play(before: gm => gm.berries = 100);
			lm.AddBerries(20);
			lm.currentRuneShards = 7;
			lm.AwardStar(0);
			lm.AwardStar(1);
			int runes = GameManager.Master.runeInventory.Sum();
			Touch("Obstacles", "FinishLine");
			Assert.True(Shown("LevelFinishedPrompt"));
			Assert.Equal(Mathf.RoundToInt(lm.currentScore).ToString(), Text("LevelFinishedPrompt/Panel/Score"));
			Assert.False(Shown("WorldFinishedPrompt"));

			UI("LevelFinishedPrompt/Panel").SendMessage("AddBerries");
			Assert.True(Shown("LevelFinishedPrompt/Panel/BerryCountSection"));
			Engine.Frames(5, 0.1f);
			Assert.InRange(int.Parse(Text("LevelFinishedPrompt/Panel/BerryCountSection/BerryCount")), 101, 119);
			Until(() => Text("LevelFinishedPrompt/Panel/BerryCountSection/BerryCount") == "120", 1f / 30f);
			Engine.Frame();
			Assert.Equal("Slam", LastTrigger("LevelFinishedPrompt/Panel/Star1"));
			Assert.Null(LastTrigger("LevelFinishedPrompt/Panel/Star2"));
			Assert.Equal(0.9f, Sounds("Star").Last().pitch, 3);
			UI("LevelFinishedPrompt/Panel/Star1").SendMessage("LevelEndAwardStar");
			Assert.Equal("Slam", LastTrigger("LevelFinishedPrompt/Panel/Star2"));
			Assert.Equal(1.0f, Sounds("Star").Last().pitch, 3);
			Assert.False(Shown("CombineRunesPrompt"));

			// The third star was not earned: on to the shards, three at a time.
			UI("LevelFinishedPrompt/Panel/Star2").SendMessage("LevelEndAwardStar");
			Assert.Null(LastTrigger("LevelFinishedPrompt/Panel/Star3"));
			Assert.True(Shown("CombineRunesPrompt"));
			Assert.Equal("7", Text("CombineRunesPrompt/ShardCount"));
			Engine.Run(1.1f, 0.1f);
			Assert.Equal("Combo", LastTrigger("CombineRunesPrompt/RuneShardAnimation/RuneRock"));
			Assert.Equal(runes + 1, GameManager.Master.runeInventory.Sum());
			Assert.False(UI("CombineRunesPrompt/ContinueButton").gameObject.activeSelf);
			UI("CombineRunesPrompt/RuneShardAnimation/RuneRock").SendMessage("OnRuneComboFinished");
			Tap("CombineRunesPrompt/ContinueButton");
			Assert.Equal(runes + 2, GameManager.Master.runeInventory.Sum());
			UI("CombineRunesPrompt/RuneShardAnimation/RuneRock").SendMessage("OnRuneComboFinished");
			Tap("CombineRunesPrompt/ContinueButton");
			Assert.False(Shown("CombineRunesPrompt"));
			Assert.True(Shown("LevelFinishedPrompt/Panel/ContinueSection"));
			Assert.True(GameManager.Master.saveGame);

			Tap("LevelFinishedPrompt/Panel/ContinueSection/NextButton");
			Assert.Equal(1, GameManager.Master.currentLevel);
			Until(() => Scene == "LoadingScene");
			Until(() => Scene == Scenes.Level && Object.FindObjectOfType<LevelMaster>().currentLevel == 1);
			Assert.Equal(1, Object.FindObjectOfType<LevelMaster>().currentPath);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheWorldsLastLevelShowsTheWorldPromptWithItsText()
		{
			Play(level: Scenes.W2Levels - 1, world: 1);
			lm.currentRuneShards = 3;
			Touch("Obstacles", "FinishLine");
			Assert.True(Shown("WorldFinishedPrompt"));
			Assert.False(Shown("LevelFinishedPrompt"));
			Assert.True(UI("WorldFinishedPrompt/Panel/ContinueSection/WorldEndText/World2").gameObject.activeSelf);
			Assert.False(UI("WorldFinishedPrompt/Panel/ContinueSection/WorldEndText/World1").gameObject.activeSelf);
			UI("WorldFinishedPrompt/Panel").SendMessage("AddBerries");
			// No star earned: the count ends in one roll of the three shards, then the continue section.
			Until(() => Shown("CombineRunesPrompt"), 1f / 30f);
			Assert.Null(LastTrigger("WorldFinishedPrompt/Panel/Star1"));
			Engine.Run(1.1f, 0.1f);
			UI("CombineRunesPrompt/RuneShardAnimation/RuneRock").SendMessage("OnRuneComboFinished");
			Tap("CombineRunesPrompt/ContinueButton");
			Assert.True(Shown("WorldFinishedPrompt/Panel/ContinueSection"));
			Assert.False(Shown("LevelFinishedPrompt/Panel/ContinueSection"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void FailAndCaughtPromptsStopTheRunAndRetryAndQuitReloadThroughTheLoadingScene()
		{
			Play(level: 3);
			Until(() => pc.done4);
			Touch("Obstacles", "Roots");
			Until(() => Shown("FailPrompt"));
			Assert.False(lm.running);
			Assert.Equal(0, Time.timeScale);
			Tap("FailPrompt/RetryButton");
			Assert.Equal("In", LastTrigger("LoadingScreen"));
			Until(() => Scene == "LoadingScene");
			Until(() => Scene == Scenes.Level);
			Engine.Frame();
			gi = GameManager.Master.globalInterface;
			lm = Object.FindObjectOfType<LevelMaster>();
			pc = Object.FindObjectOfType<PlayerController>();
			Assert.Equal(3, lm.currentLevel);
			Assert.Equal(0, lm.currentPath);

			// The Grimmer closes in on the running player.
			Until(() => pc.done4);
			lm.transform.Find("Grimmer").position = pc.transform.GetChild(0).position;
			Until(() => Shown("CaughtPrompt"));
			Assert.False(lm.running);
			Tap("CaughtPrompt/QuitButton");
			Assert.True(GameManager.Master.attemptSignUpPrompt);
			Until(() => Scene == "MainMenu");
			Assert.Equal(1, Time.timeScale);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void MissingTheTailStopsTheRunUnlessItsStarIsEarned()
		{
			Play();
			lm.AwardStar(0);
			Touch("Obstacles", "Tail");
			Engine.Frame();
			Assert.False(Shown("MissedTailPrompt"));
			lm.stars[0] = 0;
			Touch("Obstacles", "Tail");
			Assert.True(Shown("MissedTailPrompt"));
			Assert.False(lm.running);
			Assert.Equal(0, Time.timeScale);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ObjectivesShowTargetsAndProgressTurnGreenAndTheButtonsMoveTheCarrot()
		{
			Play(before: gm =>
			{
				gm.w1LevelData = Enumerable.Range(0, Scenes.W1Levels).Select(i => new LevelData { stars = new int[3] }).ToArray();
				gm.w1LevelData[0].stars[1] = 1;
			});
			Transform loading = UI("LoadingScreen/Objectives/ObjectiveDescriptions");
			Assert.True(Shown("LoadingScreen/Objectives") == false && LastTrigger("LoadingScreen/Objectives") == "Out");
			Transform berries = loading.GetChild(1).GetChild(1);
			string target = lm.objectives[0].objectiveDynamicInts[1].ToString();
			Assert.Equal(target, berries.Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().text);
			Assert.Null(berries.Find("DynamicText_IntTotal"));
			Assert.True(loading.GetChild(1).Find("Empty/Fill").gameObject.activeSelf);
			Assert.False(loading.GetChild(2).Find("Empty/Fill").gameObject.activeSelf);
			Assert.Equal(Color.green, berries.Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().color);

			for (int i = 0; i < 4; i++)
				Touch("Pickups", "Berry", "PickupCollider");
			Tap("InGame/PauseButton");
			Transform pause = UI("PauseMenu/ObjectiveDescription");
			Assert.Equal(new[] { true, false, false }, pause.Cast<Transform>().Select(t => t.gameObject.activeSelf));
			Assert.Equal("4", pause.GetChild(1).Find("DynamicText_IntCurrent").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(target, pause.GetChild(1).Find("DynamicText_IntTotal").GetComponent<TextMeshProUGUI>().text);
			Tap("PauseMenu/ObjectiveButton2");
			Assert.Equal(new[] { false, true, false }, pause.Cast<Transform>().Select(t => t.gameObject.activeSelf));
			Assert.Equal(-214, UI("PauseMenu/CarrotMoveTo").localPosition.x);
			Engine.Frames(30, 0.1f);
			Assert.True(UI("PauseMenu/Carrot").localPosition.x < 0);

			lm.AwardStar(2);
			Assert.Equal("Star", LastTrigger("InGame/InGameStar"));
			Assert.True(UI("PauseMenu/Star3/Fill").gameObject.activeSelf);
			Assert.False(UI("PauseMenu/Star1/Fill").gameObject.activeSelf);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheWatchOutPromptHoldsTheRunOnceAndIsNotShownAgain()
		{
			Play(level: 1, before: gm => gm.w1WarningPromptsSeen = new int[Scenes.W1Levels], run: false);
			Engine.Frame();
			Assert.True(Shown("WatchOutPrompt"));
			Assert.Same(lm.watchOutPrompts[1], UI<Image>("WatchOutPrompt/Background").sprite);
			Engine.Run(4f, 0.1f);
			Assert.False(lm.running);
			Tap("WatchOutPrompt/ContinueButton");
			Assert.Equal(1, GameManager.Master.w1WarningPromptsSeen[1]);
			Assert.False(Shown("WatchOutPrompt"));
			Until(() => lm.running);

			UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Level);
			Engine.Frame();
			gi = GameManager.Master.globalInterface;
			lm = Object.FindObjectOfType<LevelMaster>();
			Until(() => lm.running);
			Assert.Null(LastTrigger("WatchOutPrompt"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void DebugReadOutsShowTimerAndFpsXHidesTheCanvasAndTheSliderSetsTime()
		{
			Debug.isDebugBuild = true;
			Play();
			Assert.True(UI("PauseMenu/DebugButton").gameObject.activeSelf);
			Assert.True(UI("InGame/Debug").gameObject.activeSelf);
			UI<Toggle>("DebugMenu/TimerToggle").isOn = true;
			UI<Toggle>("DebugMenu/FPSToggle").isOn = true;
			Engine.Frames(20, 0.1f);
			Assert.Equal(lm.tv.time, UI<Text>("InGame/Debug/Timer").text);
			Assert.Equal("10", UI<Text>("InGame/Debug/FPS").text);
			Input.Press(KeyCode.X);
			Engine.Frame();
			Input.Release(KeyCode.X);
			Assert.False(gi.GetComponent<Canvas>().enabled);
			UI<Slider>("InGame/Debug/TimeSlider").value = 0.5f;
			Engine.Frame();
			Assert.Equal(0.5f, Time.timeScale);
			Assert.Empty(Debug.Errors);
		}

		// The tutorial's level: the example's tutorial parts on the level scene.
		void Tutorial(int level, bool run = false)
		{
			Play(level, before: gm =>
			{
				gm.runeInventory = new[] { 2, 2, 2, 2 };
				Scenes.TutorialParts(Object.FindObjectOfType<LevelMaster>().transform);
			}, run: run);
			Engine.Frame();
		}
		GuideMaster Guide { get { return lm.GetComponent<GuideMaster>(); } }
		// The player meets the next guide volumes of the path, one a frame (each removes itself).
		void Volumes(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Engine.Frame();
				Transform v = lm.transform.Find("Level/GuideObjects/Path " + (lm.currentPath + 1)).GetChild(0);
				v.SendMessage("OnTriggerEnter", pc.transform.GetChild(0).Find("HazardCollider").GetComponent<Collider>());
			}
		}

		[Fact]
		public void TheTutorialOpensAsTheLoadingScreenGoesAndItsVolumesLeadThroughTheStages()
		{
			Tutorial(0, run: true);
			Assert.Equal(0, Guide.stage);
			Assert.Equal("Welcome to the forest!", Text("InGame/Guide/PromptBox/Plank/GuideText"));
			Assert.Equal("Enter", LastTrigger("InGame/Guide/PromptBox"));
			Assert.All(Scenes.RuneSlots, r => Assert.False(UI<Button>("InGame/HotBar/" + r).interactable));
			// The run carries the player into the first volume.
			Until(() => Guide.stage == 1, 1f / 30f);
			Assert.Equal("Flip", LastTrigger("InGame/Guide/PromptBox"));
			UI("InGame/Guide/PromptBox").SendMessage("OnChangeText");
			Assert.Equal("Something is following you...", Text("InGame/Guide/PromptBox/Plank/GuideText"));

			Volumes(2);
			Assert.Equal(3, Guide.stage);
			Assert.True(UI("InGame/Guide/SwipeGuide").gameObject.activeSelf);
			Assert.Equal("Up", LastTrigger("InGame/Guide/SwipeGuide"));
			Engine.Frame();
			Assert.Equal(UI("InGame/Guide/SwipeGuide/Hand/ParticleRoot").position, UI("InGame/Guide/SwipeGuide/Particles").position);
			Volumes(3);
			Assert.False(UI("InGame/Guide/SwipeGuide").gameObject.activeSelf);

			Tap("InGame/PauseButton");
			Assert.Equal("Exit", LastTrigger("InGame/Guide/PromptBox"));
			Tap("PauseMenu/ResumeButton");
			Assert.Equal("Enter", LastTrigger("InGame/Guide/PromptBox"));
			Volumes(1);
			Assert.False(Guide.guideActive);
			Touch("Obstacles", "Spikes");
			Volumes(1);
			Assert.Equal(7, Guide.stage);
			Volumes(1);
			Assert.Equal(9, Guide.stage);
			Assert.Equal(UI("InGame/Guide/ArrowPresets/ (0)").localPosition, UI("InGame/Guide/Arrow").localPosition);
			Assert.Equal("FadeIn", LastTrigger("InGame/Guide/Arrow"));
			Volumes(6);
			Assert.Equal(14, Guide.stage);
			Assert.Equal(10, lm.transform.Find("Grimmer").GetComponent<Grimmer>().gap);
			Engine.Frame();
			Assert.Equal(3, lm.transform.Find("Level/GuideObjects/Path 1").childCount);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void WithoutAFlinchTheTutorialSkipsStageSeven()
		{
			Tutorial(0);
			Volumes(8);
			Assert.Equal(8, Guide.stage);
			Assert.Equal("Not a scratch, keep it up!", Text("InGame/Guide/PromptBox/Plank/GuideText"));
		}

		[Fact]
		public void TheSecondPathResumesAtTheRunesAndUnlocksThemAtStage26WithoutTakingFromTheInventory()
		{
			Tutorial(1);
			Assert.Equal(17, Guide.stage);
			Assert.False(lm.transform.Find("Grimmer").gameObject.activeSelf);
			Volumes(2);
			Assert.Equal("PulseOnce", LastTrigger("InGame/HotBar/Rune_Special"));
			Volumes(6);
			Assert.Equal(25, Guide.stage);
			Assert.False(UI<Button>("InGame/HotBar/Rune_Magnet").interactable);
			Volumes(1);
			Assert.All(Scenes.RuneSlots, r => Assert.True(UI<Button>("InGame/HotBar/" + r).interactable));
			Assert.Equal("PulseSlow", LastTrigger("InGame/HotBar/Rune_Magnet"));
			int[] inventory = (int[])GameManager.Master.runeInventory.Clone();
			Tap("InGame/HotBar/Rune_Magnet");
			Assert.Equal(0, pc.usableRunes[1]);
			Assert.Equal(inventory, GameManager.Master.runeInventory);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LaterPathsSkipTheTutorial()
		{
			Tutorial(2);
			Assert.True(Guide == null);
			Assert.True(lm.useObjectives);
			Assert.All(Scenes.RuneSlots, r => Assert.True(UI<Button>("InGame/HotBar/" + r).interactable));
			Assert.True(lm.transform.Find("Grimmer").GetComponent<Grimmer>().chase);
			Assert.Empty(Debug.Errors);
		}
	}
}
