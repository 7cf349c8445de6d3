// Store, purchases and rewarded ads: store screens, upgrades, runes, changing room, berry packs, rewarded ad, banner.
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Tests.MenuTests;

namespace Tests
{
	/// <summary>
	/// Drives the store through the same taps a player makes, starting from the main menu, and
	/// checks game state, shown texts and the triggers the animators received; every test ends by
	/// asserting that nothing was logged to Debug.Errors.
	/// </summary>
	public class StoreTests
	{
		/// <summary>
		/// Read on each use, so it follows whatever GameManager.Master is at that moment.
		/// </summary>
		static GameManager Gm { get { return GameManager.Master; } }
		/// <summary>
		/// The screen-space store overlay under the Settings object, searched for again on each
		/// call; EnterStore returns the world-space store instead.
		/// </summary>
		static Transform Overlay { get { return UnityEngine.Object.FindObjectOfType<Settings>().transform.Find("StoreScreen"); } }
		/// <summary>
		/// A path that is not found makes Find return null and the call throw, which fails the
		/// test.
		/// </summary>
		static string Text(Transform t, string path) { return t.Find(path).GetComponent<TextMeshProUGUI>().text; }
		static Animator Anim(Transform t, string path) { return t.Find(path).GetComponent<Animator>(); }
		static void Tap(Transform t, string path)
		{
			var tap = new PointerEventData(EventSystem.current);
			// Toggles are tried first and anything else is clicked as a Button, so an object with
			// neither throws.
			if (t.Find(path).GetComponent<Toggle>() is Toggle toggle) toggle.OnPointerClick(tap); else t.Find(path).GetComponent<Button>().OnPointerClick(tap);
		}
		/// <summary>
		/// activeSelf ignores the parents, so an object counts as shown even under a hidden parent.
		/// </summary>
		static bool Active(Transform t, string path) { return t.Find(path).gameObject.activeSelf; }
		/// <summary>The index of the store error on show, -1 for none.</summary>
		static int StoreError() { Transform e = Overlay.Find("StoreErrorText/StoreErrorText"); return Enumerable.Range(0, e.childCount).SingleOrDefault(i => e.GetChild(i).gameObject.activeSelf, -1); }

		/// <summary>The menu opened with these berries, and the store entered with its button; the world-space store.</summary>
		static Transform EnterStore(int berries, Action before = null)
		{
			MainMenu mm = OpenMenu();
			ShowButtons();
			Gm.berries = berries;
			// before runs after the berries are set but before the store button is tapped, so the
			// store opens on the seeded state.
			before?.Invoke();
			Tap(mm.transform, "UI/Buttons/StoreButton");
			return mm.transform.Find("StoreScreen");
		}

		[Fact]
		public void StoreScreensShowUpgradesAndPricesAndMoveTheCameraAndShopkeepers()
		{
			// Rune stages 0, 2, 4 and 5: at stage 2 Rune1 costs 2000, at stage 4 Rune2 costs 8000,
			// and Rune3 at stage 5 shows no price, berry icon or stat change.
			Transform world = EnterStore(0, () => Gm.upgradeStages = new[] { 0, 2, 4, 5 });
			Transform ups = world.Find("UpgradeStructure");
			Assert.True(Active(ups, "Rune1/Stage1") && !Active(ups, "Rune1/Stage2"));
			Assert.Equal("Go", Anim(ups, "Rune1/Stage0").triggers.Last());
			Assert.Equal("2000", Text(ups, "Rune1/PriceText"));
			Assert.Equal("+1 s", Text(ups, "Rune1/StatChangeText"));
			Assert.Equal("8000", Text(ups, "Rune2/PriceText"));
			Assert.Equal("", Text(ups, "Rune3/PriceText"));
			Assert.False(Active(ups, "Rune3/BerryIcon") || Active(ups, "Rune3/StatChangeText"));
			// After 2.1 s the music has crossed from Menu0 to Store1; volumes are compared to one
			// decimal place.
			Engine.Run(2.1f);
			Transform music = GameObject.Find("Music").transform;
			Assert.Equal(0f, music.Find("Menu0").GetComponent<AudioSource>().volume, 1);
			Assert.Equal(1f, music.Find("Store1").GetComponent<AudioSource>().volume, 1);

			// Each store button sets one trigger on the shopkeepers and one on the camera, so both
			// are checked as a pair; the berry shop uses the B-prefixed shopkeeper triggers.
			Animator cam = Camera.main.GetComponent<Animator>(), keepers = GameObject.Find("Shopkeepers").GetComponent<Animator>();
			Tap(world, "Buttons/BerryShopButton");
			// Prices are read from the pack buttons in child order.
			Assert.Equal(new[] { "0.99 USD", "1.99 USD", "3.99 USD", "6.99 USD" }, world.Find("BerryShopMenu/ButtonLayout").Cast<Transform>().Select(p => Text(p, "PriceText")));
			Assert.Equal(("BOut", "BerryShopIn"), (keepers.triggers.Last(), cam.triggers.Last()));
			Tap(world, "BerryShopMenu/BackButton");
			Assert.Equal(("BIn", "BerryShopOut"), (keepers.triggers.Last(), cam.triggers.Last()));
			Tap(world, "Buttons/UpgradesButton");
			Assert.Equal(("Out", "UpgradesIn"), (keepers.triggers.Last(), cam.triggers.Last()));
			Tap(ups, "BackButton");
			Assert.Equal(("In", "UpgradesOut"), (keepers.triggers.Last(), cam.triggers.Last()));
			// The changing room is driven by the bool B, not a trigger, and its overlay's
			// CanvasGroup turns interactable while it is open.
			Animator room = GameObject.Find("Level").transform.Find("StoreArea/ChangingRoom").GetComponent<Animator>();
			Tap(world, "Buttons/ChangingRoomButton");
			Assert.True(room.GetBool("B") && Overlay.Find("ChangingRoomScreen").GetComponent<CanvasGroup>().interactable);
			Assert.Equal("ChangingRoomIn", cam.triggers.Last());
			Tap(Overlay, "ChangingRoomScreen/BackButton");
			Assert.False(room.GetBool("B"));
			Assert.Equal("ChangingRoomOut", cam.triggers.Last());

			// Leaving the store crosses the music back to Menu0 over the same 2.1 s.
			Tap(world, "Buttons/ExitButton");
			Engine.Run(2.1f);
			Assert.Equal(1f, music.Find("Menu0").GetComponent<AudioSource>().volume, 1);
			Assert.Equal(0f, music.Find("Store1").GetComponent<AudioSource>().volume, 1);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void UpgradeTakesBerriesRaisesTheStageAndHidesThePricePastTheLast()
		{
			// Rune0 at stage 3 with 20000 berries: the first buy costs 4000, leaving 16000 and
			// stage 4, and marks the game for saving.
			Transform world = EnterStore(20000, () => Gm.upgradeStages[0] = 3);
			Transform rune = world.Find("UpgradeStructure/Rune0"), prompt = Overlay.Find("BuyUpgradePrompt");
			Tap(rune, "UpgradeButton");
			Assert.Equal("In", Anim(prompt, "").triggers.Last());
			Assert.Equal("Rune0", prompt.Find("RuneIcon").GetComponent<Image>().sprite.name);
			Assert.Equal(("+1 s", "4000"), (Text(prompt, "UpgradeDescription/DynamicText"), Text(prompt, "BerryPrice")));
			Assert.True(Active(prompt, "UpgradeDescription/DurationLabel") && !Active(prompt, "UpgradeDescription/SizeLabel"));
			Tap(prompt, "BuyButton");
			Assert.Equal((16000, 4, true), (Gm.berries, Gm.upgradeStages[0], Gm.saveGame));
			Assert.True(Active(rune, "Stage3") && world.GetComponent<CanvasGroup>().interactable);
			// The rune and the overlay update at once after the buy, and the store turns
			// interactable again.
			Assert.Equal(("8000", "+4 s", "16000"), (Text(rune, "PriceText"), Text(rune, "StatChangeText"), Text(Overlay, "BerryCount")));

			// The second buy costs 8000, leaving 8000 and stage 5, the last, where the price
			// empties.
			Tap(rune, "UpgradeButton");
			Tap(prompt, "BuyButton");
			Assert.Equal((8000, 5), (Gm.berries, Gm.upgradeStages[0]));
			Assert.Equal("", Text(rune, "PriceText"));
			Assert.False(Active(rune, "BerryIcon") || Active(rune, "StatChangeText"));
			// Counting the prompt's triggers before and after the tap proves that a maxed rune
			// opens no prompt.
			int prompts = Anim(prompt, "").triggers.Count;
			Tap(rune, "UpgradeButton");
			Assert.Equal(prompts, Anim(prompt, "").triggers.Count);

			// With 10 berries the Rune1 upgrade gives error 0 and flares the error text instead of
			// opening the prompt.
			Gm.berries = 10;
			Tap(world, "UpgradeStructure/Rune1/UpgradeButton");
			Assert.Equal(0, StoreError());
			Assert.Equal("flare", Anim(Overlay, "StoreErrorText").triggers.Last());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void RuneAmountStaysBetweenOneAndTheRoomLeftAndBuyingAddsThem()
		{
			// Rune2 stock 45 with 1000 berries at 100 a rune; a typed 80 shows 5, so the stock is
			// capped at 50 and only 5 more fit.
			Transform world = EnterStore(1000, () => Gm.runeInventory[2] = 45);
			Transform panel = Overlay.Find("BuyRunePrompt/Panel");
			TMP_InputField field = panel.Find("AmountField").GetComponent<TMP_InputField>();
			Tap(world, "UpgradeStructure/Rune2/BuyRuneButton");
			Assert.Equal(("1", "100"), (field.text, Text(panel, "BerryPrice")));
			// The amount starts at 1, and Less is disabled there so it cannot drop below.
			Assert.False(field.transform.Find("LessButton").GetComponent<Button>().interactable);
			Tap(field.transform, "MoreButton");
			Assert.Equal(("2", "200"), (field.text, Text(panel, "BerryPrice")));
			// Typed 80 is clamped to the 5 left of room, and text that is not a number falls back
			// to 1; the price follows the amount.
			foreach (var (typed, shown) in new[] { ("80", "5"), ("x", "1") })
			{
				field.ActivateInputField();
				field.text = typed;
				field.DeactivateInputField();
				Assert.Equal(shown, field.text);
			}
			Assert.Equal("100", Text(panel, "BerryPrice"));
			// Two Mores from 1 make 3: 300 berries leave 700, and the stock goes from 45 to 48.
			Tap(field.transform, "MoreButton");
			Tap(field.transform, "MoreButton");
			Tap(Overlay, "BuyRunePrompt/BuyButton");
			Assert.Equal((700, 48, true), (Gm.berries, Gm.runeInventory[2], Gm.saveGame));
			Assert.Equal("48", Text(Overlay, "RuneCounts/RuneCount_2"));

			Gm.runeInventory[0] = 50;
			Tap(world, "UpgradeStructure/Rune0/BuyRuneButton");
			// Rune0 at a full 50 gives error 1; 50 berries for Rune1 give error 0, the same error
			// as the short upgrade above.
			Assert.Equal(1, StoreError());
			Gm.berries = 50;
			Tap(world, "UpgradeStructure/Rune1/BuyRuneButton");
			Assert.Equal(0, StoreError());
			// The berries limit the amount as well: 1,700 buy no more than 17.
			Gm.berries = 1700;
			Tap(world, "UpgradeStructure/Rune3/BuyRuneButton");
			field.ActivateInputField();
			field.text = "40";
			field.DeactivateInputField();
			Assert.Equal(("17", "1700"), (field.text, Text(panel, "BerryPrice")));
			Tap(Overlay, "BuyRunePrompt/BuyButton");
			Assert.Equal((0, 17), (Gm.berries, Gm.runeInventory[3]));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ChangingRoomSelectsSpinsSwitchesAndBuysSkins()
		{
			// 6000 berries with Trym skin 2 already owned.
			Transform world = EnterStore(6000, () => Gm.unlockedTrymSkins[2] = 1);
			Tap(world, "Buttons/ChangingRoomButton");
			Engine.Frame();
			Transform room = Overlay.Find("ChangingRoomScreen"), trym = room.Find("SkinWheel/Trym/Viewport/Content");
			Transform skins = GameObject.Find("Level").transform.Find("StoreArea/ChangingRoom/Trym");
			// A skin tapped on the wheel shows its price and, 1.1 s later, replaces the model in
			// the room.
			Tap(trym, "Skin1");
			Assert.Equal("2500", Text(room, "InfoPanel/BerryCount"));
			Assert.True(Active(room, "InfoPanel/Button_Buy/BuyText"));
			Engine.Run(1.1f);
			Assert.True(Active(skins, "Trym_Skin1") && !Active(skins, "Trym_Skin0"));
			// An owned skin shows a price of 0 and is worn at once, with Owned in place of Buy.
			Tap(trym, "Skin2");
			Assert.Equal(("0", 2), (Text(room, "InfoPanel/BerryCount"), Gm.currentTrymSkin));
			Assert.True(Active(room, "InfoPanel/Button_Buy/OwnedText"));
			Engine.Run(1.1f);

			EventTrigger spin = room.Find("SkinWheel/SpinArea").GetComponent<EventTrigger>();
			// A drag of −40 turns the shown model to 20 degrees of yaw; after release it spins
			// back to its rest rotation within 2.1 s.
			spin.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(-40, 0) });
			Assert.Equal(20f, skins.Find("Trym_Skin2").localEulerAngles.y, 1);
			spin.OnPointerUp(new PointerEventData(EventSystem.current));
			Engine.Run(2.1f);
			Assert.True(Quaternion.Angle(Quaternion.identity, skins.Find("Trym_Skin2").localRotation) < 1f);

			Tap(room, "ChangeCharacterButton");
			Assert.True(Active(room, "SkinWheel/Freia") && !Active(room, "SkinWheel/Trym"));
			// Buying Freia skin 3 with the 6000 berries gives error 0 instead of the prompt.
			Tap(room, "SkinWheel/Freia/Viewport/Content/Skin3");
			Tap(room, "InfoPanel/Button_Buy");
			Assert.Equal(0, StoreError());

			Tap(room, "ChangeCharacterButton");
			Tap(trym, "Skin1");
			Tap(room, "InfoPanel/Button_Buy");
			Transform prompt = Overlay.Find("BuySkinPrompt");
			Assert.Equal(("2500", "TrymSkin1"), (Text(prompt, "BerryPrice"), prompt.Find("Skin/Icon").GetComponent<Image>().sprite.name));
			// Buying Trym skin 1 takes its 2500 from 6000, unlocks it, wears it and marks the game
			// for saving.
			Tap(prompt, "BuyButton");
			Assert.Equal((3500, 1, 1, true), (Gm.berries, Gm.unlockedTrymSkins[1], Gm.currentTrymSkin, Gm.saveGame));
			Assert.True(Active(room, "InfoPanel/Button_Buy/OwnedText") && !Active(room, "InfoPanel/Button_Buy/BuyText"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void BerryPackUnpaidShowsItsReasonAndPaidAddsBerries()
		{
			Transform world = EnterStore(100);
			Tap(world, "Buttons/BerryShopButton");
			Transform packs = world.Find("BerryShopMenu/ButtonLayout"), error = Overlay.Find("BerryPurchaseErrorPrompt");
			// The test store declines payment unless TestPaysNext is set, so Pack2 only shows the
			// reason and leaves the 100 berries.
			Tap(packs, "Pack2");
			Assert.Equal("In", Anim(error, "").triggers.Last());
			Assert.Equal(new[] { "The payment was declined." }, error.Find("Text").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<TextMeshProUGUI>().text));
			Assert.Equal(100, Gm.berries);

			IAPButton.IAPButtonStoreManager.Instance.TestPaysNext = true;
			// Pack3 adds 12000, so 100 becomes 12100 on the game and the overlay.
			Tap(packs, "Pack3");
			Transform success = Overlay.Find("BerryPurchaseSuccessPrompt");
			Assert.Equal((12100, true), (Gm.berries, Gm.saveGame));
			Assert.Equal(("+12000", "12100"), (Text(success, "AmountText"), Text(Overlay, "BerryCount")));
			Tap(success, "ContinueButton");
			// Continue after Pack3 sets trigger 3 on JinJan.
			Assert.Equal("3", GameObject.Find("JinJan").GetComponent<Animator>().triggers.Last());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void RewardedAdGivesBerriesWaitsForItsVideoAndStopsAtThreeADay()
		{
			// One ad already watched today; deleting master.dat before the rewards shows that they
			// write it again.
			Transform world = EnterStore(0, () => Gm.adsWatchedToday = 1);
			Transform prompt = Overlay.Find("WatchVideoAdPrompt");
			Tap(world, "Buttons/WatchAdButton");
			Assert.Equal("In", Anim(prompt, "").triggers.Last());
			string save = Path.Combine(Application.persistentDataPath, "master.dat");
			File.Delete(save);
			Tap(prompt, "BuyButton");
			Engine.Frame();
			// After a frame the reward gives 100 berries, counts the ad and sets the reset time
			// about 24 hours ahead.
			Assert.Equal((100, 2, "100"), (Gm.berries, Gm.adsWatchedToday, Text(Overlay, "BerryCount")));
			Assert.InRange((Gm.adResetTime - DateTime.Now).TotalHours, 23.9, 24);
			Assert.Equal("In", Anim(Overlay, "RewardAdSuccessfulPrompt").triggers.Last());

			// The next video is still loading: the wait overlay shows until it plays.
			Tap(world, "Buttons/WatchAdButton");
			Tap(prompt, "BuyButton");
			Assert.True(Active(Overlay, "WaitForAd"));
			Engine.Frames(3);
			Assert.False(Active(Overlay, "WaitForAd"));
			Assert.Equal((200, 3, true), (Gm.berries, Gm.adsWatchedToday, File.Exists(save)));

			// At three ads the button shows error 3 and opens no prompt; once the reset time has
			// passed, the next tap zeroes the count and opens the prompt again.
			int prompts = Anim(prompt, "").triggers.Count;
			Tap(world, "Buttons/WatchAdButton");
			Assert.Equal((3, prompts), (StoreError(), Anim(prompt, "").triggers.Count));
			Gm.adResetTime = DateTime.Now.AddMinutes(-1);
			Tap(world, "Buttons/WatchAdButton");
			Assert.Equal((0, prompts + 1), (Gm.adsWatchedToday, Anim(prompt, "").triggers.Count));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void RewardedAdFailedLoadAndLeavingTheAppShowTheirErrors()
		{
			// Failing the first load makes the store show error 5 one frame after it opens.
			RewardBasedVideoAd.FailNextLoad = "No fill";
			Transform world = EnterStore(0);
			Engine.Frame();
			Assert.Equal(5, StoreError());
			Transform prompt = Overlay.Find("WatchVideoAdPrompt");
			// A load that fails while the player waits ends the wait with the error; the next tap asks anew.
			RewardBasedVideoAd.FailNextLoad = "No fill";
			Tap(world, "Buttons/WatchAdButton");
			Tap(prompt, "BuyButton");
			Assert.True(Active(Overlay, "WaitForAd"));
			Engine.Frames(3);
			// The flare count of 2 covers the error on opening and the one ending the wait.
			Assert.Equal((false, 2), (Active(Overlay, "WaitForAd"), Anim(Overlay, "StoreErrorText").triggers.Count(t => t == "flare")));
			Tap(world, "Buttons/WatchAdButton");
			Tap(prompt, "BuyButton");
			Engine.Frames(3);
			Assert.False(Active(Overlay, "WaitForAd"));
			// The retry loads and plays, paying the 100 berries.
			Assert.Equal(100, Gm.berries);

			Engine.Frames(2);
			// Leaving the app during the video shows error 4 and pays nothing; a frame later a new
			// ad is loaded.
			RewardBasedVideoAd.LeaveAppOnNextShow = true;
			Tap(world, "Buttons/WatchAdButton");
			Tap(prompt, "BuyButton");
			Engine.Frame();
			Assert.Equal((4, 100), (StoreError(), Gm.berries));
			Engine.Frame();
			Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void RemovingTheBannerWaitsForOne()
		{
			OpenMenu();
			AdManager ads = GameManager.Master.adManager;
			// With no banner requested, removeBanner stays set across frames; once RequestBanner
			// runs, the banner is hidden and the flag cleared within two frames.
			ads.removeBanner = true;
			Engine.Frames(3);
			Assert.True(ads.removeBanner);
			ads.RequestBanner();
			Engine.Frames(2);
			Assert.False(BannerView.Last.IsShowing || ads.removeBanner);
		}

		[Fact]
		public void StoreWorksInTheMenuMadeByALanguageChange()
		{
			OpenMenu();
			// Picking Íslenska and continuing replaces the menu with a clone named after the
			// language; the store buttons must still work in it, with the Store0 music after 2.1
			// s.
			Transform first = StartMenu().transform;
			Tap(first, "UI/Buttons/SettingsButton");
			Tap(first, "Settings/SettingsMenu/LanguageButton");
			Tap(first, "Settings/LanguagePrompt/PickÍslenska");
			Tap(first, "Settings/LanguagePrompt/ContinueButton");
			Engine.Frame();
			MainMenu mm = UnityEngine.Object.FindObjectOfType<MainMenu>();
			Assert.Equal("MainMenu_Íslenska(Clone)", mm.name);
			Tap(mm.transform, "UI/Buttons/StoreButton");
			Tap(mm.transform, "StoreScreen/Buttons/BerryShopButton");
			Engine.Run(2.1f);
			Assert.Equal("BerryShopIn", Camera.main.GetComponent<Animator>().triggers.Last());
			Assert.Equal(1f, GameObject.Find("Music").transform.Find("Store0").GetComponent<AudioSource>().volume, 1);
			Assert.Empty(Debug.Errors);
		}
	}
}
