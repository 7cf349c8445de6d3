// Content download in LoadingScene: the language prompt, the 18 packs, cellular consent, no network, the ClearCache pref.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Every test boots the game through TestGame.Start and advances it by hand with Engine.Frame.
	/// It reads results back through hierarchy paths, Image fills, PlayerPrefs, cache directories
	/// and the triggers each Animator has received.
	/// </summary>
	public class DownloadTests
	{
		/// <summary>
		/// These are the 19 CurrentBundleText labels a full first download is expected to show, in
		/// order, from "initializing" to "finishing up". The loop below records a label only when
		/// it differs from the last one recorded, so this list is matched against label changes,
		/// not against frames.
		/// </summary>
		static readonly string[] Steps = { "initializing", "loading characters", "loading interface", "loading level data", "loading levels",
			"loading miscellaneous props", "loading obstacles", "loading particles", "loading loot", "loading rocks", "loading other assets",
			"loading skies", "loading small plants", "loading sounds", "loading structures", "loading terrains", "loading trees", "loading water", "finishing up" };

		[Fact]
		public void FirstStartAsksForTheLanguageAndLoadsInIt()
		{
			TestGame.Start();
			Engine.Frame();
			Transform prompt = GameObject.Find("Canvas/LanguagePrompt").transform;
			// After one frame the language prompt has been told to animate in. No InitMenuHelper
			// exists yet, so the download menu waits until a language is chosen.
			Assert.Equal(new[] { "In" }, prompt.GetComponent<Animator>().triggers);
			Assert.Null(Object.FindObjectOfType<InitMenuHelper>());

			Tap("Canvas/LanguagePrompt/Languages/Íslenska");
			// Shown lists each child's activeSelf, so { false, true } means that picking a
			// language hid the first child of Title and of ContinueButton and showed the second.
			Assert.Equal(new[] { false, true }, Shown(prompt.Find("Title")));
			Assert.Equal(new[] { false, true }, Shown(prompt.Find("ContinueButton")));
			Tap("Canvas/LanguagePrompt/ContinueButton/Íslenska");

			// Íslenska is stored as LanguageIndex 1, together with the DidPickLanguage flag that
			// the later starts rely on to skip the prompt.
			Assert.Equal(1, PlayerPrefs.GetInt("LanguageIndex"));
			Assert.Equal(1, PlayerPrefs.GetInt("DidPickLanguage"));
			Assert.Equal("Out", prompt.GetComponent<Animator>().triggers.Last());
			Assert.Equal(new[] { false, true }, Shown(GameObject.Find("Canvas/LoadingScreen/LoadingAnimation/Text").transform));
			Transform menu = Menu();
			Assert.Equal("InitMenu Íslenska(Clone)", menu.name);
			Assert.Equal("initializing", Text(menu, "CurrentBundleText"));
			// The first tip is drawn from flavorText[1], the entry at the same index as the chosen
			// language.
			Assert.Contains(menu.Find("LoadingText").GetComponent<TMPro.TextMeshProUGUI>().text, menu.GetComponentInChildren<LoadingTextChange>().flavorText[1].strings);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void PacksLoadInOrderWithProgressThenTheMenuAndNextStartGoesThroughTheCache()
		{
			// The returned root is kept so that the second start below reuses the same saved prefs
			// and bundle cache.
			string root = TestGame.Start();
			PickLanguage(0);
			Transform menu = Menu();
			Image total = Fill(menu, "Total"), step = Fill(menu, "Step");
			Text stepText = menu.Find("CurrentBundleText").GetComponent<Text>(), bytes = menu.Find("BytesText").GetComponent<Text>();
			Image[] stickers = Enumerable.Range(1, 12).Select(i => menu.GetChild(i).GetChild(0).GetComponent<Image>()).ToArray();
			var steps = new List<string> { stepText.text };
			var kb = new HashSet<string>();
			var stickersAt = new List<float>();
			float last = 0f;
			bool banner = false;
			// The loop runs at most 600 frames and stops as soon as LoadingScene is no longer
			// active. Each frame it latches whether the banner was ever showing, records label
			// changes, collects each byte label with the step fill, and checks that the total
			// never goes backwards. It also notes the total fill at the moment each sticker
			// becomes enabled; stickers enabled in the same frame share one value.
			for (int f = 0; f < 600 && SceneManager.GetActiveScene().name == "LoadingScene"; f++)
			{
				Engine.Frame();
				banner |= BannerView.Last?.IsShowing == true;
				if (steps.Last() != stepText.text) steps.Add(stepText.text);
				kb.Add(bytes.text + " " + step.fillAmount.ToString("F2"));
				Assert.True(total.fillAmount >= last);
				last = total.fillAmount;
				while (stickersAt.Count < stickers.Count(s => s.enabled)) stickersAt.Add(total.fillAmount);
			}
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(Steps, steps);
			Assert.Empty(Debug.Errors);
			Engine.Frame();
			// The banner must have shown during loading and must be hidden one frame into
			// MainMenu.
			Assert.True(banner && !BannerView.Last.IsShowing);
			// 160/180 is 0.888…, which F2 formats as "0.89", so the step bar's fill equals the
			// current pack's byte ratio at that frame.
			Assert.Contains("160/180 KB 0.89", kb);
			Assert.Equal(1f, total.fillAmount);
			Assert.Equal(12, stickersAt.Count);
			// Sticker i must appear while the total fill is between (i+1)/12 and (i+2)/12. For
			// example, sticker 0 appearing at a fill of 0.09 gives 0.09 × 12 − 0 = 1.08, which
			// lies inside [1, 2]. The 1e-4 slack absorbs float error at an exact twelfth.
			Assert.All(stickersAt.Select((p, i) => p * 12 - i), d => Assert.InRange(d, 1f - 1e-4f, 2f));
			Assert.Equal(18, Directory.GetDirectories(Path.Combine(Application.persistentDataPath, "BundleCache")).Length);

			TestGame.Start(root: root);
			Engine.Frame();
			// On the second start with the same root the language prompt gets no trigger, because
			// DidPickLanguage was saved.
			Assert.Empty(GameObject.Find("Canvas/LanguagePrompt").GetComponent<Animator>().triggers);
			Assert.Equal("initializing", Text(Menu(), "CurrentBundleText"));
			// Twenty frames are enough to reach MainMenu, and the cache still holds 18
			// directories, so none were added.
			Engine.Frames(20);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(18, Directory.GetDirectories(Path.Combine(Application.persistentDataPath, "BundleCache")).Length);
		}

		[Fact]
		public void CarrierDataAsksBeforeDownloading()
		{
			TestGame.Start();
			// Reachability is set before the language is picked, so the download's first check
			// already sees carrier data.
			Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
			PickLanguage(0);
			Transform menu = Menu();
			Animator data = menu.Find("UseCellularDataPrompt").GetComponent<Animator>(), retry = menu.Find("TryAgainPrompt").GetComponent<Animator>();
			Engine.Frames(3);
			Assert.Equal(new[] { "In" }, data.triggers);
			Tap(menu, "UseCellularDataPrompt/No");
			Assert.Equal(new[] { "In" }, retry.triggers);
			Tap(menu, "TryAgainPrompt/TryAgain");
			// Try again sends the cellular prompt out and back in. Nothing has started loading and
			// the pref is still 0, so declining is not stored as consent.
			Assert.Equal(new[] { "In", "Out", "In" }, data.triggers);
			Assert.Equal("initializing", Text(menu, "CurrentBundleText"));
			Assert.Equal(0, PlayerPrefs.GetInt("CanUseCellularData"));

			// Accepting stores the consent and lets the download move past "initializing" within
			// 30 frames, and the prompt receives one more trigger.
			Tap(menu, "UseCellularDataPrompt/Yes");
			Assert.Equal(1, PlayerPrefs.GetInt("CanUseCellularData"));
			Engine.Frames(30);
			Assert.NotEqual("initializing", Text(menu, "CurrentBundleText"));
			Assert.Equal(4, data.triggers.Count);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void NoNetworkOffersTryAgainOrQuitWhileTipsChange()
		{
			TestGame.Start();
			Application.internetReachability = NetworkReachability.NotReachable;
			PickLanguage(1);
			Transform menu = Menu();
			Animator retry = menu.Find("TryAgainPrompt").GetComponent<Animator>();
			Engine.Frame();
			Assert.Equal(new[] { "In" }, retry.triggers);
			Tap(menu, "TryAgainPrompt/TryAgain");
			// Tapping try again while still offline takes the prompt out and straight back in.
			Assert.Equal(new[] { "In", "Out", "In" }, retry.triggers);

			var tip = menu.Find("LoadingText").GetComponent<TMPro.TextMeshProUGUI>();
			var changes = new List<float>();
			string[] tips = menu.GetComponentInChildren<LoadingTextChange>().flavorText[1].strings;
			for (int f = 0; f < 60 * 40; f++)
			{
				string before = tip.text;
				Engine.Frame();
				Assert.Contains(tip.text, tips);
				if (tip.text != before) changes.Add(Time.realtimeSinceStartup);
			}
			// A new roll may draw the same tip, so a tip can stay for two rolls.
			Assert.InRange(changes.Count, 4, 13);
			// The gaps between consecutive changes are measured in real seconds and must fall
			// between about 3 and 12.
			Assert.All(changes.Zip(changes.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 2.99f, 12.04f));

			var log = new List<string>();
			// Debug.Output is swapped so the log lines can be captured. It is restored in finally,
			// so a failing tap cannot leave the capture in place for later tests.
			System.Action<LogType, string> output = Debug.Output;
			Debug.Output = (type, text) => log.Add(text);
			try { Tap(menu, "TryAgainPrompt/Quit"); }
			finally { Debug.Output = output; }
			Assert.Contains("[application] quit", log);
		}

		[Fact]
		public void ANetworkDropDuringAPackAsksToTryAgainForThatPack()
		{
			TestGame.Start();
			PickLanguage(0);
			Transform menu = Menu();
			// Twenty frames put the download inside a pack, and that pack's label is kept before
			// the network drops.
			Engine.Frames(20);
			string pack = Text(menu, "CurrentBundleText");
			Application.internetReachability = NetworkReachability.NotReachable;
			Engine.Frames(3);
			Assert.Equal(new[] { "In" }, menu.Find("TryAgainPrompt").GetComponent<Animator>().triggers);
			// The prompt comes up while the label still names the same pack.
			Assert.Equal(pack, Text(menu, "CurrentBundleText"));
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Tap(menu, "TryAgainPrompt/TryAgain");
			for (int f = 0; f < 600 && SceneManager.GetActiveScene().name == "LoadingScene"; f++)
				Engine.Frame();
			Assert.Equal(18, Directory.GetDirectories(Path.Combine(Application.persistentDataPath, "BundleCache")).Length);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ClearCachePrefEmptiesTheCacheAtTheNextStartOnce()
		{
			string root = TestGame.Start();
			PickLanguage(0);
			Engine.Frames(300);
			// The pref is set after the first download, so it only takes effect at the next start.
			PlayerPrefs.SetInt("ClearCache", 1);

			TestGame.Start(root: root);
			Engine.Frame();
			// One frame into the next start the pref is back to 0, and the loading screen has been
			// sent out exactly once.
			Assert.Equal(0, PlayerPrefs.GetInt("ClearCache"));
			Assert.Equal(new[] { "Out" }, GameObject.Find("Canvas/LoadingScreen").GetComponent<Animator>().triggers);
			Engine.Frames(300);

			TestGame.Start(root: root);
			Engine.Frame();
			// A third start sees the pref at 0 and the loading screen gets no trigger, so the
			// clearing ran only once.
			Assert.Empty(GameObject.Find("Canvas/LoadingScreen").GetComponent<Animator>().triggers);
		}

		static void PickLanguage(int language)
		{
			Engine.Frame();
			// The language is chosen by child index, and its name is reused to find the continue
			// button child of the same name.
			string name = GameObject.Find("Canvas/LanguagePrompt/Languages").transform.GetChild(language).name;
			Tap("Canvas/LanguagePrompt/Languages/" + name);
			Tap("Canvas/LanguagePrompt/ContinueButton/" + name);
		}

		static Transform Menu() { return Object.FindObjectOfType<InitMenuHelper>().transform; }
		static string Text(Transform menu, string path) { return menu.Find(path).GetComponent<Text>().text; }
		/// <summary>
		/// For bar "Total" this path resolves to LoadBarBG/TotalFillMask/TotalFill.
		/// </summary>
		static Image Fill(Transform menu, string bar) { return menu.Find("LoadBarBG/" + bar + "FillMask/" + bar + "Fill").GetComponent<Image>(); }
		static bool[] Shown(Transform parent) { return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject.activeSelf).ToArray(); }
		/// <summary>
		/// An empty path makes the two-argument overload tap the found object itself.
		/// </summary>
		static void Tap(string path) { Tap(GameObject.Find(path).transform, ""); }
		static void Tap(Transform parent, string path)
		{
			Transform t = path == "" ? parent : parent.Find(path);
			// The click goes straight to the Button's handler with a fresh PointerEventData, with
			// no raycast involved.
			t.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
		}
	}
}
