// Main menu: the menu for the language, title and intro, zoom to world select, music fades, shopkeepers,
// book and candle, credits, button bounce and click sounds, swap buttons, a level started from the world select.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	/// <summary>
	/// Each test drives the main menu with the messages its buttons and animation clips would send.
	/// It then reads back the triggers set on Animators, CanvasGroup interactability and the audio
	/// sources under GlobalAudio.
	/// </summary>
	public class MenuTests
	{
		/// <summary>The game started and taken to the main menu (as the content download does once its packs are in).</summary>
		public static MainMenu OpenMenu(int language = 0, string root = null)
		{
			// The LanguageIndex pref is written after the boot scene starts but before MainMenu
			// loads, so the menu built there is the one for that index. The first test shows index
			// 1 giving the "_Íslenska" prefab. Two frames pass before the menu is looked up.
			TestGame.Start(Example.Scenes.First, root);
			PlayerPrefs.SetInt("LanguageIndex", language);
			SceneManager.LoadScene("MainMenu");
			Engine.Frames(2);
			return Object.FindObjectOfType<MainMenu>();
		}

		/// <summary>The zoom to the book ends (the camera clip's event) with the menu's buttons and the world select.</summary>
		public static void ShowButtons()
		{
			// With true, the zoom's end brings in the buttons and the world select. With false, as
			// in the music test, the same end fades the music out and leaves the world select
			// shut.
			GameObject.Find("Level").SendMessage("SwitchZoom", true);
			GameObject.Find("Level").SendMessage("OnFinishedZoom");
		}

		/// <summary>The intro plays, Start is tapped and the camera's zoom to the world select ends (its clip's event).</summary>
		public static MainMenu StartMenu()
		{
			// Four seconds cover the intro: the first test shows 2.5 s is not yet enough for
			// didIntro, while 4 s is.
			Engine.Run(4);
			MainMenu mm = Object.FindObjectOfType<MainMenu>();
			// The tap sets the camera's Zoom trigger, and the zoom clip's ending event is then
			// sent by hand.
			Tap(mm.transform.Find("TitleScreen/StartButton"));
			GameObject.Find("Level").SendMessage("OnFinishedZoom");
			return mm;
		}

		/// <summary>
		/// Calls the Button's click handler straight away with a fresh pointer event, so any
		/// component on an object that has a Button can be tapped. An object with no Button fails
		/// on the null result.
		/// </summary>
		public static void Tap(Component c) { c.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current)); }
		static string Scene { get { return SceneManager.GetActiveScene().name; } }
		public static Transform Sounds() { return GameObject.Find("GlobalAudio").transform; }
		/// <summary>
		/// True when any source under GlobalAudio holds a clip of that name; it checks which clip
		/// is held, not whether it is playing.
		/// </summary>
		static bool Playing(string clip) { return Sounds().GetComponentsInChildren<AudioSource>().Any(s => s.clip.name == clip); }

		[Fact]
		public void MenuOpensForTheLanguageAndTheIntroLeadsToTheWorldSelect()
		{
			// Language index 1 gives the menu instance named after that language, and the
			// GameManager keeps a reference to that same instance.
			MainMenu mm = OpenMenu(1);
			Assert.Equal("MainMenu_Íslenska(Clone)", mm.name);
			Assert.Same(mm, GameManager.Master.mainMenu);
			Animator title = mm.transform.Find("TitleScreen").GetComponent<Animator>();
			// At 2.5 s the logo camera is gone and the title has its In trigger, but the intro is
			// not yet marked done. By 4 s the camera, book and candle have Start and didIntro is
			// true.
			Engine.Run(2.5f);
			Assert.Null(GameObject.Find("LogoCam"));
			Assert.Contains("In", title.triggers);
			Assert.False(GameManager.Master.didIntro);
			Engine.Run(1.5f);
			Assert.Contains("Start", Camera.main.GetComponent<Animator>().triggers);
			Assert.Contains("Start", GameObject.Find("BookRoot").GetComponent<Animator>().triggers);
			Assert.Contains("Start", GameObject.Find("candlestick").GetComponent<Animator>().triggers);
			Assert.True(GameManager.Master.didIntro);

			// Start sends the title Out and the camera into Zoom; the zoom's end event then opens
			// both panels.
			Tap(title.transform.Find("StartButton"));
			Assert.Equal("Out", title.triggers.Last());
			Assert.Equal("Zoom", Camera.main.GetComponent<Animator>().triggers.Last());
			GameObject.Find("Level").SendMessage("OnFinishedZoom");
			foreach (string panel in new[] { "UI/Buttons", "UI/WorldSelect" })
			{
				Assert.Equal("In", mm.transform.Find(panel).GetComponent<Animator>().triggers.Last());
				Assert.True(mm.transform.Find(panel).GetComponent<CanvasGroup>().interactable);
			}
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ZoomingIntoTheBookFadesTheMusicOutAndItFadesBackIn()
		{
			MainMenu mm = OpenMenu();
			// One music source per menu track, named by index under the Music object; with three
			// tracks they are Menu0, Menu1 and Menu2.
			Assert.Equal(Enumerable.Range(0, Example.Scenes.MenuTracks).Select(i => "Menu" + i), mm.music.Select(m => m.name));
			Assert.Same(GameObject.Find("Music").transform, mm.music[0].transform.parent);
			// After one second the volumes are at 0.5 and after about 2.1 s at 0, so the fade runs
			// at 0.5 per second and clears fadeOutMusic when done.
			GameObject.Find("Level").SendMessage("SwitchZoom", false);
			GameObject.Find("Level").SendMessage("OnFinishedZoom");
			Engine.Run(1);
			Assert.All(mm.music, m => Assert.Equal(0.5f, m.volume, 2));
			Engine.Run(1.1f);
			Assert.All(mm.music, m => Assert.Equal(0f, m.volume));
			Assert.False(mm.fadeOutMusic);
			// Setting fadeInMusic brings every source back to 1 within 2.1 s and clears the flag.
			// The world select is still shut, since this path never opens it.
			mm.fadeInMusic = true;
			Engine.Run(2.1f);
			Assert.All(mm.music, m => Assert.Equal(1f, m.volume));
			Assert.False(mm.fadeInMusic);
			Assert.False(mm.transform.Find("UI/WorldSelect").GetComponent<CanvasGroup>().interactable);
		}

		[Fact]
		public void ShopkeepersBlinkIdleAndApprove()
		{
			OpenMenu();
			Animator a = Object.FindObjectOfType<JinJanHelper>().GetComponent<Animator>();
			// In six seconds each shopkeeper blinks three or four times, and exactly one idle
			// trigger ("1" or "2") fires.
			Engine.Run(6);
			Assert.InRange(a.triggers.Count(t => t == "JinBlink"), 3, 4);
			Assert.InRange(a.triggers.Count(t => t == "JanBlink"), 3, 4);
			Assert.Single(a.triggers, t => t == "1" || t == "2");
			// After Approval, the last trigger that is not a blink within about 20 s is "3".
			Object.FindObjectOfType<JinJanHelper>().Approval();
			Engine.Run(19.9f);
			Assert.Equal("3", a.triggers.Where(t => !t.EndsWith("Blink")).Last());
		}

		[Fact]
		public void StoreEntryWelcomesOnceAndBookAndCandleSound()
		{
			OpenMenu();
			JinJanHelper jj = Object.FindObjectOfType<JinJanHelper>();
			GameObject level = GameObject.Find("Level");
			// InitStore plays the welcome trigger "0" and sets welcomed. ResetJinJan clears the
			// flag so the next store entry welcomes again.
			level.SendMessage("InitStore");
			Assert.Contains("0", jj.GetComponent<Animator>().triggers);
			Assert.True(jj.welcomed);
			level.SendMessage("ResetJinJan");
			Assert.False(jj.welcomed);

			level.SendMessage("BookFlop");
			Assert.True(Playing("BookFlop"));
			// The candle button lives in the buttons panel, so that panel is brought in first.
			ShowButtons();
			Transform candle = GameObject.Find("candlestick").transform;
			// The first tap switches off the candle's light and particles with the snuff sound;
			// the second tap lights it again.
			Tap(Object.FindObjectOfType<MainMenu>().transform.Find("UI/Buttons/CandleButton"));
			Assert.False(candle.Find("Point light").gameObject.activeSelf);
			Assert.False(candle.Find("Particle System").gameObject.activeSelf);
			Assert.True(Playing("CandleSnuff"));
			Tap(Object.FindObjectOfType<MainMenu>().transform.Find("UI/Buttons/CandleButton"));
			Assert.True(candle.Find("Point light").gameObject.activeSelf);
			Assert.True(candle.Find("Particle System").gameObject.activeSelf);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void CreditsRollPauseWhileHeldAndGiveTheMenuBackAtTheEndOrOnExit()
		{
			MainMenu mm = OpenMenu();
			ShowButtons();
			Transform buttons = mm.transform.Find("UI/Buttons"), settings = mm.transform.Find("Settings/SettingsMenu");
			Tap(buttons.Find("CreditsButton"));
			RollCredits credits = mm.GetComponentInChildren<RollCredits>();
			Transform content = credits.transform.Find("Rect/Viewport/Content");
			Assert.Equal("In", credits.GetComponent<Animator>().triggers.Last());
			Engine.Frame(); // the "In" clip sets the roll going
			// The roll moves the content up by credits.speed each second. Holding the mouse button
			// stops it, so a second spent held leaves y where it was.
			float y = content.localPosition.y;
			Engine.Run(1);
			Assert.Equal(y + credits.speed, content.localPosition.y, 1);
			Assert.True(credits.transform.Find("Rect").GetComponent<ScrollRect>().enabled);
			Input.Press(KeyCode.Mouse0);
			Engine.Run(1);
			Assert.Equal(y + credits.speed, content.localPosition.y, 1);
			Input.Release(KeyCode.Mouse0);

			// The roll runs to its end: the credits go, the menu's buttons come back and Settings opens.
			Until(() => !credits.rollIt);
			Assert.Equal("Out", credits.GetComponent<Animator>().triggers.Last());
			Assert.False(credits.GetComponent<CanvasGroup>().interactable);
			// About 1.1 s later the content is back at -5083.5, where it sat before the roll, and
			// its ScrollRect is off.
			Engine.Run(1.1f);
			Assert.Equal(-5083.5f, content.localPosition.y);
			Assert.False(credits.transform.Find("Rect").GetComponent<ScrollRect>().enabled);
			// Settings opening here shows the menu's buttons were handed back.
			Tap(buttons.Find("SettingsButton"));
			Assert.True(settings.GetComponent<CanvasGroup>().interactable);

			// The same after Exit part way.
			Tap(settings.Find("BackButton"));
			Tap(buttons.Find("CreditsButton"));
			Engine.Run(2);
			Assert.True(content.localPosition.y > -5083.5f);
			// Exit part way resets the roll the same way as running to its end.
			Tap(credits.transform.Find("ExitButton"));
			Engine.Run(1.1f);
			Assert.False(credits.rollIt);
			Assert.Equal(-5083.5f, content.localPosition.y);
			Tap(buttons.Find("SettingsButton"));
			Assert.True(settings.GetComponent<CanvasGroup>().interactable);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void PressedButtonBouncesInItsCloneAndGoesBackToItsPlace()
		{
			MainMenu mm = OpenMenu();
			ShowButtons();
			Engine.Frame();
			Transform button = mm.transform.Find("UI/Buttons/CreditsButton");
			Transform buttons = button.parent;
			// The index is kept to check that the clone and later the button sit at the same place
			// in the layout.
			int index = button.GetSiblingIndex();
			var data = new PointerEventData(EventSystem.current);
			// Pointer down wraps the button in a ButtonBounce clone under the same parent, at the
			// button's own index.
			button.GetComponent<EventTrigger>().OnPointerDown(data);
			Transform clone = button.parent;
			Assert.Equal("ButtonBounce(Clone)", clone.name);
			Assert.Same(buttons, clone.parent);
			Assert.Equal(index, clone.GetSiblingIndex());
			button.GetComponent<EventTrigger>().OnPointerUp(data);
			Assert.Equal("Up", clone.GetComponent<Animator>().triggers.Last());
			// FinishClick puts the button back at its index, and the clone is gone one frame
			// later.
			clone.gameObject.SendMessage("FinishClick"); // the clone's animation ends
			Engine.Frame();
			Assert.Same(buttons, button.parent);
			Assert.Equal(index, button.GetSiblingIndex());
			Assert.Null(GameObject.Find("ButtonBounce(Clone)"));

			// Not interactable: no clone.
			button.GetComponent<Button>().interactable = false;
			button.GetComponent<EventTrigger>().OnPointerDown(data);
			Assert.Same(buttons, button.parent);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ClickSoundPlaysAfterTheFirstSecondWithinItsRanges()
		{
			MainMenu mm = OpenMenu();
			ShowButtons();
			SoundObject so = mm.transform.Find("UI/Buttons/CandleButton").GetComponent<SoundObject>();
			// A tap in the first second makes no click. After that, the click's pitch and volume
			// fall within the SoundObject's min and max.
			Tap(so);
			Assert.False(Playing("Click"));
			Engine.Run(1);
			Tap(so);
			AudioSource click = Sounds().GetComponentsInChildren<AudioSource>().Single(s => s.clip.name == "Click");
			Assert.InRange(click.pitch, so.minPitch, so.maxPitch);
			Assert.InRange(click.volume, so.minVol, so.maxVol);
		}

		[Fact]
		public void TheWorldSelectStartsAnUnlockedLevelAndALockedOneStaysInTheMenu()
		{
			// A full boot starts at the language prompt; choosing English and tapping Continue
			// leads on to MainMenu.
			TestGame.Start();
			Engine.Frame();
			Tap(GameObject.Find("Canvas/LanguagePrompt/Languages/English").transform);
			Tap(GameObject.Find("Canvas/LanguagePrompt/ContinueButton/English").transform);
			Until(() => Scene == "MainMenu");
			Transform select = StartMenu().transform.Find("UI/WorldSelect");
			// World2's toggle sets currentWorld to 1, as worlds count from 0. World2's first level
			// and World1's second are still locked, so tapping them leaves the scene at MainMenu.
			select.Find("World2").GetComponent<Toggle>().OnPointerClick(new PointerEventData(EventSystem.current));
			Assert.Equal(1, GameManager.Master.currentWorld);
			Tap(select.Find("World2/Level1"));
			Tap(select.Find("World1/Level2"));
			Engine.Frames(2);
			Assert.Equal("MainMenu", Scene);

			// World1's first level is open: it loads until its guide is active, at world, level
			// and path 0.
			Tap(select.Find("World1/Level1"));
			Until(() => Object.FindObjectOfType<GuideMaster>() is GuideMaster g && g.guideActive);
			LevelMaster lm = Object.FindObjectOfType<LevelMaster>();
			Assert.Equal(GameManager.Master.worldInfo[0].levelInfo[0].levelName, Scene);
			Assert.Equal(0, lm.currentWorld);
			Assert.Equal(0, lm.currentLevel);
			Assert.Equal(0, lm.currentPath);

			// The run reaches the finish line (the trigger message the engine sends), the level's end counts up, and the player quits.
			Until(() => lm.running);
			Collider finish = lm.transform.Find("Level/Obstacles/Path 1/FinishLine").GetComponentInChildren<Collider>();
			// The player's hazard collider is found under its first child, and the finish collider
			// is passed as the message's argument.
			Object.FindObjectOfType<PlayerController>().transform.GetChild(0).Find("HazardCollider").SendMessage("OnTriggerStay", finish);
			Transform end = GameManager.Master.globalInterface.transform.Find("LevelFinishedPrompt/Panel");
			end.SendMessage("AddBerries");
			// The tutorial has no objectives: its three stars slam in turn, each clip calling for the next.
			foreach (Animator star in new[] { 1, 2, 3 }.Select(i => end.Find("Star" + i).GetComponent<Animator>()))
			{
				// Each star waits for its Slam trigger; LevelEndAwardStar is then sent as the
				// clip's event, and that calls for the next star.
				Until(() => star.triggers.Contains("Slam"));
				star.SendMessage("LevelEndAwardStar");
			}
			// Quit is tapped only once the continue section takes input.
			Until(() => end.Find("ContinueSection").GetComponent<CanvasGroup>().interactable);
			Tap(end.Find("ContinueSection/QuitButton"));
			Until(() => Scene == "MainMenu");
			Engine.Frame();
			// Back in the menu the world select stays shut until the zoom ends again.
			Assert.False(GameManager.Master.mainMenu.transform.Find("UI/WorldSelect").GetComponent<CanvasGroup>().interactable);
			select = StartMenu().transform.Find("UI/WorldSelect");
			// Finishing the first level has opened World1's second level, which starts on path 1.
			Tap(select.Find("World1/Level2"));
			Until(() => Object.FindObjectOfType<LevelMaster>() is LevelMaster next && next.currentLevel == 1);
			Assert.Equal(GameManager.Master.worldInfo[0].levelInfo[1].levelName, Scene);
			Assert.Equal(1, Object.FindObjectOfType<LevelMaster>().currentPath);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void WorldTabsSwapForwardAndBack()
		{
			MainMenu mm = OpenMenu();
			Transform select = mm.transform.Find("UI/WorldSelect");
			// On opening, World1's tab has had forward and World2's nothing. Two clicks on World2
			// give forward then backward, so a second click swaps the tab back.
			Assert.Equal(new[] { "forward" }, select.Find("World1").GetComponent<Animator>().triggers);
			Assert.Empty(select.Find("World2").GetComponent<Animator>().triggers);
			ShowButtons();
			Toggle world2 = select.Find("World2").GetComponent<Toggle>();
			world2.OnPointerClick(new PointerEventData(EventSystem.current));
			world2.OnPointerClick(new PointerEventData(EventSystem.current));
			Assert.Equal(new[] { "forward", "backward" }, world2.GetComponent<Animator>().triggers);
		}
	}
}
