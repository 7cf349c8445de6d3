// Settings: audio sliders and mute, left-hand mode, data toggle, quality, apply, cancel, defaults, closing
// with or without changes, clear cache, the menu's language prompt, the profanity list.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.MenuTests;

namespace Tests
{
	/// <summary>
	/// Opens settings either from the main menu or inside a level, then sets toggles, sliders and
	/// buttons. The results are checked on the mixer, PlayerPrefs, the applied settings and the
	/// panels' triggers.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>The menu's settings, opened with its button.</summary>
		static Settings OpenSettings(string root = null, int language = 0)
		{
			// The buttons panel must be brought in before Settings can be tapped.
			MainMenu mm = OpenMenu(language, root);
			ShowButtons();
			Tap(mm.transform.Find("UI/Buttons/SettingsButton"));
			return mm.GetComponentInChildren<Settings>();
		}

		/// <summary>The level as the editor's Play starts it, and its interface's Settings.</summary>
		static Settings InGame()
		{
			// The Level scene is started first, and Settings sits on the GlobalInterface object.
			TestGame.Start(Example.Scenes.Level);
			Engine.Frame();
			return Object.FindObjectOfType<GlobalInterface>().GetComponent<Settings>();
		}

		static T Find<T>(Settings s, string path) where T : Component { return s.transform.Find(path).GetComponent<T>(); }
		/// <summary>
		/// Reads the mixer parameter named by the group's number. Group 0 follows mute, groups 1
		/// and 2 follow the audio block's second and third sliders, and group 3 stays at 0 here.
		/// </summary>
		static float Mixer(int group) { GameManager.Master.mixer.GetFloat(group.ToString(), out float v); return v; }

		[Fact]
		public void AudioSlidersAndMuteSetTheMixerAndComeBackAtTheNextStart()
		{
			// A fresh random folder is used as the root for both starts, so the second start sees
			// what the first applied.
			string root = Path.Combine(Path.GetTempPath(), "runner-tests", Path.GetRandomFileName());
			Settings s = OpenSettings(root);
			Transform audio = s.transform.Find("SettingsMenu/AudioBlock");
			// Slider value -2 puts group 2 at -30 and stores 30 under Volume_Music. Value -3 on
			// the other slider puts group 1 at -80.
			audio.GetChild(2).GetComponent<Slider>().value = -2;
			Assert.Equal(-30, Mixer(2));
			Assert.Equal(30, PlayerPrefs.GetFloat("Volume_Music"));
			audio.GetChild(1).GetComponent<Slider>().value = -3;
			Assert.Equal(-80, Mixer(1));
			// Mute drives group 0 to -80 on its own and leaves the slider values as they are.
			Find<Toggle>(s, "SettingsMenu/AudioBlock/MuteButton").isOn = true;
			Assert.Equal(-80, Mixer(0));
			Tap(s.transform.Find("SettingsMenu/ApplyButton"));

			// After the next start the sliders and mute come back, and groups 0 to 3 read -80,
			// -80, -30 and 0. Unmuting sets group 0 back to 0.
			s = OpenSettings(root);
			Engine.Frame();
			audio = s.transform.Find("SettingsMenu/AudioBlock");
			Assert.Equal(-2, audio.GetChild(2).GetComponent<Slider>().value);
			Assert.Equal(-3, audio.GetChild(1).GetComponent<Slider>().value);
			Assert.True(Find<Toggle>(s, "SettingsMenu/AudioBlock/MuteButton").isOn);
			Assert.Equal(new[] { -80f, -80f, -30f, 0f }, Enumerable.Range(0, 4).Select(Mixer));
			Find<Toggle>(s, "SettingsMenu/AudioBlock/MuteButton").isOn = false;
			Assert.Equal(0, Mixer(0));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void PauseScreenMuteAlsoSetsTheSettingsMuteAndIsKept()
		{
			Settings s = InGame();
			// The pause menu's mute sets mixer group 0, the settings' own mute toggle and the
			// Audio_muted pref in one step.
			Find<Toggle>(s, "PauseMenu/MuteButton").isOn = true;
			Assert.Equal(-80, Mixer(0));
			Assert.True(Find<Toggle>(s, "SettingsMenu/AudioBlock/MuteButton").isOn);
			Assert.Equal(1, PlayerPrefs.GetInt("Audio_muted"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void CancelGoesBackToTheAppliedValuesAndDefaultsRestore()
		{
			Settings s = OpenSettings();
			Toggle hand = Find<Toggle>(s, "SettingsMenu/FlipInterfaceToggle"), data = Find<Toggle>(s, "SettingsMenu/UseDataToggle");
			// Cellular data is on by default.
			Assert.True(data.isOn);
			// Changes recolour their labels at once: the Left label turns green, and the data
			// label turns red when data is off. The quality slider goes straight into
			// activeSettings.
			hand.isOn = true;
			data.isOn = false;
			Find<Slider>(s, "SettingsMenu/QualitySlider").value = 1;
			Assert.Equal(Color.green, hand.transform.Find("Left").GetComponent<TMPro.TextMeshProUGUI>().color);
			Assert.Equal(Color.red, data.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>().color);
			Assert.Equal(1, s.activeSettings.qualityIndex);
			// Apply stores the left-hand mode as 1 and cellular data as 0.
			Tap(s.transform.Find("SettingsMenu/ApplyButton"));
			Assert.Equal(1, PlayerPrefs.GetInt("Gameplay_leftHandMode"));
			Assert.Equal(0, PlayerPrefs.GetInt("CanUseCellularData"));

			// Cancel returns to the applied value, so left-hand mode comes back as 1 rather than
			// the default.
			hand.isOn = false;
			Tap(s.transform.Find("SettingsMenu/CancelButton"));
			Assert.True(hand.isOn);
			Assert.Equal(1, s.activeSettings.isLeftHandMode);

			// Defaults resets both toggles and writes the default values to the prefs.
			Tap(s.transform.Find("SettingsMenu/DefaultsButton"));
			Assert.False(hand.isOn);
			Assert.True(data.isOn);
			Assert.Equal(0, PlayerPrefs.GetInt("Gameplay_leftHandMode"));
			Assert.Equal(1, PlayerPrefs.GetInt("CanUseCellularData"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ClosingWithChangesAsksToApplyElseTheMenuComesBack()
		{
			Settings s = OpenSettings();
			MainMenu mm = Object.FindObjectOfType<MainMenu>();
			Animator menu = Find<Animator>(s, "SettingsMenu"), prompt = Find<Animator>(s, "ApplyChangesPrompt"), buttons = mm.transform.Find("UI/Buttons").GetComponent<Animator>();
			// With an unapplied change, Back opens the apply prompt and sends the menu's buttons
			// out.
			Find<Toggle>(s, "SettingsMenu/FlipInterfaceToggle").isOn = true;
			Tap(s.transform.Find("SettingsMenu/BackButton"));
			Assert.Equal("In", prompt.triggers.Last());
			Assert.Equal("Out", buttons.triggers.Last());
			// Discard drops the change, closes the prompt and the settings, and brings the buttons
			// back.
			Tap(s.transform.Find("ApplyChangesPrompt/DiscardButton"));
			Assert.Equal(0, s.activeSettings.isLeftHandMode);
			Assert.Equal("Out", prompt.triggers.Last());
			Assert.Equal("Out", menu.triggers.Last());
			Assert.Equal("In", buttons.triggers.Last());

			// With nothing changed, Back closes at once; the prompt's only In is still the one
			// from before.
			Tap(mm.transform.Find("UI/Buttons/SettingsButton"));
			Tap(s.transform.Find("SettingsMenu/BackButton"));
			Assert.Equal("Out", menu.triggers.Last());
			Assert.Equal("In", buttons.triggers.Last());
			Assert.Single(prompt.triggers, "In");
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ClearCacheDeletesTheSaveAndCleansTheCacheAtTheNextStart()
		{
			string root = Path.Combine(Path.GetTempPath(), "runner-tests", Path.GetRandomFileName());
			Settings s = OpenSettings(root);
			// The save is master.dat in persistentDataPath. Clear Cache deletes it and sets the
			// ClearCache flag, and the next start with the same root sets the flag back to 0.
			string save = Application.persistentDataPath + "/master.dat";
			File.WriteAllText(save, "");
			Tap(s.transform.Find("SettingsMenu/ClearCacheButton"));
			Assert.False(File.Exists(save));
			Assert.Equal(1, PlayerPrefs.GetInt("ClearCache"));
			TestGame.Start(Example.Scenes.First, root);
			Engine.Frame();
			Assert.Equal(0, PlayerPrefs.GetInt("ClearCache"));
		}

		[Fact]
		public void LanguagePromptRemakesTheMenuInTheChosenLanguageAndItComesUpUsable()
		{
			MainMenu old = OpenMenu();
			StartMenu();
			Tap(old.transform.Find("UI/Buttons/SettingsButton"));
			Settings s = old.GetComponentInChildren<Settings>();
			Tap(s.transform.Find("SettingsMenu/LanguageButton"));
			Assert.Equal("In", Find<Animator>(s, "LanguagePrompt").triggers.Last());
			// Picking a language shows that language's title (the second of the two) and its
			// Continue label before anything is rebuilt.
			Tap(s.transform.Find("LanguagePrompt/PickÍslenska"));
			Assert.Equal(new[] { false, true }, s.transform.Find("LanguagePrompt/Title").Cast<Transform>().Select(t => t.gameObject.activeSelf));
			Assert.True(s.transform.Find("LanguagePrompt/ContinueButton/Íslenska").gameObject.activeSelf);
			Tap(s.transform.Find("LanguagePrompt/ContinueButton"));
			Assert.Single(Object.FindObjectsOfType<Settings>()); // what the ads are started with
			Engine.Frame();
			// After a frame the old menu is destroyed, so Unity's equality reports it as null. The
			// index and the fact that a pick was made are stored, and the new menu is the one the
			// GameManager holds.
			Assert.Equal(1, PlayerPrefs.GetInt("LanguageIndex"));
			Assert.Equal(1, PlayerPrefs.GetInt("DidPickLanguage"));
			Assert.True(old == null);
			Assert.Equal("MainMenu_Íslenska(Clone)", Object.FindObjectOfType<MainMenu>().name);
			Assert.Same(Object.FindObjectOfType<MainMenu>(), GameManager.Master.mainMenu);

			// The new menu's settings, store and world select answer taps.
			Transform mm = GameManager.Master.mainMenu.transform;
			Tap(mm.Find("UI/Buttons/SettingsButton"));
			Assert.True(mm.Find("Settings/SettingsMenu").GetComponent<CanvasGroup>().interactable);
			// The new menu's labels come from the chosen language's prefab.
			Assert.Equal("Vinstri", mm.Find("Settings/SettingsMenu/FlipInterfaceToggle/Left").GetComponent<TMPro.TextMeshProUGUI>().text);
			Tap(mm.Find("Settings/SettingsMenu/BackButton"));
			Tap(mm.Find("UI/Buttons/StoreButton"));
			Assert.True(mm.Find("StoreScreen").GetComponent<CanvasGroup>().interactable);
			Tap(mm.Find("StoreScreen/Buttons/ExitButton"));
			Tap(mm.Find("UI/WorldSelect/World1/Level1"));
			Engine.Frame();
			// A level tap from the rebuilt menu reaches LoadingScene within one frame.
			Assert.Equal("LoadingScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ProfanityListFromACrlfFileGivesItsWordsAndRefusesANameHoldingOne()
		{
			Settings s = OpenSettings();
			// The words come out with no line-end characters.
			Assert.Equal(new[] { "darn", "heck", "butt" }, s.profanityList);
			Tap(s.transform.Find("SettingsMenu/LogInButton"));
			TMPro.TMP_InputField name = Find<TMPro.TMP_InputField>(s, "LogInMenu/Panel/NameField");
			name.ActivateInputField();
			// "Buttercup" is refused for holding "butt", which shows the match ignores case and
			// looks inside the name.
			name.text = "Buttercup";
			name.DeactivateInputField();
			Assert.False(s.nameValid);
			Assert.Equal(Color.red, name.transform.Find("Highlight").GetComponent<Image>().color);
			// A refused name turns the highlight red and shows the eighth feedback message.
			Assert.True(s.transform.Find("LogInMenu/Panel/FeedbackMessage").GetChild(7).gameObject.activeSelf);
			name.ActivateInputField();
			name.text = "Carrot";
			name.DeactivateInputField();
			Assert.True(s.nameValid);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void DebugTogglesSwitchLevelPartsCollisionAndReadOutsOnApply()
		{
			// Obstacles off hides the level's Obstacles object, and Collision off makes the player
			// ignore hazards. The three readouts appear under InGame/Debug once Apply is tapped.
			Settings s = InGame();
			GlobalInterface gi = s.GetComponent<GlobalInterface>();
			gi.FadeIn(Find<Animator>(s, "DebugMenu")); // as the pause menu's debug button does
			Transform debug = s.transform.Find("DebugMenu");
			foreach (string t in new[] { "Obstacles", "Collision" }) debug.Find(t + "Toggle").GetComponent<Toggle>().isOn = false;
			foreach (string t in new[] { "TimeSlider", "Timer", "FPS" }) debug.Find(t + "Toggle").GetComponent<Toggle>().isOn = true;
			Tap(debug.Find("ApplyButton"));
			Assert.False(Object.FindObjectOfType<LevelMaster>().transform.Find("Level/Obstacles").gameObject.activeSelf);
			Assert.True(Object.FindObjectOfType<PlayerController>().ignoreHazards);
			foreach (string t in new[] { "TimeSlider", "Timer", "FPS" }) Assert.True(s.transform.Find("InGame/Debug/" + t).gameObject.activeSelf);
			// About 1.1 s later every interactable object has the Animator on its first child
			// enabled.
			Engine.Run(1.1f);
			Assert.All(Object.FindObjectsOfType<InteractableObject>(), p => Assert.True(p.transform.GetChild(0).GetComponent<Animator>().enabled));
			Assert.Empty(Debug.Errors);
		}
	}
}
