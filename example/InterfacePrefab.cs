// The in-game interface prefab for a language, as GameManager instantiates it in the level scene: one
// canvas with GlobalInterface and Settings (and the settings menus), the heads-up display, the pause
// menu, the loading screen, the level and world end prompts, the rune combination, the fail prompts
// and the tutorial's guide, with the names and components the scripts look up and the buttons wired
// as the editor wires them.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.MenuParts;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>The hotbar's rune slots in rune order: protection, magnet, score boost, special.</summary>
		public static readonly string[] RuneSlots = { "Rune_Protection", "Rune_Magnet", "Rune_ScoreX", "Rune_Special" };

		/// <summary>
		/// The settings parts are built under the root before InterfaceParts.Build. This lets the
		/// pause menu's lookups of SettingsMenu, DebugMenu and the root's Settings find them when
		/// they exist.
		/// </summary>
		static partial void InterfacePrefab(int language, ref GameObject prefab)
		{
			GameObject root = Engine.Prefab("GlobalInterface");
			root.AddComponent<Canvas>();
			GlobalInterface gi = root.AddComponent<GlobalInterface>();
			SettingsObject(root.transform, language);
			InterfaceParts.Build(root.transform, gi, language);
			prefab = root;
		}

		/// <summary>The tutorial's prompts by stage (English, Icelandic); stage 7 follows a flinch, 8 a clean run.</summary>
		static readonly string[][] GuideTexts =
		{
			new[] { "Welcome to the forest!", "Velkomin í skóginn!" }, new[] { "Something is following you...", "Eitthvað eltir þig..." },
			new[] { "Run along the three lanes.", "Hlauptu eftir brautunum þremur." }, new[] { "Swipe up to jump.", "Strjúktu upp til að hoppa." },
			new[] { "Swipe left or right to change lanes.", "Strjúktu til hliðar til að skipta um braut." }, new[] { "Swipe down to slide.", "Strjúktu niður til að renna þér." },
			new[] { "Well done!", "Vel gert!" }, new[] { "Ouch! Every hit lets the Grimmer catch up.", "Æ! Hvert högg hleypir Grimmernum nær." },
			new[] { "Not a scratch, keep it up!", "Engin skráma, haltu áfram!" }, new[] { "This is your score.", "Þetta eru stigin þín." },
			new[] { "These are your berries.", "Þetta eru berin þín." }, new[] { "This shows how far you have come.", "Þetta sýnir hve langt þú ert kominn." },
			new[] { "Keep running!", "Haltu áfram að hlaupa!" }, new[] { "The flower multiplies your score.", "Blómið margfaldar stigin þín." },
			new[] { "A hit resets the flower.", "Högg núllstillir blómið." }, new[] { "Here comes the Grimmer!", "Hér kemur Grimmerinn!" },
			new[] { "Run to the finish line!", "Hlauptu í mark!" }, new[] { "Welcome back!", "Velkomin aftur!" },
			new[] { "Runes help you on your way.", "Rúnir hjálpa þér á leiðinni." }, new[] { "These are your runes.", "Þetta eru rúnirnar þínar." },
			new[] { "Each rune works for a while.", "Hver rún virkar í smá stund." }, new[] { "The magnet pulls in berries.", "Segullinn dregur að sér ber." },
			new[] { "The score rune doubles your flower.", "Stigarúnin tvöfaldar blómið." }, new[] { "The protection rune shields you.", "Verndarrúnin hlífir þér." },
			new[] { "The special rune clears the way.", "Sérrúnin ryður brautina." }, new[] { "One rune at a time.", "Ein rún í einu." },
			new[] { "Try the magnet!", "Prófaðu segulinn!" }, new[] { "Try the score rune!", "Prófaðu stigarúnina!" },
			new[] { "Try the protection rune!", "Prófaðu verndarrúnina!" }, new[] { "Try the special rune!", "Prófaðu sérrúnina!" },
		};
		/// <summary>Guide volumes along the first two paths: (z, action) with 0 advance, 1 hide, 2 show, 3 start the Grimmer.</summary>
		static readonly (float z, int action)[][] GuideVolumes =
		{
			new[] { (6f, 0), (12f, 0), (18f, 0), (30f, 0), (45f, 0), (60f, 0), (66f, 1), (72f, 2), (80f, 0), (86f, 0), (92f, 0), (98f, 0), (104f, 0),
				(110f, 0), (116f, 3), (122f, 0), (128f, 0), (134f, 1) },
			new[] { (10f, 0), (20f, 0), (30f, 0), (40f, 0), (50f, 0), (60f, 0), (70f, 0), (80f, 0), (90f, 0), (100f, 0), (110f, 0), (120f, 0), (130f, 1) },
		};

		/// <summary>
		/// The tutorial in the level scene (the game's first levels): GuideMaster on the level's root with its
		/// prompts per language, no objectives, and guide volumes across the lanes of the first two paths.
		/// </summary>
		public static void TutorialParts(Transform level)
		{
			GuideMaster guide = level.gameObject.AddComponent<GuideMaster>();
			// One GuideStrings per language takes column l of every GuideTexts row, so
			// guideStrings[stage] is that stage's prompt.
			guide.guideTextStrings = Enumerable.Range(0, Languages).Select(l => new GuideStrings { guideStrings = GuideTexts.Select(t => t[l]).ToArray() }).ToArray();
			level.GetComponent<LevelMaster>().useObjectives = false;
			// No tail race: without objectives a picked-up tail earns no star, so its trigger would stop every run.
			foreach (string set in new[] { "Obstacles", "Pickups" })
				UnityEngine.Object.DestroyImmediate(level.Find("Level/" + set + "/Path 1/Tail").gameObject);
			// Only paths 1 and 2 get volumes, one per entry. For example, path 1's entry (116, 3)
			// puts a volume at z 116 that starts the Grimmer.
			for (int p = 0; p < GuideVolumes.Length; p++)
				foreach ((float z, int action) in GuideVolumes[p])
				{
					// Each volume is named "Guide " plus its z and goes under the guide set that
					// GameScene created for that path and left inactive.
					GameObject volume = Child(level.Find("Level/GuideObjects/Path " + (p + 1)), "Guide " + z, typeof(BoxCollider), typeof(GuideObject));
					volume.transform.position = new Vector3(0, 0, z);
					// 10 wide spans the three lanes; 5 tall with its centre at 2.5 puts its bottom
					// on the ground.
					volume.GetComponent<BoxCollider>().size = new Vector3(10, 5, 1);
					volume.GetComponent<BoxCollider>().center = new Vector3(0, 2.5f, 0);
					volume.GetComponent<BoxCollider>().isTrigger = true;
					volume.GetComponent<GuideObject>().actionIndex = action;
				}
		}
	}

	/// <summary>
	/// Short wrappers over MenuParts: Child goes through UiNode, Panel through FadePanel and Label
	/// through TextLabel. Tap goes through SoundControl and then adds an Image and its listeners.
	/// </summary>
	static class InterfaceParts
	{
		static GameObject Child(Transform parent, string name, params Type[] components) { return UiNode(parent, name, components); }

		static Transform Panel(Transform parent, string name) { return FadePanel(parent, name).transform; }

		static TextMeshProUGUI Label(Transform parent, string name, string text = "") { return TextLabel(parent, name, text); }

		/// <summary>
		/// Listeners are added in argument order, and a click runs them in that order.
		/// </summary>
		static Button Tap(Transform parent, string name, params UnityAction[] calls)
		{
			Button b = SoundControl<Button>(parent, name);
			b.gameObject.AddComponent<Image>();
			foreach (UnityAction call in calls) b.onClick.AddListener(call);
			return b;
		}

		/// <summary>
		/// The GlobalInterface fields are set first because EndPrompt reads gi.worldEndText. InGame
		/// is built before PauseMenu, which looks up InGame/PauseButton.
		/// </summary>
		public static void Build(Transform root, GlobalInterface gi, int language)
		{
			gi.berryColor = new Color(0.8f, 0.1f, 0.3f);
			gi.melonColor = new Color(0.3f, 0.8f, 0.2f);
			gi.redText = Color.red;
			gi.yellowText = Color.yellow;
			gi.greenText = Color.green;
			gi.associatedAudio = new[] { Scenes.Clip("Star", 0.5f) };
			gi.buffIcons = new[] { Scenes.Sprite("ProtectionIcon"), Scenes.Sprite("MagnetIcon"), Scenes.Sprite("ScoreXIcon"), Scenes.Sprite("SpecialIcon") };
			gi.buffFills = new[] { Scenes.Sprite("ProtectionFill"), Scenes.Sprite("MagnetFill"), Scenes.Sprite("ScoreXFill"), Scenes.Sprite("SpecialFill") };
			gi.progressSliderHeads = new[] { Scenes.Sprite("TryggviHead"), Scenes.Sprite("FreydisHead") };
			gi.runeColors = new[] { Color.blue, new Color(1, 0, 1), Color.yellow, Color.red };
			// Two entries, which EndPrompt turns into the World1 and World2 labels.
			gi.worldEndText = new[] { "The first world is saved.", "The second world is saved." };

			InGame(root, gi);
			PauseMenu(root, gi);
			LoadingScreen(root);
			EndPrompt(root, gi, "LevelFinishedPrompt", true);
			EndPrompt(root, gi, "WorldFinishedPrompt", false);
			CombineRunesPrompt(root, gi);
			// Each row holds the panel's name, then its English and Icelandic titles, picked by 1
			// + language.
			string[][] stops = { new[] { "FailPrompt", "You fell!", "Þú dast!" }, new[] { "CaughtPrompt", "The Grimmer caught you!", "Grimmerinn náði þér!" },
				new[] { "MissedTailPrompt", "You missed the tail!", "Þú misstir af halanum!" } };
			foreach (string[] stop in stops)
			{
				Transform p = Panel(root, stop[0]);
				Label(p, "Title", stop[1 + language]);
				Tap(p, "RetryButton", gi.OnRetryLevel);
				Tap(p, "QuitButton", gi.OnQuit);
			}
			Transform watchOut = Panel(root, "WatchOutPrompt");
			Child(watchOut, "Background", typeof(Image));
			// On a click the continue button runs the prompt handler, fades the prompt out, and
			// then resumes, in that order.
			Button go = Tap(watchOut, "ContinueButton", gi.OnWatchOutPromptContinue);
			go.onClick.AddListener(FixedArg(go, gi, nameof(GlobalInterface.FadeOut), watchOut.GetComponent<Animator>()).Run);
			go.onClick.AddListener(gi.OnResume);
		}

		static void InGame(Transform root, GlobalInterface gi)
		{
			Transform inGame = Child(root, "InGame").transform;

			Transform flower = Child(inGame, "Flower").transform;
			// Five multiplier children, of which only x2 starts active.
			foreach (string x in new[] { "x2", "x3", "x4", "x6", "x8" })
			{
				GameObject f = Child(flower, x, typeof(Animator), typeof(FlowerHelper));
				Child(f.transform, "Petals", typeof(Image));
				f.SetActive(x == "x2");
			}
			// The x8 petals start at zero scale.
			flower.Find("x8/Petals").localScale = Vector3.zero;
			Label(Child(flower, "Text").transform, "Value", "1");

			Label(Child(inGame, "BerryCount").transform, "Text", "0");
			Label(Child(inGame, "ShardCount").transform, "Text", "0");
			TextMeshProUGUI score = Label(inGame, "Score", "0");
			score.transform.localPosition = new Vector3(300, 500, 0);
			TextMeshProUGUI scoreFlyUp = Label(inGame, "ScoreFlyUp");
			scoreFlyUp.gameObject.AddComponent<Animator>().enabled = false;
			GameObject berryFlyUp = Child(inGame, "BerryFlyUp", typeof(Animator));
			berryFlyUp.GetComponent<Animator>().enabled = false;
			Label(berryFlyUp.transform, "Text", "+1");

			GameObject special = Child(inGame, "SpecialButton", typeof(Animator), typeof(Image));
			special.GetComponent<Animator>().enabled = false;
			Child(special.transform, "BarFill", typeof(Image)).GetComponent<Image>().fillAmount = 0;
			Child(special.transform, "IconFull", typeof(Image)).SetActive(false);

			GameObject progress = Child(inGame, "ProgressSlider", typeof(Slider));
			Child(Child(progress.transform, "Handle Slide Area").transform, "Handle", typeof(Image));
			for (int i = 1; i <= 4; i++) Child(progress.transform, "Flower" + i, typeof(Animator));

			GameObject bb = Child(Child(inGame, "BuffBar").transform, "BBAnim", typeof(Animator));
			GameObject bar = Child(bb.transform, "BuffBar");
			Child(bar.transform, "Icon", typeof(Image));
			Child(bar.transform, "FillBar", typeof(Image));

			Transform hotbar = Child(inGame, "HotBar").transform;
			UnityAction[] uses = { gi.OnUseProtection, gi.OnUseMagnet, gi.OnUseScoreX, gi.OnUseSpecial };
			// Slot i of RuneSlots pairs with uses[i]. Only the fourth slot, the special one, gets
			// a Glow child.
			for (int i = 0; i < 4; i++)
			{
				Button slot = Tap(hotbar, Scenes.RuneSlots[i], uses[i]);
				slot.gameObject.AddComponent<Animator>();
				Label(Child(slot.transform, "CountBack", typeof(Image)).transform, "Count", "0");
				Child(slot.transform, "Static", typeof(Image));
				if (i == 3) Child(slot.transform, "Glow", typeof(Image));
			}

			Child(inGame, "Countdown", typeof(Animator));
			Child(inGame, "InGameStar", typeof(Animator));
			Tap(inGame, "PauseButton", gi.OnPause);

			Transform guide = Child(inGame, "Guide").transform;
			GameObject box = Child(guide, "PromptBox", typeof(Animator), typeof(PromptBoxHelper));
			Label(Child(box.transform, "Plank", typeof(Image)).transform, "GuideText");
			GameObject swipe = Child(guide, "SwipeGuide", typeof(Animator));
			Child(swipe.transform, "Particles", typeof(ParticleSystem));
			Child(Child(swipe.transform, "Hand", typeof(Image)).transform, "ParticleRoot").transform.localPosition = new Vector3(0, 40, 0);
			swipe.SetActive(false);
			Child(guide, "Arrow", typeof(Animator), typeof(Image));
			Transform presets = Child(guide, "ArrowPresets").transform;
			// Four presets named " (0)" to " (3)", spaced 150 apart from x -200 and turned 45°
			// more each. Preset 3 ends at (250, -300) with a 135° turn.
			for (int i = 0; i < 4; i++)
			{
				Transform p = Child(presets, " (" + i + ")").transform;
				p.localPosition = new Vector3(-200 + 150 * i, -300, 0);
				p.localRotation = Quaternion.Euler(0, 0, 45 * i);
			}

			GameObject debug = Child(inGame, "Debug");
			Child(debug.transform, "FPS", typeof(Text));
			Child(debug.transform, "Timer", typeof(Text));
			Slider slider = Child(debug.transform, "TimeSlider", typeof(Slider)).GetComponent<Slider>();
			// The range is 0.1 to 2, starting at 1. Each change passes the slider itself to
			// TimeSlider. The debug group starts inactive.
			slider.minValue = 0.1f; slider.maxValue = 2f; slider.value = 1f;
			slider.onValueChanged.AddListener(FixedArg(slider, gi, nameof(GlobalInterface.TimeSlider), slider).Run);
			debug.SetActive(false);
		}

		static void PauseMenu(Transform root, GlobalInterface gi)
		{
			Transform pause = Panel(root, "PauseMenu");
			Animator anim = pause.GetComponent<Animator>();
			Child(pause, "BuildType", typeof(Text)).GetComponent<Text>().enabled = false;
			Label(pause, "Carrot", "^");
			Child(pause, "CarrotMoveTo");
			Child(pause, "ObjectiveDescription");
			for (int i = 1; i <= 3; i++) Child(Child(pause, "Star" + i, typeof(Image)).transform, "Fill", typeof(Image)).SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				Button b = Tap(pause, "ObjectiveButton" + (i + 1));
				// Each button passes its index 0-2 to OnObjectiveButton. The first is centred, the
				// second at -214 and the third at 214.
				b.onClick.AddListener(FixedArg(b, gi, nameof(GlobalInterface.OnObjectiveButton), i).Run);
				b.transform.localPosition = new Vector3(i == 0 ? 0 : i == 1 ? -214 : 214, 0, 0);
			}
			Toggle mute = Child(pause, "MuteButton", typeof(Toggle)).GetComponent<Toggle>();
			// The mute toggle passes itself to the root's Settings.
			mute.onValueChanged.AddListener(FixedArg(mute, root.GetComponent<Settings>(), nameof(Settings.OnPauseScreenToggleSound), mute).Run);
			Button resume = Tap(pause, "ResumeButton");
			// The resume button fades the menu out first, then resumes.
			resume.onClick.AddListener(FixedArg(resume, gi, nameof(GlobalInterface.FadeOut), anim).Run);
			resume.onClick.AddListener(gi.OnResume);
			Tap(pause, "RetryButton", gi.OnRetryLevel);
			Tap(pause, "QuitButton", gi.OnQuit);
			Button debug = Tap(pause, "DebugButton");
			// Hidden, and wired only when a DebugMenu is found under the root.
			debug.gameObject.SetActive(false);
			Transform debugMenu = root.Find("DebugMenu");
			if (debugMenu != null)
			{
				debug.onClick.AddListener(FixedArg(debug, gi, nameof(GlobalInterface.FadeOut), anim).Run);
				debug.onClick.AddListener(FixedArg(debug, gi, nameof(GlobalInterface.FadeIn), debugMenu.GetComponent<Animator>()).Run);
				// Back to the pause menu, as the settings' back button goes.
				Button back = Tap(debugMenu, "BackButton");
				back.onClick.AddListener(FixedArg(back, gi, nameof(GlobalInterface.FadeOut), debugMenu.GetComponent<Animator>()).Run);
				back.onClick.AddListener(FixedArg(back, gi, nameof(GlobalInterface.FadeIn), anim).Run);
			}
			Button pauseButton = root.Find("InGame/PauseButton").GetComponent<Button>();
			// Added after the OnPause listener that InGame gave this button, so a click pauses and
			// then fades the menu in.
			pauseButton.onClick.AddListener(FixedArg(pauseButton, gi, nameof(GlobalInterface.FadeIn), anim).Run);
			Transform settings = root.Find("SettingsMenu");
			if (settings != null)
			{
				// A settings button exists only when SettingsMenu is found. It swaps the pause
				// menu for the settings menu.
				Button open = Tap(pause, "SettingsButton");
				open.onClick.AddListener(FixedArg(open, gi, nameof(GlobalInterface.FadeOut), anim).Run);
				open.onClick.AddListener(FixedArg(open, gi, nameof(GlobalInterface.FadeIn), settings.GetComponent<Animator>()).Run);
			}
		}

		static void LoadingScreen(Transform root)
		{
			Transform loading = Panel(root, "LoadingScreen");
			CanvasGroup shown = loading.GetComponent<CanvasGroup>();
			// The loading screen starts fully shown and blocks input behind it.
			shown.alpha = 1;
			shown.interactable = shown.blocksRaycasts = true;
			Transform objectives = Panel(loading, "Objectives");
			Child(objectives, "TempBox");
			Transform slots = Child(objectives, "ObjectiveDescriptions").transform;
			for (int i = 0; i < 3; i++)
				Child(Child(Child(slots, "Objective" + (i + 1)).transform, "Empty", typeof(Image)).transform, "Fill", typeof(Image)).SetActive(false);
			Child(loading, "LoadingAnimation", typeof(Animator));
		}

		/// <summary>The level's or the world's end prompt: its panel with the score, berry count, stars and continue section.</summary>
		static void EndPrompt(Transform root, GlobalInterface gi, string name, bool level)
		{
			Transform prompt = Panel(root, name);
			GameObject panel = Child(prompt, "Panel", typeof(Animator), typeof(StarHelper), typeof(LevelFinishedHelper));
			panel.GetComponent<Animator>().enabled = false;
			Label(panel.transform, "Score", "0");
			Label(Panel(panel.transform, "BerryCountSection"), "BerryCount", "0");
			for (int i = 1; i <= 3; i++) Child(panel.transform, "Star" + i, typeof(Animator), typeof(StarHelper));
			Transform next = Panel(panel.transform, "ContinueSection");
			// A level's prompt gets a Next button. A world's prompt instead gets one hidden label
			// per worldEndText entry.
			if (level)
				Tap(next, "NextButton", gi.OnNextLevel);
			else
			{
				Transform text = Child(next, "WorldEndText").transform;
				for (int w = 0; w < gi.worldEndText.Length; w++)
					Label(text, "World" + (w + 1), gi.worldEndText[w]).gameObject.SetActive(false);
			}
			Tap(next, "RetryButton", gi.OnRetryLevel);
			Tap(next, "QuitButton", gi.OnQuit);
		}

		static void CombineRunesPrompt(Transform root, GlobalInterface gi)
		{
			Transform prompt = Panel(root, "CombineRunesPrompt");
			Label(prompt, "ShardCount", "0");
			Transform animation = Panel(prompt, "RuneShardAnimation");
			GameObject rock = Child(animation, "RuneRock", typeof(Animator), typeof(LevelFinishedHelper));
			rock.GetComponent<LevelFinishedHelper>().associatedAudio = new[] { Scenes.Clip("RuneCollision", 0.3f), Scenes.Clip("RuneAmbient", 2f) };
			Child(rock.transform, "RuneIcon", typeof(Image));
			Transform lights = Child(animation, "Lights").transform;
			gi.runeComboLightObjects = new Image[2];
			// Two light images, kept in gi.runeComboLightObjects in order.
			for (int i = 0; i < 2; i++) gi.runeComboLightObjects[i] = Child(lights, "Light" + (i + 1), typeof(Image)).GetComponent<Image>();
			Button next = Tap(prompt, "ContinueButton");
			// The continue button passes its own GameObject to CombineRuneShards and starts
			// hidden.
			next.onClick.AddListener(FixedArg(next, gi, nameof(GlobalInterface.CombineRuneShards), next.gameObject).Run);
			next.gameObject.SetActive(false);
		}
	}
}
