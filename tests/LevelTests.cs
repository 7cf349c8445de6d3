// Level play in the example's level scene: setup, the intro and run, controls, hazards, pickups, the
// special attack, the chase, the finish line and the world objects.
using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.TestGame;

namespace Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it, so pc, lm and body
	/// never carry over between tests and are only valid once Load has run.
	/// </summary>
	public class LevelTests : IDisposable
	{
		PlayerController pc;
		LevelMaster lm;
		/// <summary>
		/// Lane changes show on this object's localPosition.x (tests expect -3, 0 or 3) and jumps
		/// on its position.y, while the parent above the controller carries the path tween.
		/// </summary>
		Transform body;

		/// <summary>
		/// Load sets the static Debug.isDebugBuild, so it is reset here; otherwise a debug test
		/// would leave key input enabled for whichever test runs next.
		/// </summary>
		public void Dispose() { Debug.isDebugBuild = false; }

		// The level as the editor's Play starts it, for a returning player (watch-out prompts seen).
		void Load(int level = 0, int character = 0, bool debug = true, Action<GameManager> before = null)
		{
			// Set before TestGame.Start so the scene comes up already in the chosen mode; the
			// swipe tests pass false so debug keys are ignored.
			Debug.isDebugBuild = debug;
			TestGame.Start(Scenes.Level);
			GameManager gm = GameManager.Master;
			// The selections are written after Start but before the first Engine.Frame, so the
			// level's setup reads them on that frame.
			gm.currentLevel = level;
			// For example, level 2 gives path 2 here, which the setup test then finds as
			// lm.currentPath and as the "Path 3" child.
			gm.currentPath = level % Scenes.Paths;
			gm.currentCharacter = character;
			gm.w1WarningPromptsSeen = Enumerable.Repeat(1, Scenes.W1Levels).ToArray();
			// Runs after the defaults above so a test can add or override state such as
			// w1LevelData, skins, berries or upgradeStages.
			before?.Invoke(gm);
			// The lookups below only work after this frame, once the scene's objects have started.
			Engine.Frame();
			pc = Object.FindObjectOfType<PlayerController>();
			lm = Object.FindObjectOfType<LevelMaster>();
			body = pc.transform.GetChild(0);
		}

		// Through the intro until the run has begun and the interface's countdown has let go.
		void Run(int level = 0, Action<GameManager> before = null, bool debug = true)
		{
			// debug is passed through so Run can also start a non-debug level for the swipe tests.
			Load(level, debug: debug, before: before);
			StartRunning();
		}

		void StartRunning()
		{
			// Both waits must pass before a test sends input; the debug-key test shows that a key
			// pressed before this leaves the body at x 0.
			Until(() => pc.done2, 0.1f);
			Until(() => Time.timeScale > 0f, 0.1f);
		}

		/// <summary>
		/// A tap over two frames: one frame with the key held so the controller sees the press,
		/// then one with it released.
		/// </summary>
		static void Key(KeyCode key)
		{
			Input.Press(key);
			Engine.Frame();
			Input.Release(key);
			Engine.Frame();
		}

		// Brings an obstacle or pickup of the current path to the running player, as the run would bring the
		// player to it.
		Transform Place(string set, string name, float ahead = 1f)
		{
			// Path children are numbered from 1, so currentPath 0 maps to "Path 1". Transform.Find
			// returns null for a missing name, and the next line would then throw.
			Transform t = lm.transform.Find("Level/" + set + "/Path " + (lm.currentPath + 1) + "/" + name);
			// The point lies ahead along the parent's forward, the object the path tween moves;
			// the default is one unit ahead.
			Vector3 at = body.position + pc.transform.parent.forward * ahead;
			// Only x and z are moved; the object keeps its own height so it stays where it sits on
			// the ground.
			t.position = new Vector3(at.x, t.position.y, at.z);
			return t;
		}

		/// <summary>
		/// Looked up anew on each use rather than cached in a field.
		/// </summary>
		Grimmer Grimmer { get { return lm.transform.Find("Grimmer").GetComponent<Grimmer>(); } }
		/// <summary>
		/// Every AudioSource under GlobalAudio, nested ones such as FX included, so a test can
		/// check which voice or effect clip has been assigned.
		/// </summary>
		static string[] Sounds { get { return GameObject.Find("GlobalAudio").GetComponentsInChildren<AudioSource>().Select(s => s.clip.name).ToArray(); } }

		[Fact]
		public void SetupCopiesSelectionsKeepsThePathPlacesTheSkinAndLightsTheNight()
		{
			Load(level: 2, character: 1, before: gm =>
			{
				gm.currentFreiaSkin = 1;
				gm.w1LevelData = Enumerable.Range(0, Scenes.W1Levels).Select(i => new LevelData { stars = new int[3] }).ToArray();
				gm.w1LevelData[2].stars = new[] { 1, 0, 1 };
			});
			Assert.Equal(2, lm.currentPath);
			// Only the chosen path's obstacles and pickups remain, so Single() fails if any other
			// path is left behind.
			Assert.Equal("Path 3", lm.transform.Find("Level/Obstacles").Cast<Transform>().Single().name);
			Assert.Equal("Path 3", lm.transform.Find("Level/Pickups").Cast<Transform>().Single().name);
			Assert.Equal("SplineController", lm.transform.Find("SplineControllers").GetChild(2).name);
			Assert.Equal("Placeholder", body.GetChild(0).name);
			Assert.Equal("Freydis Skin 1(Clone)", body.GetChild(1).name);
			Assert.Equal("FreiaHead", pc.head.tag);
			Assert.Same(pc.GetComponent<Animator>(), pc.a);
			Assert.Equal("Freydis", pc.a.runtimeAnimatorController.name);
			Assert.Equal("Freydis Avatar", pc.a.avatar.name);
			Assert.True(lm.transform.Find("Moonlight").GetComponent<Light>().enabled);
			Assert.False(lm.transform.Find("Sunlight").GetComponent<Light>().enabled);
			Assert.Equal("Lightmap-0_night_color", LightmapSettings.lightmaps[0].lightmapColor.name);
			Assert.Equal("Night Sky", RenderSettings.skybox.name);
			// Indices of the objectives marked as tracked; for level 2 these are 8, 9 and 11.
			Assert.Equal(new[] { 8, 9, 11 }, Enumerable.Range(0, lm.trackedObjectives.Length).Where(i => lm.trackedObjectives[i]));
			Transform stars = GameManager.Master.globalInterface.transform.Find("LevelFinishedPrompt").GetChild(0);
			// The saved stars { 1, 0, 1 } for level 2 give Star1 and Star3 the Slam trigger and
			// leave Star2 without it.
			Assert.Equal(new[] { true, false, true }, new[] { "Star1", "Star2", "Star3" }.Select(s => stars.Find(s).GetComponent<Animator>().triggers.Contains("Slam")));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void IntroStartsTheTweensAtTheirTimesThenThePlayerRunsTheTweenAndScores()
		{
			Load();
			// One second into the intro the lane-drawer tweens have started but the player's path
			// tween has not; that tween and the camera rig's start only once done2 is set.
			Engine.Run(1f, 0.1f);
			Assert.NotNull(lm.transform.Find("LaneDrawerLookAt").GetComponent<iTween>());
			Assert.NotNull(lm.transform.Find("LaneDrawer").GetComponent<iTween>());
			Assert.Null(pc.transform.parent.GetComponent<iTween>());
			Until(() => pc.done2, 0.1f);
			Transform rig = pc.transform.parent.parent;
			Assert.NotNull(rig.Find("LookAtHead").GetComponent<iTween>());
			Assert.NotNull(rig.Find("LookAtPos").GetComponent<iTween>());
			Assert.NotNull(pc.transform.parent.GetComponent<iTween>());
			Assert.True(rig.Find("Camera").GetComponent<CameraController>().canUpdate);
			Engine.Frame();
			// One frame after the run starts, a single spline controller is left and the
			// editor-only spline objects are gone.
			Assert.Equal(1, lm.transform.Find("SplineControllers").childCount);
			Assert.Null(lm.transform.Find("SplineControllerEditors"));

			Until(() => pc.levelProgress > 0.1f);
			Assert.True(Grimmer.gameObject.activeSelf);
			// The player's parent should sit at iTween.PointOnPath of path 0's nodes for the same
			// progress fraction, within 0.2 units.
			Vector3 expected = iTween.PointOnPath(Scenes.PathNodes(0), pc.levelProgress);
			Assert.InRange(Vector3.Distance(expected, pc.transform.parent.position), 0f, 0.2f);
			Assert.Equal(pc.transform.position.z, rig.Find("Camera").position.z, 3);
			float score = lm.currentScore;
			Engine.Frame();
			// Distance score per frame is 10 × multiplier × deltaTime; for example, a multiplier
			// of 2 and a 0.1 s frame add 2 points.
			Assert.Equal(score + 10 * lm.currentScoreMult * Time.deltaTime, lm.currentScore, 3);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void DebugKeysChangeLanesJumpAndSlideOnlyOnceTheRunHasStarted()
		{
			Load();
			Key(KeyCode.D);
			Engine.Run(1f);
			// The D press came before StartRunning, so the lane is unchanged.
			Assert.Equal(0f, body.localPosition.x);
			StartRunning();
			Key(KeyCode.D);
			Engine.Run(1f);
			Assert.Equal(3f, body.localPosition.x);
			Key(KeyCode.D);
			Engine.Run(1f);
			// A second D from the rightmost lane at 3 is ignored, so lanes are clamped to -3..3.
			Assert.Equal(3f, body.localPosition.x);
			Key(KeyCode.A);
			Key(KeyCode.A);
			// Two A presses go 3 → 0 → -3; the extra half second allows for the two-lane move.
			Engine.Run(1.5f);
			Assert.Equal(-3f, body.localPosition.x);

			Key(KeyCode.W);
			Assert.Equal(1, pc.a.GetInteger("vDir"));
			Assert.True(lm.didJump);
			Assert.True(body.GetComponent<Rigidbody>().velocity.y > 0f);
			// A jump plays either of two voice clips, so both are accepted.
			Assert.Contains(Sounds, s => s == "Tryggvi Voice 5" || s == "Tryggvi Voice 6");
			// The body comes back down onto the ground, where the landing clip calls OnLand.
			Engine.Run(2f);
			Assert.Equal(0f, body.position.y, 2);
			pc.SendMessage("OnLand");
			Key(KeyCode.S);
			Assert.Equal(-1, pc.a.GetInteger("vDir"));
			Assert.True(lm.didSlide);
			Assert.Contains("Slide", Sounds);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void SwipesMoveThePlayerAndKeysDoNothingOutsideADebugBuild()
		{
			Run(debug: false);
			Key(KeyCode.D);
			Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(500, 900), phase = TouchPhase.Began });
			Engine.Frame();
			Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(390, 910), phase = TouchPhase.Moved });
			Engine.Run(1f);
			// Had D worked the body would have reached 3 and the swipe would only bring it back to
			// 0. The stroke is 110 pixels left and 10 up, which moves one lane to -3.
			Assert.Equal(-3f, body.localPosition.x);
		}

		[Fact]
		public void StrokesTooShortOrTooSlowAreNoSwipes()
		{
			Run(debug: false);
			Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(500, 900), phase = TouchPhase.Began });
			Engine.Frame();
			// An 80-pixel stroke that ends is not enough for a swipe, while the 110-pixel stroke
			// in the previous test was.
			Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(580, 900), phase = TouchPhase.Ended });
			Engine.Frame();
			Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(500, 900), phase = TouchPhase.Began });
			Engine.Frame();
			Engine.Run(0.6f);
			// This 300-pixel move comes 0.6 s after the touch began, too late to count.
			Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(800, 900), phase = TouchPhase.Moved });
			Engine.Run(1f);
			Assert.Equal(0f, body.localPosition.x);
		}

		[Fact]
		public void ADayFlinchCostsFourGapSlowsTheChaseAndGivesASecondOfImmunity()
		{
			Run();
			int flinches = 0;
			pc.e_OnFlinch += () => flinches++;
			// Level 0 with nothing placed by hand, so the first flinch comes from the path's own
			// obstacles.
			Until(() => flinches > 0);
			Assert.Equal(4f, Grimmer.gap, 3);
			Assert.Contains("GenericInjury", pc.a.triggers);
			Assert.Contains("Shake", Camera.main.GetComponent<Animator>().triggers);
			Engine.Run(0.5f);
			// Still one flinch half a second later, which covers the immunity after a hit.
			Assert.Equal(1, flinches);
			Until(() => pc.slowTimeRemaining <= 0f);
			Assert.Equal(4f, Grimmer.gap, 3);
			Engine.Run(1f);
			// Once the slowdown ends, the gap grows again, by about 0.6 in the next second.
			Assert.Equal(4.6f, Grimmer.gap, 1);
		}

		[Fact]
		public void OnANightPathOneFlinchLetsTheGrimmerCatchThePlayer()
		{
			Run(level: 2);
			bool caught = false;
			pc.e_OnCaught += () => caught = true;
			// Waits for the gap to reach 8 before F forces a flinch, so dropping it straight to 0
			// shows a night flinch takes the whole gap and sets no slowdown.
			Until(() => Grimmer.gap == 8f);
			Key(KeyCode.F);
			Assert.Equal(0f, Grimmer.gap, 3);
			Assert.Equal(0f, pc.slowTimeRemaining);
			Until(() => Grimmer.transform.GetChild(0).GetComponent<Animator>().triggers.Contains("Grab"), seconds: 10f);
			Assert.InRange(Vector3.Distance(Grimmer.transform.position, body.position), 0f, 1.1f);
			Assert.False(caught);
			// At the grab, the path tween is stopped and the lane drawer is finished, but the
			// caught event only fires within the next 1.1 s.
			Assert.False(pc.transform.parent.GetComponent<iTween>().isRunning);
			Assert.True(lm.transform.Find("LaneDrawer").GetComponent<LaneDrawer>().finished);
			Engine.Run(1.1f, 0.1f);
			Assert.True(caught);
		}

		[Fact]
		public void TheGrimmerCatchingThePlayerDuringTheIntroStillEndsTheRun()
		{
			Load();
			bool caught = false;
			pc.e_OnCaught += () => caught = true;
			Until(() => Grimmer.gameObject.activeSelf, 0.1f);
			// Putting the Grimmer on the player during the intro, before done2, still has to raise
			// e_OnCaught without errors.
			Grimmer.transform.position = body.position;
			Engine.Run(1.1f, 0.1f);
			Assert.True(caught);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AnInstafailStopsTheRunAndFailsASecondLater()
		{
			Run();
			bool failed = false;
			pc.e_OnFail += () => failed = true;
			Place("Obstacles", "Roots");
			// Roots stop the path tween within a second, but e_OnFail fires only within the 1.1 s
			// that follows.
			Until(() => !pc.transform.parent.GetComponent<iTween>().enabled, seconds: 1f);
			Assert.False(failed);
			Engine.Run(1.1f, 0.1f);
			Assert.True(failed);
		}

		[Fact]
		public void APitfallDropsThePlayerWithTheLowerVoiceAndFails()
		{
			Run();
			bool failed = false;
			pc.e_OnFail += () => failed = true;
			Place("Obstacles", "Pitfall");
			Until(() => pc.a.triggers.Contains("Pitfall"), seconds: 1f);
			// The player's fall voice is played at pitch 0.78.
			Assert.Equal(0.78f, GameObject.Find("GlobalAudio/FX/Freydis Voice 10").GetComponent<AudioSource>().pitch);
			Engine.Run(1.1f, 0.1f);
			Assert.True(failed);
		}

		[Fact]
		public void AJumpOverSpikesCountsOnceTowardItsObjectiveAndEarnsTheStarAndNoJumpStartsInTheAir()
		{
			Run();
			int stars = 0, flinches = 0;
			// Only awards for star index 2 are counted, so stars is 1 after exactly one award for
			// the jump objective.
			lm.e_OnStarAwarded += i => stars += i == 2 ? 1 : 0;
			pc.e_OnFlinch += () => flinches++;
			Key(KeyCode.W);
			Engine.Run(0.2f);
			Assert.True(body.position.y > 1f);
			// Cleared by hand so the next line shows whether a W pressed in the air started a new
			// jump; it must not.
			lm.didJump = false;
			Key(KeyCode.W);
			Assert.False(lm.didJump);
			// The spikes are placed under the airborne player, who passes over them without a
			// flinch.
			Place("Obstacles", "Spikes");
			Engine.Run(0.5f);
			Assert.Equal(1, lm.objectives[0].objectiveDynamicIntProgress[2]);
			Assert.Equal(1, stars);
			Assert.Equal(0, flinches);
		}

		[Fact]
		public void ASlideUnderALogCountsTheSlideAndHurtsNothing()
		{
			Run(level: 1);
			int flinches = 0;
			pc.e_OnFlinch += () => flinches++;
			Key(KeyCode.S);
			Place("Obstacles", "FallenLog");
			Engine.Run(0.5f);
			Assert.Equal(0, flinches);
			// Objective 1's progress slot 2 counts the slide, yet star 2 stays unearned on this
			// level.
			Assert.Equal(1, lm.objectives[1].objectiveDynamicIntProgress[2]);
			Assert.Equal(0, lm.stars[2]);
		}

		[Fact]
		public void TriggersSetTheBirdGoingAndTheSnakeStrikes()
		{
			Run();
			Transform bird = Place("Obstacles", "Bird");
			Engine.Run(0.2f);
			Assert.True(bird.GetChild(0).GetChild(0).GetComponent<Animator>().enabled);
			Assert.True(bird.GetChild(0).GetComponent<iTween>().isRunning);
			// A snake beside the player's lane strikes across at the player, not back to where the run began.
			Transform snake = Place("Obstacles", "Snake");
			// The snake sits one unit to the right of the lane, so facing with forward.x below
			// -0.7, more than about 45° toward -x, means it turns toward the player.
			snake.position += Vector3.right;
			Engine.Run(0.2f);
			Assert.Contains("strike", snake.GetChild(0).GetChild(0).GetComponent<Animator>().triggers);
			Assert.True(snake.GetChild(0).forward.x < -0.7f);
			// The hazards carry distinct ids, 10 for the bird and 11 for the snake.
			Assert.Equal(10, bird.Find("Hitbox").GetComponent<HazardObject>().id);
			Assert.Equal(11, snake.Find("Hitbox").GetComponent<HazardObject>().id);
		}

		[Fact]
		public void TheProtectionSphereTurnsADestroyableHazardToDustThatGoesAfterTwoSeconds()
		{
			Run();
			pc.forceBuff[0] = true;
			Until(() => pc.buffsActive[0], seconds: 1f);
			Transform beetle = Place("Obstacles", "Beetle");
			Engine.Run(0.2f);
			// Unity's overloaded == reports a destroyed object as null; Assert.Null would check
			// the C# reference, which is still set.
			Assert.True(beetle == null);
			GameObject dust = GameObject.Find("Dust(Clone)");
			Assert.NotNull(dust);
			Engine.Run(2f);
			Assert.True(dust == null);
		}

		[Fact]
		public void BerriesChainTheirPitchAndMelonsTailsAndShardsScore()
		{
			Run();
			Transform first = lm.transform.Find("Level/Pickups/Path 1").GetChild(0);
			Until(() => lm.currentBerries == 8, seconds: 5f);
			AudioSource[] berries = GameObject.Find("GlobalAudio").GetComponentsInChildren<AudioSource>().Where(s => s.clip.name == "Berry").ToArray();
			// Each berry in the chain raises its clip's pitch, reaching 1.2 by the eighth.
			Assert.Equal(1.2f, berries.Max(s => s.pitch), 3);
			Assert.Equal(1, lm.stars[1]);
			Assert.True(first == null);

			int mult = lm.currentScoreMult;
			float score = lm.currentScore, fill = pc.specialAttackFillPercent;
			Place("Pickups", "Melon");
			Engine.Run(0.2f);
			// A melon adds 5 berries, 8 to 13, and 0.05 to the special-attack fill.
			Assert.Equal(13, lm.currentBerries);
			Assert.InRange(pc.specialAttackFillPercent - fill - 0.05f, 0f, 0.01f);
			// The 20-point band leaves room for distance score earned in the same 0.2 s on top of
			// 250 × multiplier.
			Assert.InRange(lm.currentScore - score - 250 * mult, 0f, 20f);
			bool tail = false;
			pc.e_TailPickup += () => tail = true;
			Place("Pickups", "Tail");
			Engine.Run(0.2f);
			Assert.True(tail);
			Assert.Equal(1, lm.stars[0]);
			Place("Pickups", "RuneShard");
			Engine.Run(0.2f);
			Assert.Equal(1, lm.currentRuneShards);
		}

		[Fact]
		public void RuneBuffsLastByTheirUpgradeStagesAndEndInOrder()
		{
			Run(before: gm => gm.upgradeStages = new[] { 5, 2, 0, 1 });
			var ended = new System.Collections.Generic.List<int>();
			pc.e_BuffEnded += ended.Add;
			for (int i = 0; i < 4; i++)
				pc.forceBuff[i] = true;
			Until(() => pc.buffsActive.All(b => b), seconds: 1f);
			// Remaining seconds just after all four start: upgrade stages { 5, 2, 0, 1 } give 14,
			// 10, 8 and 6, so the buffs end in the order 3, 2, 1, 0.
			Assert.Equal(new[] { 14f, 10f, 8f, 6f }, pc.buffExpirationTime.Select(t => (float)Math.Round(t - Time.time)));
			Assert.True(body.Find("ProtectionSphere").gameObject.activeSelf);
			Assert.True(body.Find("Magnet").gameObject.activeSelf);
			Assert.Equal(12f, pc.shiftSpeed);
			Until(() => ended.Count == 4, seconds: 30f);
			Assert.Equal(new[] { 3, 2, 1, 0 }, ended);
			// With every buff over, shift speed is back from 12 to 8 and the first time-scale slot
			// is back to 1.
			Assert.Equal(8f, pc.shiftSpeed);
			Assert.Equal(1f, lm.currentTimeScale[0]);
			Assert.False(body.Find("Magnet").gameObject.activeSelf);
			Assert.Contains("Exit", body.Find("ProtectionSphere").GetComponent<Animator>().triggers);
		}

		[Fact]
		public void TheSpecialAttackRidesThePathAheadAndExplodesBySizeOfItsUpgrade()
		{
			Run(before: gm => gm.upgradeStages = new[] { 0, 0, 0, 4 });
			Key(KeyCode.Space);
			Assert.Contains("Shoot", pc.a.triggers);
			GameObject shot = GameObject.Find("Projectile(Clone)");
			Assert.True(shot.transform.Find("Tryggvi").gameObject.activeSelf);
			Transform beetle = Place("Obstacles", "Beetle", 5f);
			Engine.Run(1f);
			// After a second the shot is more than 3 units ahead and has destroyed the beetle
			// placed 5 units out.
			Assert.True(shot.transform.position.z > body.position.z + 3f);
			Assert.True(beetle == null);
			// Fired again in flight, the new shot starts at the player.
			Key(KeyCode.Space);
			shot = GameObject.Find("Projectile(Clone)");
			Assert.InRange(shot.transform.position.z - body.position.z, -1f, 1f);
			Until(() => GameObject.Find("Explosion(Clone)") != null, seconds: 3f);
			// Upgrade stage 4 for the attack gives an explosion scaled to 2.
			Assert.Equal(2f, GameObject.Find("Explosion(Clone)").transform.localScale.x, 3);
			Engine.Run(1.1f);
			Assert.True(shot == null);
			Assert.Null(GameObject.Find("Explosion(Clone)"));
			// A shot fired in the second after an explosion is not cleaned up with it.
			Key(KeyCode.Space);
			// Fires, waits for the explosion, then fires again within its second. After 1.1 s the
			// explosion's cleanup has passed, yet the newer shot still exists.
			Until(() => GameObject.Find("Explosion(Clone)") != null, seconds: 4f);
			Key(KeyCode.Space);
			shot = GameObject.Find("Projectile(Clone)");
			Engine.Run(1.1f);
			Assert.True(shot != null);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AtTheFinishLineTheLevelCompletesKeepsScoreStarsAndBerriesAndSaves()
		{
			Run(before: gm =>
			{
				gm.berries = 100;
				gm.w1LevelData = Enumerable.Range(0, Scenes.W1Levels).Select(i => new LevelData { stars = new int[3] }).ToArray();
				gm.w1LevelData[0].stars = new[] { 0, 0, 1 };
			});
			// Hazards are ignored so the run can reach the finish line on its own within 45 s.
			pc.ignoreHazards = true;
			float score = 0;
			// Captured inside the handler so the saved score is compared with the value at the
			// moment of completion.
			pc.e_OnLevelComplete += () => score = lm.currentScore;
			Until(() => lm.levelComplete, 0.1f, 45f);
			Assert.Equal(0f, Time.timeScale);
			// The level completes while progress is still between 0.95 and 0.97, short of the
			// path's end.
			Assert.InRange(pc.levelProgress, 0.95f, 0.97f);
			Assert.Equal(13, lm.currentBerries);
			Assert.Equal(new[] { 0, 1, 0 }, lm.stars);
			LevelData saved = GameManager.Master.w1LevelData[0];
			// The new stars { 0, 1, 0 } merge with the saved { 0, 0, 1 } to give { 0, 1, 1 }, and
			// the berries add up as 100 + 13 = 113.
			Assert.Equal(new[] { 0, 1, 1 }, saved.stars);
			Assert.Equal((int)score, saved.score);
			Assert.Equal(113, GameManager.Master.berries);
			Assert.Equal(1, GameManager.Master.w1LevelNewUnlock[1]);
			Engine.Frame();
			// The save file appears only after one more frame.
			Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/master.dat"));
		}

		[Fact]
		public void WorldObjectsShowDetailByDistanceSpinWaveRollAndSettle()
		{
			Load();
			Transform scenery = lm.transform.Find("Level/Scenery");
			Transform wagon = lm.transform.Find("Level/Obstacles/Path 1/Wagon");
			// The wagon's start trigger is moved onto the player so the cart starts rolling while
			// the scene is still in its intro.
			wagon.Find("StartTrigger").position = body.position;
			Engine.Run(1f);
			Renderer[] detail = { scenery.Find("Terrain 0/LOD0/Grass").GetComponent<Renderer>(), scenery.Find("Terrain 1/LOD0/Grass").GetComponent<Renderer>(), scenery.Find("Terrain 2/LOD0/Grass").GetComponent<Renderer>() };
			Renderer[] far = { scenery.Find("Terrain 0/LOD1/GrassFar").GetComponent<Renderer>(), scenery.Find("Terrain 1/LOD1/GrassFar").GetComponent<Renderer>(), scenery.Find("Terrain 2/LOD1/GrassFar").GetComponent<Renderer>() };
			// With the player by terrain 0, its near grass is drawn, terrain 1 shows only far
			// grass, and terrain 2 shows neither.
			Assert.Equal(new[] { true, false, false }, detail.Select(r => r.enabled));
			Assert.Equal(new[] { false, true, false }, far.Select(r => r.enabled));
			// The blades turn 45° per second; localEulerAngles wraps at 360, so this only matches
			// while Time.time is under 8 s.
			Assert.Equal(45f * Time.time, scenery.Find("Windmill/Blades").localEulerAngles.z, 2);
			Vector4 offset = scenery.Find("Lake").GetComponent<Renderer>().sharedMaterial.GetVector("_WaveOffset");
			// For example, at 1 s the offset is 9 × 1 / 20 × 0.063 = 0.02835, and Mathf.Repeat
			// keeps it within 0..1.
			Assert.Equal(Mathf.Repeat(9f * Time.time / 20f * 0.063f, 1f), offset.x, 3);
			PropObject rock = scenery.Find("Rock 0").GetComponent<PropObject>();
			rock.SetOnGround();
			// SetOnGround settles the rock at a height of 0.2.
			Assert.Equal(0.2f, rock.transform.position.y, 3);

			Transform cart = wagon.Find("Cart1");
			Assert.True(cart.Find("Wheels").GetComponent<Animator>().enabled);
			Engine.Run(3f, 0.1f);
			Assert.False(cart.GetComponent<iTween>().enabled);
			Assert.False(cart.Find("Wheels").GetComponent<Animator>().enabled);
			// Within 3 s the cart's tween and wheel animation have stopped, with the cart at an x
			// between 8 and 11.
			Assert.InRange(cart.position.x, 8f, 11f);
			Until(() => !scenery.Find("MineCart/Cart").GetComponent<Animator>().enabled, 0.1f, 10f);
		}
	}
}
