// The in-game interface prefab for a language, as GameManager instantiates it in the level scene: one
// canvas with GlobalInterface and Settings (and the settings menus), the heads-up display, the pause
// menu, the loading screen, the level and world end prompts, the rune combination, the fail prompts
// and the tutorial's guide, with the names and components the scripts look up and the buttons wired
// as the editor wires them.
using System;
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

		static partial void InterfacePrefab(int language, ref GameObject prefab)
		{
			GameObject root = Engine.Prefab("GlobalInterface");
			root.AddComponent<Canvas>();
			GlobalInterface gi = root.AddComponent<GlobalInterface>();
			SettingsObject(root.transform, language);
			InterfaceParts.Build(root.transform, gi);
			prefab = root;
		}
	}

	static class InterfaceParts
	{
		static GameObject Child(Transform parent, string name, params Type[] components) { return UiNode(parent, name, components); }

		static Transform Panel(Transform parent, string name) { return FadePanel(parent, name).transform; }

		static TextMeshProUGUI Label(Transform parent, string name, string text = "") { return TextLabel(parent, name, text); }

		static Button Tap(Transform parent, string name, params UnityAction[] calls)
		{
			Button b = SoundControl<Button>(parent, name);
			b.gameObject.AddComponent<Image>();
			foreach (UnityAction call in calls) b.onClick.AddListener(call);
			return b;
		}

		public static void Build(Transform root, GlobalInterface gi)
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
			gi.worldEndText = new[] { "The first world is saved.", "The second world is saved." };

			InGame(root, gi);
			PauseMenu(root, gi);
			LoadingScreen(root);
			EndPrompt(root, gi, "LevelFinishedPrompt", true);
			EndPrompt(root, gi, "WorldFinishedPrompt", false);
			CombineRunesPrompt(root, gi);
			foreach (string name in new[] { "FailPrompt", "CaughtPrompt", "MissedTailPrompt" })
			{
				Transform p = Panel(root, name);
				Label(p, "Title", name);
				Tap(p, "RetryButton", gi.OnRetryLevel);
				Tap(p, "QuitButton", gi.OnQuit);
			}
			Transform watchOut = Panel(root, "WatchOutPrompt");
			Child(watchOut, "Background", typeof(Image));
			Button go = Tap(watchOut, "ContinueButton", gi.OnWatchOutPromptContinue);
			go.onClick.AddListener(FixedArg(go, gi, nameof(GlobalInterface.FadeOut), watchOut.GetComponent<Animator>()).Run);
			go.onClick.AddListener(gi.OnResume);
		}

		static void InGame(Transform root, GlobalInterface gi)
		{
			Transform inGame = Child(root, "InGame").transform;

			Transform flower = Child(inGame, "Flower").transform;
			foreach (string x in new[] { "x2", "x3", "x4", "x6", "x8" })
			{
				GameObject f = Child(flower, x, typeof(Animator), typeof(FlowerHelper));
				Child(f.transform, "Petals", typeof(Image));
				f.SetActive(x == "x2");
			}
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
				b.onClick.AddListener(FixedArg(b, gi, nameof(GlobalInterface.OnObjectiveButton), i).Run);
				b.transform.localPosition = new Vector3(i == 0 ? 0 : i == 1 ? -214 : 214, 0, 0);
			}
			Toggle mute = Child(pause, "MuteButton", typeof(Toggle)).GetComponent<Toggle>();
			mute.onValueChanged.AddListener(FixedArg(mute, root.GetComponent<Settings>(), nameof(Settings.OnPauseScreenToggleSound), mute).Run);
			Button resume = Tap(pause, "ResumeButton");
			resume.onClick.AddListener(FixedArg(resume, gi, nameof(GlobalInterface.FadeOut), anim).Run);
			resume.onClick.AddListener(gi.OnResume);
			Tap(pause, "RetryButton", gi.OnRetryLevel);
			Tap(pause, "QuitButton", gi.OnQuit);
			Tap(pause, "DebugButton").gameObject.SetActive(false);
			Button pauseButton = root.Find("InGame/PauseButton").GetComponent<Button>();
			pauseButton.onClick.AddListener(FixedArg(pauseButton, gi, nameof(GlobalInterface.FadeIn), anim).Run);
			Transform settings = root.Find("SettingsMenu");
			if (settings != null)
			{
				Button open = Tap(pause, "SettingsButton");
				open.onClick.AddListener(FixedArg(open, gi, nameof(GlobalInterface.FadeOut), anim).Run);
				open.onClick.AddListener(FixedArg(open, gi, nameof(GlobalInterface.FadeIn), settings.GetComponent<Animator>()).Run);
			}
		}

		static void LoadingScreen(Transform root)
		{
			Transform loading = Panel(root, "LoadingScreen");
			CanvasGroup shown = loading.GetComponent<CanvasGroup>();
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
			for (int i = 0; i < 2; i++) gi.runeComboLightObjects[i] = Child(lights, "Light" + (i + 1), typeof(Image)).GetComponent<Image>();
			Button next = Tap(prompt, "ContinueButton");
			next.onClick.AddListener(FixedArg(next, gi, nameof(GlobalInterface.CombineRuneShards), next.gameObject).Run);
			next.gameObject.SetActive(false);
		}
	}
}
