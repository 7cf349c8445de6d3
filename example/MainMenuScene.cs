// The main menu scene, "MainMenu": its music, "Level" with MainMenuHelper and a menu prefab for each
// language (GameManager makes the one for the chosen language), the cameras, the book, the candle, the
// shopkeepers and the logo fade; and the Settings object with its menus, which the in-game interface
// builds too. Calls the editor would wire are added with AddListener (with a fixed argument through
// Wire, so that Instantiate retargets them to the copies).
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.MenuParts;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>The store's tracks are the first children of "Music"; the menu's start at the eleventh.</summary>
		public const int StoreTracks = 10, MenuTracks = 2;
		public static readonly string[] LanguageNames = { "English", "Íslenska" };
		/// <summary>The audio sliders, named as their volumes are kept in the prefs.</summary>
		public static readonly string[] VolumeNames = { "Volume_Master", "Volume_FX", "Volume_Music", "Volume_Ambient" };
		/// <summary>The word list behind the name check, saved as such lists are: CRLF, a final newline.</summary>
		public const string ProfanityList = "darn\r\nheck\r\nbutt\r\n";
		static readonly string[] DebugToggles = { "PostProcessing", "EdgeDetection", "Trees", "Plants", "Rocks", "Terrain", "Structures", "Sunspots",
			"Obstacles", "SSAO", "Antialiasing", "Bloom", "ColorGrading", "Collision", "TimeSlider", "PickupAnimations", "Timer", "FPS" };
		static readonly string[] DebugOn = { "Trees", "Plants", "Rocks", "Terrain", "Structures", "Sunspots", "Obstacles", "Collision", "PickupAnimations" };

		static partial void MenuAssets(GameManager gm)
		{
			// The clone a pressed button is wrapped in; its animation calls FinishClick when it ends.
			GameObject bounce = Engine.Prefab("ButtonBounce");
			bounce.AddComponent<RectTransform>();
			bounce.AddComponent<Animator>();
			bounce.AddComponent<ButtonBounce>();
			gm.buttonBouncePrefab = bounce;
		}

		static partial void MainMenuScene()
		{
			// Each scene holds the GameManager object: it keeps the first one and removes itself when one is kept.
			GameManagerObject();
			// Made before GlobalAudio, whose child is also "Music": GameObject.Find("Music") finds this one.
			var music = new GameObject("Music");
			for (int i = 0; i < StoreTracks + MenuTracks; i++)
			{
				AudioSource track = Child(music.transform, i < StoreTracks ? "Store" + i : "Menu" + (i - StoreTracks), typeof(AudioSource)).GetComponent<AudioSource>();
				track.clip = Clip(track.name, 120f);
				track.loop = true;
				track.volume = i < StoreTracks ? 0f : 1f;
				track.Play();
			}

			var level = new GameObject("Level");
			MainMenuHelper helper = level.AddComponent<MainMenuHelper>();
			helper.associatedAudio = new[] { Clip("BookFlop"), Clip("CandleSnuff") };
			Child(level.transform, "BookRoot", typeof(Animator));
			Transform candle = Child(level.transform, "candlestick", typeof(Animator)).transform;
			Child(candle, "Point light", typeof(Light));
			Child(candle, "Particle System", typeof(ParticleSystem));
			Child(Child(level.transform, "Shopkeepers", typeof(Animator)).transform, "JinJan", typeof(Animator), typeof(JinJanHelper));
			StoreArea(level.transform);

			new GameObject("LogoCam", typeof(Camera));
			// The logo clip: its events end the logo, then start the intro on the music's drop.
			ClipEvents logo = new GameObject("GlobalFade", typeof(Animator), typeof(GlobalFadeHelper)).AddComponent<ClipEvents>();
			logo.times = new[] { 2.5f, 4f };
			logo.events = new[] { nameof(GlobalFadeHelper.OnTransition), nameof(GlobalFadeHelper.DropTheBass) };
			new GameObject("EventSystem", typeof(EventSystem), typeof(AnimatorWatch));

			helper.mainMenuPrefabs = Enumerable.Range(0, Languages).Select(l => MenuPrefab(l, helper)).ToArray();
			GlobalAudio();
		}

		/// <summary>
		/// The menu for a language: MainMenu on its root, the menu camera, the title, the buttons and world select, the
		/// credits, Settings. The first child leads four deep to the camera (StoreManager, on a child of the root, finds it so).
		/// </summary>
		static GameObject MenuPrefab(int language, MainMenuHelper helper)
		{
			GameObject root = Engine.Prefab("MainMenu_" + LanguageNames[language]);
			MainMenu mm = root.AddComponent<MainMenu>();
			mm.music = new AudioSource[MenuTracks];
			Transform t = root.transform;
			GameObject camera = Child(Child(Child(Child(t, "CameraRig").transform, "Pivot").transform, "Arm").transform, "Main Camera", typeof(Camera), typeof(Animator));
			camera.tag = "MainCamera";
			Animator cam = camera.GetComponent<Animator>();

			Animator title = FadePanel(t, "TitleScreen");
			TextLabel(title.transform, "Title", language == 0 ? "Tap to start" : "Ýttu til að byrja");
			Button start = SoundControl<Button>(title.transform, "StartButton");
			start.onClick.AddListener(FixedArg(start, mm, nameof(MainMenu.FadeOut), title).Run);
			start.onClick.AddListener(FixedArg(start, helper, nameof(MainMenuHelper.SwitchZoom), true).Run);
			start.onClick.AddListener(FixedArg(start, cam, nameof(Animator.SetTrigger), "Zoom").Run);

			Transform ui = UiNode(t, "UI").transform;
			Animator buttons = FadePanel(ui, "Buttons");
			Animator worldSelect = FadePanel(ui, "WorldSelect");
			for (int w = 0; w < 2; w++)
			{
				Toggle tab = SoundControl<Toggle>(worldSelect.transform, "World" + (w + 1));
				tab.gameObject.AddComponent<Animator>();
				SwapButton swap = tab.gameObject.AddComponent<SwapButton>();
				swap.forceTap = w == 0;
				tab.onValueChanged.AddListener(FixedArg(tab, swap, nameof(SwapButton.OnTap), tab).Run);
				tab.onValueChanged.AddListener(FixedArg(tab, mm, nameof(MainMenu.OnSelectWorld), w).Run);
				// A level button starts its level in its tab's world, whichever world was tapped last.
				for (int l = 0; l < (w == 0 ? W1Levels : W2Levels); l++)
				{
					Button level = SoundControl<Button>(tab.transform, "Level" + (l + 1));
					level.onClick.AddListener(FixedArg(level, mm, nameof(MainMenu.OnSelectWorld), w).Run);
					level.onClick.AddListener(FixedArg(level, mm, nameof(MainMenu.OnSelectLevel), l).Run);
				}
			}
			Button settingsButton = SoundControl<Button>(buttons.transform, "SettingsButton");
			Button creditsButton = SoundControl<Button>(buttons.transform, "CreditsButton");
			Button candleButton = SoundControl<Button>(buttons.transform, "CandleButton");
			candleButton.onClick.AddListener(helper.OnCandleButton);
			FadePanel(t, "StoreScreen");

			Transform settings = UiNode(t, "Settings").transform;
			SettingsObject(settings, language);
			Settings s = settings.GetComponent<Settings>();
			Animator menu = settings.Find("SettingsMenu").GetComponent<Animator>();
			settingsButton.onClick.AddListener(FixedArg(settingsButton, mm, nameof(MainMenu.FadeOut), buttons).Run);
			settingsButton.onClick.AddListener(FixedArg(settingsButton, mm, nameof(MainMenu.FadeIn), menu).Run);
			// After the apply prompt the settings close as they do without changes.
			Animator applyPrompt = settings.Find("ApplyChangesPrompt").GetComponent<Animator>();
			foreach (Button b in applyPrompt.GetComponentsInChildren<Button>(true))
			{
				b.onClick.AddListener(FixedArg(b, mm, nameof(MainMenu.FadeOut), applyPrompt).Run);
				b.onClick.AddListener(FixedArg(b, mm, nameof(MainMenu.FadeOut), menu).Run);
				b.onClick.AddListener(mm.OnCloseSettingsMenu);
			}

			// The menu's language prompt: pick a language and continue.
			Animator prompt = FadePanel(settings, "LanguagePrompt");
			Button languageButton = SoundControl<Button>(menu.transform, "LanguageButton");
			languageButton.onClick.AddListener(FixedArg(languageButton, mm, nameof(MainMenu.FadeIn), prompt).Run);
			Transform titles = UiNode(prompt.transform, "Title").transform;
			Button next = SoundControl<Button>(prompt.transform, "ContinueButton");
			next.onClick.AddListener(s.OnConfirmLanguage);
			for (int l = 0; l < Languages; l++)
			{
				TextLabel(titles, LanguageNames[l], l == 0 ? "Choose a language" : "Veldu tungumál").gameObject.SetActive(l == language);
				TextLabel(next.transform, LanguageNames[l], l == 0 ? "Continue" : "Áfram").gameObject.SetActive(l == language);
				Button pick = SoundControl<Button>(prompt.transform, "Pick" + LanguageNames[l]);
				pick.onClick.AddListener(FixedArg(pick, s, nameof(Settings.OnSelectLanguage), l).Run);
			}

			// The credits: the content under Rect/Viewport scrolls up from its start.
			Animator credits = FadePanel(t, "Credits");
			credits.gameObject.AddComponent<CreditsInClip>();
			RollCredits roll = credits.gameObject.AddComponent<RollCredits>();
			roll.speed = 400f;
			UiNode(credits.transform, "Background", typeof(Image));
			Button exit = SoundControl<Button>(credits.transform, "ExitButton");
			GameObject rect = UiNode(credits.transform, "Rect", typeof(ScrollRect));
			rect.GetComponent<ScrollRect>().enabled = false;
			Transform content = UiNode(UiNode(rect.transform, "Viewport").transform, "Content").transform;
			content.localPosition = new Vector3(0, -5083.5f, 0);
			TextLabel(content, "Text", "Credits");
			exit.onClick.AddListener(FixedArg(exit, mm, nameof(MainMenu.FadeOut), credits).Run);
			exit.onClick.AddListener(roll.OnDelayExit);
			exit.onClick.AddListener(FixedArg(exit, mm, nameof(MainMenu.FadeIn), buttons).Run);
			creditsButton.onClick.AddListener(FixedArg(creditsButton, mm, nameof(MainMenu.FadeOut), buttons).Run);
			creditsButton.onClick.AddListener(FixedArg(creditsButton, mm, nameof(MainMenu.FadeIn), credits).Run);

			StoreParts(t, settings);
			return root;
		}

		/// <summary>
		/// Makes parent the Settings object (the in-game interface's root has Settings beside GlobalInterface):
		/// Settings on it and its menus as its children.
		/// </summary>
		static partial void SettingsObject(Transform parent, int language)
		{
			Settings s = parent.gameObject.AddComponent<Settings>();
			s.associatedAudio = new[] { Clip("Click"), Clip("Back") };
			s.green = Color.green;
			s.red = Color.red;
			s.defaults = new SettingsValues { volume = new float[4], canUseData = 1, tutorialEnabled = 1 };
			s.activeSettings.volume = new float[4];
			s.cachedSettings.volume = new float[4];
			s.defaultDebugSettings = new DebugSettingsValues { treesEnabled = 1, plantsEnabled = 1, rocksEnabled = 1, terrainEnabled = 1, structuresEnabled = 1,
				sunspotsEnabled = 1, obstaclesEnabled = 1, collisionEnabled = 1, pickupAnimsEnabled = 1 };
			s.activeDebugSettings = s.defaultDebugSettings;
			// As the editor's "Parse Text" did with the word list.
			s.textFile = new TextAsset(ProfanityList) { name = "ProfanityList" };
			s.TextParser();

			Transform menu = FadePanel(parent, "SettingsMenu").transform;
			Transform audio = UiNode(menu, "AudioBlock").transform;
			foreach (string name in VolumeNames)
			{
				Slider v = UiNode(audio, name, typeof(Slider)).GetComponent<Slider>();
				v.minValue = -3;
				v.maxValue = 0;
				v.wholeNumbers = true;
				v.onValueChanged.AddListener(FixedArg(v, s, nameof(Settings.OnAudioSlider), v).Run);
			}
			Toggle mute = SoundControl<Toggle>(audio, "MuteButton");
			mute.onValueChanged.AddListener(FixedArg(mute, s, nameof(Settings.OnToggleSound), mute).Run);
			Toggle hand = SoundControl<Toggle>(menu, "FlipInterfaceToggle");
			TextLabel(hand.transform, "Left", language == 0 ? "Left" : "Vinstri");
			TextLabel(hand.transform, "Right", language == 0 ? "Right" : "Hægri");
			hand.onValueChanged.AddListener(FixedArg(hand, s, nameof(Settings.OnToggleLeftHandMode), hand).Run);
			Toggle data = SoundControl<Toggle>(menu, "UseDataToggle");
			TextLabel(data.transform, "Label", language == 0 ? "Use mobile data" : "Nota farsímagögn");
			data.onValueChanged.AddListener(FixedArg(data, s, nameof(Settings.OnUseCelluarDataToggle), data).Run);
			Slider quality = UiNode(menu, "QualitySlider", typeof(Slider)).GetComponent<Slider>();
			quality.maxValue = 2;
			quality.wholeNumbers = true;
			quality.onValueChanged.AddListener(FixedArg(quality, s, nameof(Settings.OnChangeQuality), quality).Run);
			SoundControl<Button>(menu, "ApplyButton").onClick.AddListener(s.OnApplyChanges);
			SoundControl<Button>(menu, "CancelButton").onClick.AddListener(s.OnCancelChanges);
			SoundControl<Button>(menu, "DefaultsButton").onClick.AddListener(s.OnRestoreDefaults);
			SoundControl<Button>(menu, "BackButton").onClick.AddListener(s.CheckForChanges);
			SoundControl<Button>(menu, "ClearCacheButton").onClick.AddListener(s.OnClearCacheButton);

			// The debug menu, which the pause menu's debug button opens in a debug build.
			Transform debug = FadePanel(parent, "DebugMenu").transform;
			foreach (string name in DebugToggles)
			{
				Toggle d = SoundControl<Toggle>(debug, name + "Toggle");
				d.isOn = DebugOn.Contains(name);
				d.onValueChanged.AddListener(FixedArg(d, s, "OnToggle" + name, d).Run);
			}
			SoundControl<Button>(debug, "ApplyButton").onClick.AddListener(s.OnApplyDebugChanges);

			Transform applyPrompt = FadePanel(parent, "ApplyChangesPrompt").transform;
			SoundControl<Button>(applyPrompt, "ApplyButton").onClick.AddListener(s.OnApplyChanges);
			SoundControl<Button>(applyPrompt, "DiscardButton").onClick.AddListener(s.OnCancelChanges);
			UiNode(parent, "BuildType", typeof(Text)).GetComponent<Text>().enabled = false;
			AccountParts(parent);
		}
	}

	/// <summary>The menu parts' building blocks.</summary>
	public static class MenuParts
	{
		/// <summary>A UI object (with a RectTransform) under a parent.</summary>
		public static GameObject UiNode(Transform parent, string name, params System.Type[] components)
		{
			return Scenes.Child(parent, name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		}

		/// <summary>A panel that fades in and out (MainMenu.FadeIn/FadeOut): hidden and without input at first.</summary>
		public static Animator FadePanel(Transform parent, string name)
		{
			GameObject go = UiNode(parent, name, typeof(Animator), typeof(CanvasGroup));
			CanvasGroup g = go.GetComponent<CanvasGroup>();
			g.alpha = 0;
			g.interactable = false;
			g.blocksRaycasts = false;
			return go.GetComponent<Animator>();
		}

		/// <summary>A button or toggle with its click sound (which also makes it bounce).</summary>
		public static T SoundControl<T>(Transform parent, string name) where T : Selectable
		{
			GameObject go = UiNode(parent, name, typeof(T), typeof(SoundObject));
			SoundObject sound = go.GetComponent<SoundObject>();
			sound.isButton = true;
			sound.clips = new[] { Scenes.Clip("Click") };
			sound.minPitch = 0.9f;
			sound.maxPitch = 1.1f;
			sound.minVol = 0.8f;
			return go.GetComponent<T>();
		}

		public static TextMeshProUGUI TextLabel(Transform parent, string name, string text)
		{
			TextMeshProUGUI label = UiNode(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			label.text = text;
			return label;
		}

		/// <summary>A call the editor wires with a fixed argument: add the returned call's Run as the listener.</summary>
		public static FixedCall FixedArg(Component control, Component target, string method, object argument)
		{
			FixedCall call = control.gameObject.AddComponent<FixedCall>();
			call.target = target;
			call.method = method;
			call.argument = argument;
			return call;
		}
	}

	/// <summary>
	/// A call wired in the editor with a fixed argument (the control itself, an animator, an index). The
	/// listener targets this component on the control, so Instantiate retargets it and the argument.
	/// </summary>
	public class FixedCall : MonoBehaviour
	{
		public Component target;
		public string method;
		public object argument;

		public void Run()
		{
			// A null argument calls the method without one.
			MethodInfo m = target.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1) && (argument == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(argument)));
			try { m.Invoke(target, argument == null ? null : new[] { argument }); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		public void Run(bool value) { Run(); }
		public void Run(float value) { Run(); }
	}

	/// <summary>An animation clip's events: each is sent to this object once the scene has run for its time.</summary>
	public class ClipEvents : MonoBehaviour
	{
		public float[] times;
		public string[] events;
		int next;

		void Update()
		{
			while (next < times.Length && Time.timeSinceLevelLoad >= times[next])
				gameObject.SendMessage(events[next++]);
		}
	}

	/// <summary>The credits' "In" clip: it sets the roll going (RollCredits.rollIt), as its curve does in the engine.</summary>
	public class CreditsInClip : MonoBehaviour
	{
		int seen;

		void Update()
		{
			Animator a = GetComponent<Animator>();
			for (; seen < a.triggers.Count; seen++)
				if (a.triggers[seen] == "In")
					GetComponent<RollCredits>().rollIt = true;
		}
	}

	/// <summary>Prints what the player sees move: each trigger an animator gets (but the shopkeepers' blinks).</summary>
	public class AnimatorWatch : MonoBehaviour
	{
		readonly System.Collections.Generic.Dictionary<Animator, int> seen = new System.Collections.Generic.Dictionary<Animator, int>();

		void LateUpdate()
		{
			foreach (Animator a in FindObjectsOfType<Animator>())
			{
				seen.TryGetValue(a, out int n);
				for (; n < a.triggers.Count; n++)
					if (!a.triggers[n].EndsWith("Blink"))
						System.Console.WriteLine("[screen] " + Device.PathOf(a.transform) + ": " + a.triggers[n]);
				seen[a] = n;
			}
		}
	}
}
