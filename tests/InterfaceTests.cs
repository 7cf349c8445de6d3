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
	/// <summary>
	/// xUnit builds a new instance for every test and calls Dispose after it, so the isDebugBuild
	/// flag set by the debug test never leaks into the others.
	/// </summary>
	public class InterfaceTests : IDisposable
	{
		/// <summary>
		/// Path prefixes under the GlobalInterface: the hotbar, the guide's prompt box, the
		/// level-end panel and the rune rock of the combine prompt.
		/// </summary>
		const string Hot = "InGame/HotBar/", Box = "InGame/Guide/PromptBox", End = "LevelFinishedPrompt/Panel/", Rock = "CombineRunesPrompt/RuneShardAnimation/RuneRock";
		GlobalInterface gi;
		LevelMaster lm;
		PlayerController pc;

		public void Dispose() { Debug.isDebugBuild = false; }

		// The level (world 0 unless asked; in the tutorial's scene if asked) as the editor's Play starts it,
		// for a returning player, up to where the interface lets the run go.
		void Play(int level = 0, int world = 0, Action<GameManager> before = null, bool run = true, bool tutorial = false)
		{
			TestGame.Start(tutorial ? Scenes.Tutorial : Scenes.Level);
			GameManager gm = GameManager.Master;
			gm.currentWorld = world;
			gm.currentLevel = level;
			// The path comes from the world's level table, so Touch and Volumes below find the
			// objects of the right path.
			gm.currentPath = gm.worldInfo[world].levelInfo[level].pathIndex;
			gm.w1WarningPromptsSeen = Enumerable.Repeat(1, Scenes.W1Levels).ToArray();
			gm.w2WarningPromptsSeen = Enumerable.Repeat(1, Scenes.W2Levels).ToArray();
			// The hook runs after these defaults and before the first frame, so it can override
			// them (as the watch-out test does) or set prefs the level reads while it loads.
			before?.Invoke(gm);
			Loaded();
			Until(() => pc.done2);
			Engine.Frame();
			if (run)
				Until(() => lm.running);
		}

		void Loaded()
		{
			// One frame lets the scene wake up. The references are fetched again after every scene
			// load because the old ones point at destroyed objects.
			Engine.Frame();
			gi = GameManager.Master.globalInterface;
			lm = Object.FindObjectOfType<LevelMaster>();
			pc = Object.FindObjectOfType<PlayerController>();
		}

		static void Until(Func<bool> done, float dt = 0.1f)
		{
			// The loop steps simulated time by dt for up to 60 seconds, which is 600 frames at
			// 0.1. The assert turns a condition that never comes true into a failure rather than a
			// hang.
			for (float t = 0; t < 60f && !done(); t += dt)
				Engine.Frame(dt);
			Assert.True(done());
		}

		Transform UI(string path) { return gi.transform.Find(path); }
		T UI<T>(string path) where T : Component { return gi.transform.Find(path).GetComponent<T>(); }
		string Text(string path) { return UI<TextMeshProUGUI>(path).text; }
		/// <summary>
		/// A prompt counts as shown when its CanvasGroup is interactable; its alpha is not checked.
		/// </summary>
		bool Shown(string path) { return UI<CanvasGroup>(path).interactable; }
		bool Active(string path) { return UI(path).gameObject.activeSelf; }
		bool[] Slots() { return Scenes.RuneSlots.Select(r => UI<Button>(Hot + r).interactable).ToArray(); }
		/// <summary>
		/// LastOrDefault yields null when the animator has received no trigger at all.
		/// </summary>
		string Last(string path) { return UI<Animator>(path).triggers.LastOrDefault(); }
		void Tap(string path) { UI<Button>(path).OnPointerClick(new PointerEventData(EventSystem.current)); }
		void Send(string path, string message) { UI(path).SendMessage(message); }
		string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
		static float Pitch(string clip) { return GameObject.Find("GlobalAudio/FX").GetComponentsInChildren<AudioSource>().Last(a => a.clip.name == clip).pitch; }

		// What the player's trigger collider gets from the engine when it meets an obstacle, pickup or the finish line.
		void Touch(string set, string name, string trigger = "HazardCollider")
		{
			// Paths are named from 1 while currentPath counts from 0, so path 0 reads "Path 1".
			Collider other = lm.transform.Find("Level/" + set + "/Path " + (lm.currentPath + 1) + "/" + name).GetComponentInChildren<Collider>();
			// The obstacle's collider is sent as the argument of OnTriggerStay to the named
			// collider under the player's first child.
			pc.transform.GetChild(0).Find(trigger).SendMessage("OnTriggerStay", other);
		}

		// A finger's quick stroke across the screen by (x, y), once the player has run to z.
		void Swipe(float z, float x, float y)
		{
			Until(() => pc.transform.position.z >= z);
			// The stroke begins at (500, 900) and ends one frame later at that point plus (x, y),
			// so each swipe takes two frames.
			Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(500, 900), phase = TouchPhase.Began });
			Engine.Frame();
			Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(500 + x, 900 + y), phase = TouchPhase.Ended });
			Engine.Frame();
		}

		[Fact]
		public void HudShowsCountsScoreFlyUpsProgressAndTheSpecialFill()
		{
			Play();
			float x = UI("InGame/Score").localPosition.x;
			lm.AddBerries(1);
			lm.AddBerries(5);
			lm.currentRuneShards = 2;
			lm.AddToScore(50, 3);
			Engine.Frame();
			// The berry count is 1 + 5 = 6 and the shard count is the 2 that was set. The score
			// shows the rounded currentScore.
			Assert.Equal(new[] { "6", "2", Mathf.RoundToInt(lm.currentScore).ToString() }, new[] { "InGame/BerryCount/Text", "InGame/ShardCount/Text", "InGame/Score" }.Select(Text));
			// The digits grew (in one frame): shifted left once.
			Assert.Equal(x - 15, UI("InGame/Score").localPosition.x);
			Transform[] berries = UI("InGame").Cast<Transform>().Where(t => t.name == "BerryFlyUp(Clone)").ToArray();
			Assert.Equal(new[] { "+1", "+5" }, berries.Select(b => b.GetChild(0).GetComponent<TextMeshProUGUI>().text));
			// The +5 fly-up is drawn more than 0.9 larger than the +1 one.
			Assert.True(berries[1].GetChild(0).localScale.x > berries[0].GetChild(0).localScale.x + 0.9f);
			Assert.Equal("+50", Text("InGame/ScoreFlyUp(Clone)"));
			Assert.Equal(new Vector3(4, 4, 1), UI("InGame/ScoreFlyUp(Clone)").localScale);

			// The run goes on until 21% progress. By then the first flower on the slider has grown
			// and the second has received no trigger.
			Until(() => pc.levelProgress >= 0.21f);
			Assert.Equal(pc.levelProgress, UI<Slider>("InGame/ProgressSlider").value, 3);
			Assert.Equal("Grow", Last("InGame/ProgressSlider/Flower1"));
			Assert.Null(Last("InGame/ProgressSlider/Flower2"));
			Assert.Equal(pc.specialAttackFillPercent, UI<Image>("InGame/SpecialButton/BarFill").fillAmount, 3);
			Assert.False(Active("InGame/SpecialButton/IconFull"));
			pc.specialAttackFillPercent = 1;
			Engine.Frame();
			Assert.True(Active("InGame/SpecialButton/IconFull"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LeftHandModeMirrorsTheScoreShiftAndTheFlyUps()
		{
			Play(before: gm => PlayerPrefs.SetInt("Gameplay_leftHandMode", 1));
			// Left-hand mode mirrors the whole InGame group with an x scale of −1. That is why the
			// score shifts by +15 here instead of −15, and why the fly-ups flip their x scale.
			Assert.Equal(-1, UI("InGame").localScale.x);
			float x = UI("InGame/Score").localPosition.x;
			lm.AddToScore(50, 2);
			lm.AddBerries(1);
			Engine.Frame();
			Assert.Equal(x + 15, UI("InGame/Score").localPosition.x);
			Assert.Equal(new Vector3(-2, 2, 1), UI("InGame/ScoreFlyUp(Clone)").localScale);
			Assert.True(UI("InGame/BerryFlyUp(Clone)/Text").localScale.x < 0);
			// Restored defaults turn the interface back to the right hand once, when applied.
			Tap("InGame/PauseButton");
			Tap("PauseMenu/SettingsButton");
			Tap("SettingsMenu/DefaultsButton");
			Tap("SettingsMenu/ApplyButton");
			Assert.Equal(1, UI("InGame").localScale.x);
		}

		[Fact]
		public void FlowerPassesRaiseTheMultiplierAndAFlinchBurstsItBackToOne()
		{
			Play();
			Transform flower = UI("InGame/Flower");
			Assert.Equal("Grow", Last("InGame/Flower/x2"));
			// Passing x2, x3 and x4 raises the multiplier to 2, 3 and 4. A second pass at x4
			// leaves it at 4.
			foreach (var (x, mult) in new[] { ("x2", 2), ("x3", 3), ("x4", 4), ("x4", 4) })
			{
				flower.Find(x).SendMessage("PassToNext");
				Assert.Equal(mult.ToString(), Text("InGame/Flower/Text/Value"));
			}
			Assert.Equal(4, lm.currentScoreMult);
			Assert.Equal("Shrink", Last("InGame/Flower/x3"));

			Touch("Obstacles", "Spikes");
			Assert.Equal(1, lm.currentScoreMult);
			Assert.Equal("1", Text("InGame/Flower/Text/Value"));
			// After a flinch, x2 is the only two-letter flower still active. The burst shown at
			// child 5 is a clone of the x4 that was showing, and its clone is gone one frame after
			// the Burst event.
			Assert.Equal(new[] { "x2" }, flower.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.Length == 2).Select(t => t.name));
			Transform burst = flower.GetChild(5);
			Assert.Equal("x4(Clone)", burst.name);
			Assert.Equal("Hit", burst.GetComponent<Animator>().triggers.Last());
			burst.SendMessage("Burst");
			Engine.Frame();
			Assert.Null(flower.Find("x4(Clone)"));
			Assert.Empty(Debug.Errors);
		}

		// One pass, then the score rune: x6 at 4.
		Transform ScoreBuff()
		{
			// Inventory slot 2 holds the score rune that Rune_ScoreX spends, and buffsActive[2] is
			// its buff.
			Play(before: gm => gm.runeInventory = new[] { 0, 0, 1, 0 });
			Send("InGame/Flower/x2", "PassToNext");
			Tap(Hot + "Rune_ScoreX");
			Until(() => pc.buffsActive[2], 1f / 30f);
			Assert.Equal(4, lm.currentScoreMult);
			Assert.True(Active("InGame/Flower/x6"));
			return UI("InGame/Flower");
		}

		[Fact]
		public void TheScoreBuffTakesTheFlowerToSixAndEightAndBackWhenItEnds()
		{
			Transform flower = ScoreBuff();
			flower.Find("x6").SendMessage("PassToNext");
			Assert.Equal(6, lm.currentScoreMult);
			flower.Find("x8").SendMessage("PassToNext");
			Assert.Equal(8, lm.currentScoreMult);
			// No obstacle in the way while the buff runs out (the debug collision switch).
			pc.ignoreHazards = true;
			// Once the buff runs out the flower falls back from 8 to 4, and x4 shows again.
			Until(() => !pc.buffsActive[2]);
			Assert.Equal("4", Text("InGame/Flower/Text/Value"));
			Assert.True(flower.Find("x4").gameObject.activeSelf);
			Assert.False(flower.Find("x8").gameObject.activeSelf);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AFlinchUnderTheScoreBuffBurstsTheShownFlower()
		{
			Transform flower = ScoreBuff();
			Touch("Obstacles", "Spikes");
			Assert.Equal(1, lm.currentScoreMult);
			// The flinch bursts a clone of the flower that was showing (x6), not of the base
			// multiplier.
			Assert.Equal("x6(Clone)", flower.GetChild(5).name);
			// A second flinch under the buff, after the first one's second of immunity: the shown x2.
			Until(() => Time.time >= pc.nextTimeForFlinch, 1f / 30f);
			Touch("Obstacles", "Spikes");
			// The second flinch leaves the buff running and bursts the x2 now shown.
			Assert.True(pc.buffsActive[2]);
			Assert.Equal("x2(Clone)", flower.GetChild(5).name);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ARuneFromTheHotbarTakesOneStartsItsBuffAndTheSlotsWaitUntilItEnds()
		{
			Play(before: gm => gm.runeInventory = new[] { 3, 1, 0, 2 });
			// The counts match the inventory capped at two: 3→2, 1→1, 0→0, 2→2. They are coloured
			// green, yellow or red for two, one or none, and an empty slot is not interactable.
			Assert.Equal(new[] { "2", "1", "0", "2" }, Scenes.RuneSlots.Select(r => Text(Hot + r + "/CountBack/Count")));
			Assert.Equal(new[] { Color.green, Color.yellow, Color.red, Color.green }, Scenes.RuneSlots.Select(r => UI<TextMeshProUGUI>(Hot + r + "/CountBack/Count").color));
			Assert.Equal(new[] { true, true, false, true }, Slots());

			Tap(Hot + "Rune_Protection");
			// Using a rune takes one from the level's usable count and one from the saved
			// inventory (3→2), and flags the game for saving.
			Assert.Equal(1, pc.usableRunes[0]);
			Assert.Equal(2, GameManager.Master.runeInventory[0]);
			Assert.True(GameManager.Master.saveGame);
			Assert.Equal("1", Text(Hot + "Rune_Protection/CountBack/Count"));
			Until(() => pc.buffsActive[0], 1f / 30f);
			Assert.Equal("BigEnter", Last("InGame/BuffBar/BBAnim"));
			Assert.Same(gi.buffIcons[0], UI<Image>("InGame/BuffBar/BBAnim/BuffBar/Icon").sprite);
			// While a buff runs, every slot is locked.
			Assert.Equal(new bool[4], Slots());
			Engine.Run(2f, 0.1f);
			float left = UI<Image>("InGame/BuffBar/BBAnim/BuffBar/FillBar").fillAmount;
			Assert.InRange(left, 0.1f, 0.9f);
			// Two seconds in, the buff bar's fill is well inside (0.1, 0.9) and matches the buff's
			// remaining share.
			Assert.Equal(pc.buffRemainingPercents[0], left, 3);

			Until(() => !pc.buffsActive[0]);
			Assert.Equal("Exit", Last("InGame/BuffBar/BBAnim"));
			Assert.Equal("Exit", Last(Hot + "Rune_Protection"));
			Assert.Equal(new[] { true, true, false, true }, Slots());
			// Once the slots reopen, the special rune is spent (2→1) and the player's animator
			// gets Shoot.
			Tap(Hot + "Rune_Special");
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
			float score = lm.currentScore;
			Engine.Run(1f, 0.1f);
			// With time stopped, a further second of frames leaves the score unchanged.
			Assert.Equal(score, lm.currentScore);

			Tap("PauseMenu/ResumeButton");
			Assert.False(Shown("PauseMenu"));
			Assert.Equal("Go", Last("InGame/Countdown"));
			Engine.Run(2.8f, 0.1f);
			// After 2.8 s of the countdown the run has not resumed. By 3.2 s it has, and the time
			// scale is back to 1.
			Assert.False(lm.running);
			Engine.Run(0.4f, 0.1f);
			Assert.True(lm.running);
			Assert.Equal(1, Time.timeScale);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LevelEndCountsBerriesSlamsStarsCombinesShardsAndGoesOnToTheNextLevel()
		{
			// The third path: the run carries the player over its berries and its six rune shards.
			Play(2, before: gm => gm.berries = 100);
			Until(() => lm.currentRuneShards == 6);
			// The total rune inventory before the finish is the baseline for the two runes the six
			// shards make.
			int runes = GameManager.Master.runeInventory.Sum();
			Touch("Obstacles", "FinishLine");
			Assert.True(Shown("LevelFinishedPrompt"));
			Assert.Equal(Mathf.RoundToInt(lm.currentScore).ToString(), Text(End + "Score"));

			Send("LevelFinishedPrompt/Panel", "AddBerries");
			Assert.True(Shown(End + "BerryCountSection"));
			Engine.Frames(5, 0.1f);
			Assert.InRange(int.Parse(Text(End + "BerryCountSection/BerryCount")), 101, 109);
			// The count starts at the 100 set above and ends at 110. Part-way through, after five
			// 0.1 s frames, it lies between 101 and 109.
			Until(() => Text(End + "BerryCountSection/BerryCount") == "110", 1f / 30f);
			Engine.Frame();
			Assert.Equal("Slam", Last(End + "Star1"));
			Assert.Null(Last(End + "Star2"));
			// The first star slams at pitch 0.9 and the second at 1.0, one tenth higher.
			Assert.Equal(0.9f, Pitch("Star"), 3);
			Send(End + "Star1", "LevelEndAwardStar");
			Assert.Equal("Slam", Last(End + "Star2"));
			Assert.Equal(1.0f, Pitch("Star"), 3);
			Assert.False(Shown("CombineRunesPrompt"));

			// The third star (a melon) was not earned: on to the shards, three at a time.
			Send(End + "Star2", "LevelEndAwardStar");
			Assert.Null(Last(End + "Star3"));
			Assert.True(Shown("CombineRunesPrompt"));
			Assert.Equal("6", Text("CombineRunesPrompt/ShardCount"));
			Engine.Run(1.1f, 0.1f);
			Assert.Equal("Combo", Last(Rock));
			// The first combine adds one rune after about a second, and the continue button stays
			// hidden until the combo's finish event.
			Assert.Equal(runes + 1, GameManager.Master.runeInventory.Sum());
			Assert.False(Active("CombineRunesPrompt/ContinueButton"));
			Send(Rock, "RuneCollision");
			Assert.InRange(Pitch("RuneCollision"), 0.8f, 1.1f);
			Send(Rock, "OnRuneComboFinished");
			Tap("CombineRunesPrompt/ContinueButton");
			// Continuing rolls the second three shards, making two runes in all. After the second
			// finish event the prompt closes and the continue section shows.
			Assert.Equal(runes + 2, GameManager.Master.runeInventory.Sum());
			Send(Rock, "OnRuneComboFinished");
			Tap("CombineRunesPrompt/ContinueButton");
			Assert.False(Shown("CombineRunesPrompt"));
			Assert.True(Shown(End + "ContinueSection"));
			Assert.True(GameManager.Master.saveGame);

			Tap(End + "ContinueSection/NextButton");
			Until(() => Scene == "LoadingScene");
			Until(() => Scene == Scenes.Level && Object.FindObjectOfType<LevelMaster>().currentLevel == 3);
			// The next button goes through LoadingScene to level 3 on path 0.
			Assert.Equal(0, Object.FindObjectOfType<LevelMaster>().currentPath);
			// The new runes came back from the save as the level loaded.
			Assert.Equal(runes + 2, GameManager.Master.runeInventory.Sum());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheWorldsLastLevelShowsTheWorldPromptWithItsText()
		{
			// A save whose star lists are empty (a case the level allows for).
			Play(level: Scenes.W2Levels - 1, world: 1, before: gm => gm.w2LevelData = new LevelData[Scenes.W2Levels].Select(d => new LevelData { stars = new int[0] }).ToArray());
			// Three shards make exactly one combine roll.
			lm.currentRuneShards = 3;
			Touch("Obstacles", "FinishLine");
			Assert.True(Shown("WorldFinishedPrompt"));
			Assert.False(Shown("LevelFinishedPrompt"));
			// World index 1 shows the World2 text and hides World1.
			Assert.True(Active("WorldFinishedPrompt/Panel/ContinueSection/WorldEndText/World2"));
			Assert.False(Active("WorldFinishedPrompt/Panel/ContinueSection/WorldEndText/World1"));
			// No star earned: the count ends in one roll of the three shards, then the continue section.
			Send("WorldFinishedPrompt/Panel", "AddBerries");
			Until(() => Shown("CombineRunesPrompt"), 1f / 30f);
			Engine.Run(1.1f, 0.1f);
			Send(Rock, "OnRuneComboFinished");
			Tap("CombineRunesPrompt/ContinueButton");
			Assert.True(Shown("WorldFinishedPrompt/Panel/ContinueSection"));
			Assert.False(Shown(End + "ContinueSection"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void FailAndCaughtPromptsStopTheRunAndRetryAndQuitReloadThroughTheLoadingScene()
		{
			// A player who picked a language, in a game started at the level (the editor's Play): the loading scene
			// on the way opens the download's menu.
			Play(level: 3, before: gm => PlayerPrefs.SetInt("DidPickLanguage", 1));
			// The wait lets the run reach its fourth stage before the roots are touched.
			Until(() => pc.done4);
			Touch("Obstacles", "Roots");
			Until(() => Shown("FailPrompt"));
			Assert.False(lm.running);
			// The fail prompt stops the run and the time scale.
			Assert.Equal(0, Time.timeScale);
			Tap("FailPrompt/RetryButton");
			// Retry sends the loading screen in, and the level is reached again only by way of
			// LoadingScene, so Loaded has to fetch the new objects.
			Assert.Equal("In", Last("LoadingScreen"));
			Until(() => Scene == "LoadingScene");
			Until(() => Scene == Scenes.Level);
			Loaded();
			Assert.Equal(3, lm.currentLevel);
			Assert.Equal("Beta 0.9.3", UI<Text>("PauseMenu/BuildType").text);

			// The Grimmer closes in on the running player.
			Until(() => pc.done4);
			// The Grimmer is placed on the player's collider so it catches the player on the next
			// frames.
			lm.transform.Find("Grimmer").position = pc.transform.GetChild(0).position;
			Until(() => Shown("CaughtPrompt"));
			Assert.False(lm.running);
			Tap("CaughtPrompt/QuitButton");
			// Quitting sets attemptSignUpPrompt and returns to MainMenu with the time scale
			// restored to 1.
			Assert.True(GameManager.Master.attemptSignUpPrompt);
			Until(() => Scene == "MainMenu");
			Assert.Equal(1, Time.timeScale);
			Assert.Equal("Beta 0.9.3", Object.FindObjectOfType<Settings>().transform.Find("BuildType").GetComponent<Text>().text);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void MissingTheTailStopsTheRunUnlessItsStarIsEarned()
		{
			Play();
			lm.AwardStar(0);
			// With the tail's star already awarded, touching the tail shows no prompt. After that
			// star is cleared, the same touch stops the run.
			Touch("Obstacles", "Tail");
			Assert.False(Shown("MissedTailPrompt"));
			lm.stars[0] = 0;
			Touch("Obstacles", "Tail");
			Assert.True(Shown("MissedTailPrompt"));
			Assert.False(lm.running);
			Assert.Equal(0, Time.timeScale);
		}

		[Fact]
		public void ObjectivesShowTargetsAndProgressTurnGreenAndTheButtonsMoveTheCarrot()
		{
			Play(before: gm =>
			{
				// Each world-one level gets a fresh three-star array, and level 0 holds its second
				// star from the save.
				gm.w1LevelData = Enumerable.Range(0, Scenes.W1Levels).Select(i => new LevelData { stars = new int[3] }).ToArray();
				gm.w1LevelData[0].stars[1] = 1;
			});
			Assert.Equal("Out", Last("LoadingScreen/Objectives"));
			Transform loading = UI("LoadingScreen/Objectives/ObjectiveDescriptions"), berries = loading.GetChild(1).GetChild(1);
			string target = lm.objectives[0].objectiveDynamicInts[1].ToString();
			Assert.Equal(target, berries.Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(Color.green, berries.Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().color);
			Assert.Null(berries.Find("DynamicText_IntTotal"));
			// On the loading screen only the second objective's fill shows, matching the saved
			// star. The berry objective shows its target in green, with no total.
			Assert.Equal(new[] { false, true, false }, loading.Cast<Transform>().Select(t => t.Find("Empty/Fill").gameObject.activeSelf));

			for (int i = 0; i < 4; i++)
				Touch("Pickups", "Berry", "PickupCollider");
			Tap("InGame/PauseButton");
			Transform pause = UI("PauseMenu/ObjectiveDescription");
			Assert.Equal(new[] { true, false, false }, pause.Cast<Transform>().Select(t => t.gameObject.activeSelf));
			// After four berry pickups the pause menu shows only the first objective, reading "4"
			// against the target.
			Assert.Equal(new[] { "4", target }, new[] { "DynamicText_IntCurrent", "DynamicText_IntTotal" }.Select(n => pause.GetChild(1).Find(n).GetComponent<TextMeshProUGUI>().text));
			Tap("PauseMenu/ObjectiveButton2");
			Assert.Equal(new[] { false, true, false }, pause.Cast<Transform>().Select(t => t.gameObject.activeSelf));
			// The second objective's button moves the carrot's target to x −214, and the carrot
			// travels left toward it over the next frames.
			Assert.Equal(-214, UI("PauseMenu/CarrotMoveTo").localPosition.x);
			Engine.Frames(30, 0.1f);
			Assert.True(UI("PauseMenu/Carrot").localPosition.x < 0);

			lm.AwardStar(2);
			Assert.Equal("Star", Last("InGame/InGameStar"));
			// AwardStar(2) fills only Star3 in the pause menu. The saved second star does not fill
			// Star2 there.
			Assert.Equal(new[] { false, false, true }, new[] { 1, 2, 3 }.Select(i => Active("PauseMenu/Star" + i + "/Fill")));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheWatchOutPromptHoldsTheRunOnceAndIsNotShownAgain()
		{
			// All world-one prompts are unseen, and run: false keeps Play from waiting for a run
			// the prompt holds back.
			Play(level: 1, before: gm => gm.w1WarningPromptsSeen = new int[Scenes.W1Levels], run: false);
			Assert.True(Shown("WatchOutPrompt"));
			// The prompt shows the image for level 1.
			Assert.Same(lm.watchOutPrompts[1], UI<Image>("WatchOutPrompt/Background").sprite);
			Engine.Run(4f, 0.1f);
			Assert.False(lm.running);
			Tap("WatchOutPrompt/ContinueButton");
			// Continue marks level 1's prompt as seen, and the run then starts.
			Assert.Equal(1, GameManager.Master.w1WarningPromptsSeen[1]);
			Assert.False(Shown("WatchOutPrompt"));
			Until(() => lm.running);

			// The scene is reloaded directly with the same GameManager, so the seen flag survives
			// and the prompt gets no trigger.
			UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Level);
			Loaded();
			Until(() => lm.running);
			Assert.Null(Last("WatchOutPrompt"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void DebugReadOutsShowTimerAndFpsXHidesTheCanvasAndTheSliderSetsTime()
		{
			Debug.isDebugBuild = true;
			Play();
			Assert.True(Active("PauseMenu/DebugButton"));
			Assert.True(Active("InGame/Debug"));
			// Pause, the debug menu, back to the pause menu and on with the game.
			Tap("InGame/PauseButton");
			Tap("PauseMenu/DebugButton");
			Assert.True(Shown("DebugMenu") && !Shown("PauseMenu"));
			Tap("DebugMenu/BackButton");
			Assert.True(Shown("PauseMenu") && !Shown("DebugMenu"));
			Tap("PauseMenu/ResumeButton");
			Until(() => lm.running);
			UI<Toggle>("DebugMenu/TimerToggle").isOn = true;
			UI<Toggle>("DebugMenu/FPSToggle").isOn = true;
			Engine.Frames(20, 0.1f);
			// The timer text matches lm.tv.time. Twenty frames of 0.1 s give an FPS read-out of 1
			// / 0.1 = 10.
			Assert.Equal(lm.tv.time, UI<Text>("InGame/Debug/Timer").text);
			Assert.Equal("10", UI<Text>("InGame/Debug/FPS").text);
			Input.Press(KeyCode.X);
			Engine.Frame();
			Input.Release(KeyCode.X);
			// Pressing X for one frame turns off the interface canvas.
			Assert.False(gi.GetComponent<Canvas>().enabled);
			UI<Slider>("InGame/Debug/TimeSlider").value = 0.5f;
			Engine.Frame();
			// The time slider sets Time.timeScale directly.
			Assert.Equal(0.5f, Time.timeScale);
			Assert.Empty(Debug.Errors);
		}

		GuideMaster Guide { get { return lm.GetComponent<GuideMaster>(); } }

		// The player meets the next guide volumes of the path, a frame apart (each removes itself).
		void Volumes(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Engine.Frame();
				// Child 0 is always the next volume, because each volume removes itself once it is
				// met.
				Transform v = lm.transform.Find("Level/GuideObjects/Path " + (lm.currentPath + 1)).GetChild(0);
				v.SendMessage("OnTriggerEnter", pc.transform.GetChild(0).Find("HazardCollider").GetComponent<Collider>());
			}
		}

		[Fact]
		public void TheTutorialOpensItsVolumesLeadThroughTheStagesToTheFinishAndTheSecondLevelResumesAtTheRunes()
		{
			Play(tutorial: true);
			Assert.Equal(0, Guide.stage);
			Assert.Equal("Welcome to the forest!", Text(Box + "/Plank/GuideText"));
			Assert.Equal("Enter", Last(Box));
			// During the tutorial every hotbar slot starts locked.
			Assert.Equal(new bool[4], Slots());
			// The run carries the player into the first volume.
			Until(() => Guide.stage == 1, 1f / 30f);
			Assert.Equal("Flip", Last(Box));
			// The Flip's OnChangeText event swaps in the next line of text.
			Send(Box, "OnChangeText");
			Assert.Equal("Something is following you...", Text(Box + "/Plank/GuideText"));

			Volumes(2);
			Assert.Equal("Up", Last("InGame/Guide/SwipeGuide"));
			Engine.Frame();
			// One frame after the swipe guide shows, its particles follow the hand's particle
			// root.
			Assert.Equal(UI("InGame/Guide/SwipeGuide/Hand/ParticleRoot").position, UI("InGame/Guide/SwipeGuide/Particles").position);
			Volumes(3);
			Assert.False(Active("InGame/Guide/SwipeGuide"));

			Tap("InGame/PauseButton");
			// Pausing sends the guide box out, and resuming brings it back in.
			Assert.Equal("Exit", Last(Box));
			Tap("PauseMenu/ResumeButton");
			Assert.Equal("Enter", Last(Box));
			Volumes(1);
			Assert.False(Guide.guideActive);
			Touch("Obstacles", "Spikes");
			// A flinch before this volume leads into stage 7, the stage the next test skips
			// without one.
			Volumes(1);
			Assert.Equal(7, Guide.stage);
			Volumes(1);
			Assert.Equal(9, Guide.stage);
			// At stage 9 the arrow is moved to preset " (0)" and fades in.
			Assert.Equal(UI("InGame/Guide/ArrowPresets/ (0)").localPosition, UI("InGame/Guide/Arrow").localPosition);
			Assert.Equal("FadeIn", Last("InGame/Guide/Arrow"));
			Volumes(6);
			Assert.Equal(14, Guide.stage);
			// Six more volumes reach stage 14 and set the Grimmer's gap to 10.
			Assert.Equal(10, lm.transform.Find("Grimmer").GetComponent<Grimmer>().gap);

			// The player swipes past the hazards on the way to the finish line, meeting the last volumes.
			Swipe(22, 0, 150);
			// The strokes are up at z 22, left at 30, down at 37 and up at 97.
			Swipe(30, -150, 0);
			Swipe(37, 0, -150);
			Swipe(97, 0, 150);
			Until(() => Shown("LevelFinishedPrompt"));
			Assert.Equal(16, Guide.stage);
			// Without objectives the finish earns the three stars; then on to the second level.
			Send("LevelFinishedPrompt/Panel", "AddBerries");
			Until(() => Last(End + "Star1") == "Slam", 1f / 30f);
			foreach (string star in new[] { "Star1", "Star2", "Star3" })
				Send(End + star, "LevelEndAwardStar");
			// After the three stars, Next reloads the tutorial scene through LoadingScene.
			Tap(End + "ContinueSection/NextButton");
			Until(() => Scene == "LoadingScene");
			Until(() => Scene == Scenes.Tutorial);
			Loaded();

			// The second level resumes at stage 17 without the Grimmer; its run (over spikes, a log and a mound)
			// leads on to the runes.
			Until(() => Guide.stage == 17);
			Assert.False(lm.transform.Find("Grimmer").gameObject.activeSelf);
			Until(() => Guide.stage == 19);
			// Stage 19 pulses the special rune once.
			Assert.Equal("PulseOnce", Last(Hot + "Rune_Special"));
			Swipe(27, 0, 150);
			Swipe(47, 0, -150);
			Swipe(67, 0, 150);
			Until(() => Guide.stage == 25);
			Assert.Equal(new bool[4], Slots());
			Until(() => Guide.stage == 26);
			// The slots stay locked through stage 25 and open at stage 26, where the magnet rune
			// pulses.
			Assert.Equal(new[] { true, true, true, true }, Slots());
			Assert.Equal("PulseSlow", Last(Hot + "Rune_Magnet"));
			Tap(Hot + "Rune_Magnet");
			Assert.Equal(0, pc.usableRunes[1]);
			// Tapping the magnet spends it, leaving usable runes and the saved inventory at zero.
			Assert.Equal(new int[4], GameManager.Master.runeInventory);
			Until(() => Shown("LevelFinishedPrompt"));
			Assert.Equal(29, Guide.stage);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void WithoutAFlinchTheTutorialSkipsStageSeven()
		{
			Play(tutorial: true, run: false);
			Volumes(8);
			// Eight volumes without a flinch reach stage 8 and show its no-scratch line.
			Assert.Equal(8, Guide.stage);
			Assert.Equal("Not a scratch, keep it up!", Text(Box + "/Plank/GuideText"));
		}

		[Fact]
		public void LaterPathsSkipTheTutorial()
		{
			Play(2, before: gm => gm.runeInventory = new[] { 2, 2, 2, 2 }, run: false, tutorial: true);
			// On path 2 the tutorial scene has no GuideMaster; Unity reports the missing component
			// as null. Objectives are used, and the slots open with two runes each.
			Assert.True(Guide == null);
			Assert.True(lm.useObjectives);
			Assert.Equal(new[] { true, true, true, true }, Slots());
			Assert.Empty(Debug.Errors);
		}
	}
}
