// The store's parts of the "MainMenu" scene: the overlay StoreScreen under Settings and the world-space
// StoreScreen of the menu prefab (with StoreManager, so that a language's new menu has its own) with everything
// StoreManager finds there, the menu's store button, and Level/StoreArea (the changing room with both
// characters' skins). The store's catalog of berry packs is set here, as the purchasing service gives it once
// the store's buttons exist.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Example.MenuParts;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Product ids of the berry packs, in button order: id i goes to the IAPButton on "Pack" +
		/// (i + 1), so "berrypack01" sits on Pack1. The catalog in StoreArea lists the same four
		/// ids.
		/// </summary>
		public static readonly string[] BerryPacks = { "berrypack01", "berrypack02", "berrypack03", "berrypack04" };
		/// <summary>The upgrade stages each rune can be raised through (stage 0 to 5).</summary>
		public const int UpgradeStages = 5;
		/// <summary>
		/// Handed to StoreManager.runePrice in StoreParts.
		/// </summary>
		public const int RunePrice = 100;
		/// <summary>
		/// Each message becomes an inactive label "Error" + its index under StoreErrorText, so the
		/// order of this array decides which ErrorN holds which message.
		/// </summary>
		static readonly string[] StoreErrors = { "Not enough berries!", "You can't carry more than 50 of that rune!", "Something went wrong.",
			"You've watched today's videos. Come back tomorrow!", "The video was left before its end.", "No video could be loaded. Try again later." };
		// In the order StoreManager.OnPurchaseFailed shows them.
		static readonly string[] PurchaseErrors = { "You already bought this.", "A purchase is still pending.", "The payment was declined.",
			"This pack isn't available.", "Purchases aren't available.", "The purchase couldn't be verified.", "The purchase was cancelled.", "The purchase failed." };

		/// <summary>
		/// Builds Level/StoreArea/ChangingRoom with one child per character, each holding Skins
		/// inactive skin objects with Animators, named like "Trym_Skin0". The purchasing catalog is
		/// set first.
		/// </summary>
		static partial void StoreArea(Transform level)
		{
			// Gives each berry pack a price in USD, passed as a string; the ids must match
			// BerryPacks for the pack buttons to find their product.
			IAPButton.IAPButtonStoreManager.SetCatalog("USD", ("berrypack01", "0.99"), ("berrypack02", "1.99"), ("berrypack03", "3.99"), ("berrypack04", "6.99"));

			GameObject area = Child(level, "StoreArea");
			// Skin i of each character, in PlayerController.Characters order.
			GameObject room = Child(area.transform, "ChangingRoom", typeof(Animator));
			foreach (string character in new[] { "Trym", "Freia" })
			{
				Transform skins = Child(room.transform, character).transform;
				// Every skin starts inactive.
				for (int i = 0; i < Skins; i++)
					Child(skins, character + "_Skin" + i, typeof(Animator)).SetActive(false);
			}
		}

		/// <summary>
		/// Needs menuPrefab to already carry MainMenu, a StoreScreen child with an Animator,
		/// UI/Buttons and UI/WorldSelect with Animators, and a camera Animator four first-children
		/// deep. Find returns null for a missing path, and GetComponent on that throws.
		/// StoreManager goes on the world-space StoreScreen, and every button below is wired to
		/// that instance.
		/// </summary>
		static partial void StoreParts(Transform menuPrefab, Transform settings)
		{
			MainMenu mm = menuPrefab.GetComponent<MainMenu>();
			Animator world = menuPrefab.Find("StoreScreen").GetComponent<Animator>();
			StoreManager sm = world.gameObject.AddComponent<StoreManager>();
			// Five clips in this fixed order.
			sm.associatedAudio = new[] { Clip("TrymSkinBought"), Clip("FreiaSkinBought"), Clip("BerriesBought"), Clip("Coins"), Clip("StoreError") };
			// Index 0 is Trym and index 1 is Freia, each with four cheer clips; for example c = 1,
			// i = 2 loads "FreiaCheer2".
			sm.playerSounds = new PlayerSounds[2];
			for (int c = 0; c < 2; c++)
			{
				sm.playerSounds[c] = new PlayerSounds { playerSounds = new System.Collections.Generic.List<AudioClip>() };
				for (int i = 0; i < 4; i++)
					sm.playerSounds[c].playerSounds.Add(Clip((c == 0 ? "Trym" : "Freia") + "Cheer" + i));
			}
			// The price of each stage's upgrade; the last is past the last stage and never shown.
			sm.upgradePriceTiers = new[] { 500, 1000, 2000, 4000, 8000, 0 };
			// Skin 0 costs nothing for either character.
			sm.skinPrices_Trym = new[] { 0, 2500, 5000, 10000 };
			sm.skinPrices_Freia = new[] { 0, 2500, 5000, 10000 };
			sm.runePrice = RunePrice;
			// Icons "Rune0" to "Rune3", one per rune, matching the four runes built in the upgrade
			// structure.
			sm.runeIcons = new Sprite[4];
			for (int r = 0; r < 4; r++)
				sm.runeIcons[r] = Sprite("Rune" + r);
			// Two description sets of six entries each, like the six price tiers: stages 0 to 5,
			// with an empty last entry past the final stage.
			sm.runeUpgradeDescriptions = new[]
			{
				new StringNxArray { strings = new[] { "+1 s", "+1 s", "+1 s", "+1 s", "+4 s", "" } },
				new StringNxArray { strings = new[] { "+20%", "+20%", "+20%", "+20%", "+40%", "" } },
			};
			// Both arrays are only sized here, so their elements stay null.
			sm.musicToFadeIn = new AudioSource[MenuTracks];
			sm.musicToFadeOut = new AudioSource[StoreTracks];
			Animator buttons = menuPrefab.Find("UI/Buttons").GetComponent<Animator>();
			Animator worldSelect = menuPrefab.Find("UI/WorldSelect").GetComponent<Animator>();
			// Relies on the prefab's first-child chain; the store button's "StoreIn" and the
			// exit's "StoreOut" triggers go to this Animator.
			Animator cam = menuPrefab.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Animator>();

			// The menu's store button; the store's exit brings the menu back.
			Button enter = SoundControl<Button>(buttons.transform, "StoreButton");
			// Listeners run in the order they are added: StoreManager enters the store first, then
			// the menu panels fade out, the world store fades in, and the camera is triggered
			// last.
			enter.onClick.AddListener(sm.OnEnterStore);
			Fades(enter, mm, new[] { world }, buttons, worldSelect);
			enter.onClick.AddListener(FixedArg(enter, cam, nameof(Animator.SetTrigger), "StoreIn").Run);

			Transform ws = world.transform;
			// This "Buttons" node lives inside the world-space StoreScreen and is separate from
			// the menu prefab's UI/Buttons.
			Transform menu = UiNode(ws, "Buttons").transform;
			Button exit = SoundControl<Button>(menu, "ExitButton");
			exit.onClick.AddListener(sm.OnExitStore);
			Fades(exit, mm, new[] { buttons, worldSelect }, world);
			exit.onClick.AddListener(FixedArg(exit, cam, nameof(Animator.SetTrigger), "StoreOut").Run);
			SoundControl<Button>(menu, "UpgradesButton").onClick.AddListener(sm.OnEnterUpgradeScreen);
			SoundControl<Button>(menu, "BerryShopButton").onClick.AddListener(sm.OnEnterBerryShopScreen);
			SoundControl<Button>(menu, "WatchAdButton").onClick.AddListener(sm.OnAttemptWatchAd);

			// The berry packs: each button buys its product through the purchasing service.
			Transform shop = UiNode(ws, "BerryShopMenu").transform;
			Transform layout = UiNode(shop, "ButtonLayout").transform;
			for (int i = 0; i < BerryPacks.Length; i++)
			{
				// For i = 0 this is "Pack1" with product "berrypack01".
				Button pack = SoundControl<Button>(layout, "Pack" + (i + 1));
				IAPButton iap = pack.gameObject.AddComponent<IAPButton>();
				iap.productId = BerryPacks[i];
				iap.onPurchaseComplete.AddListener(sm.OnPurchaseSucceeded);
				iap.onPurchaseFailed.AddListener(sm.OnPurchaseFailed);
				// The price label starts empty.
				TextLabel(pack.transform, "PriceText", "");
			}
			SoundControl<Button>(shop, "BackButton").onClick.AddListener(sm.OnExitBerryShopScreen);

			// Each rune's upgrade stages (lit as they are bought), its next price and what it adds.
			Transform upgrades = UiNode(ws, "UpgradeStructure").transform;
			// r goes into FixedArg as a value, so each rune's buttons keep their own index. A
			// lambda capturing the loop variable would see 4 on every button.
			for (int r = 0; r < 4; r++)
			{
				Transform rune = UiNode(upgrades, "Rune" + r).transform;
				// With UpgradeStages = 5 this builds Stage0 to Stage4, all inactive.
				for (int i = 0; i < UpgradeStages; i++)
					UiNode(rune, "Stage" + i, typeof(Animator)).SetActive(false);
				TextLabel(rune, "PriceText", "");
				TextLabel(rune, "StatChangeText", "");
				UiNode(rune, "BerryIcon", typeof(Image));
				Button upgrade = SoundControl<Button>(rune, "UpgradeButton");
				upgrade.onClick.AddListener(FixedArg(upgrade, sm, nameof(StoreManager.OnAttemptPurchaseUpgrade), r).Run);
				Button buyRune = SoundControl<Button>(rune, "BuyRuneButton");
				buyRune.onClick.AddListener(FixedArg(buyRune, sm, nameof(StoreManager.OnAttempPurchaseRune), r).Run);
			}
			SoundControl<Button>(upgrades, "BackButton").onClick.AddListener(sm.OnExitUpgradeScreen);

			// The overlay store lives under Settings, not in the world-space StoreScreen.
			Transform overlay = UiNode(settings, "StoreScreen").transform;
			TextLabel(overlay, "BerryCount", "0");
			Transform counts = UiNode(overlay, "RuneCounts").transform;
			for (int r = 0; r < 4; r++)
				TextLabel(counts, "RuneCount_" + r, "0");
			// The error labels sit in an inner "StoreErrorText" node under an outer one of the
			// same name that carries the Animator.
			Transform errors = UiNode(UiNode(overlay, "StoreErrorText", typeof(Animator)).transform, "StoreErrorText").transform;
			for (int e = 0; e < StoreErrors.Length; e++)
				TextLabel(errors, "Error" + e, StoreErrors[e]).gameObject.SetActive(false);

			Animator upgradePrompt = FadePanel(overlay, "BuyUpgradePrompt");
			UiNode(upgradePrompt.transform, "RuneIcon", typeof(Image));
			Transform description = UiNode(upgradePrompt.transform, "UpgradeDescription").transform;
			TextLabel(description, "DynamicText", "");
			TextLabel(description, "DurationLabel", "Lasts longer:");
			TextLabel(description, "SizeLabel", "Grows bigger:");
			TextLabel(upgradePrompt.transform, "BerryPrice", "");
			// Passing world means closing this prompt fades the world-space store back in.
			PromptButtons(upgradePrompt, mm, world, sm.OnPurchaseUpgrade);

			Animator runePrompt = FadePanel(overlay, "BuyRunePrompt");
			Transform panel = UiNode(runePrompt.transform, "Panel", typeof(Animator)).transform;
			UiNode(panel, "RuneIcon", typeof(Image));
			TextLabel(panel, "BerryPrice", "");
			TMP_InputField amount = UiNode(panel, "AmountField", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
			TextCall typed = amount.gameObject.AddComponent<TextCall>();
			typed.target = sm;
			typed.method = nameof(StoreManager.OnInputRuneAmount);
			typed.argument = null; // no argument (AddComponent starts the field as an object)
			amount.onEndEdit.AddListener(typed.Run);
			// Each arrow passes a fixed step to OnRuneAmountButton: -1 for LessButton and +1 for
			// MoreButton.
			foreach (var (name, step) in new[] { ("LessButton", -1), ("MoreButton", 1) })
			{
				Button b = SoundControl<Button>(amount.transform, name);
				UiNode(b.transform, "Arrow", typeof(Image));
				b.onClick.AddListener(FixedArg(b, sm, nameof(StoreManager.OnRuneAmountButton), step).Run);
			}
			PromptButtons(runePrompt, mm, world, sm.OnPurchaseRune);

			Animator skinPrompt = FadePanel(overlay, "BuySkinPrompt");
			TextLabel(skinPrompt.transform, "BerryPrice", "");
			UiNode(UiNode(skinPrompt.transform, "Skin").transform, "Icon", typeof(Image));
			// With null for world, closing the skin prompt only fades the prompt out.
			PromptButtons(skinPrompt, mm, null, sm.OnPurchaseSkin);

			Animator success = FadePanel(overlay, "BerryPurchaseSuccessPrompt");
			TextLabel(success.transform, "AmountText", "");
			Button cont = SoundControl<Button>(success.transform, "ContinueButton");
			cont.onClick.AddListener(sm.OnBerryPurchaseSuccessPromptContinueButton);
			// No panel fades in, so Continue only closes the success prompt.
			Fades(cont, mm, null, success);

			Animator failure = FadePanel(overlay, "BerryPurchaseErrorPrompt");
			Transform reasons = UiNode(failure.transform, "Text").transform;
			for (int e = 0; e < PurchaseErrors.Length; e++)
				TextLabel(reasons, "Reason" + e, PurchaseErrors[e]).gameObject.SetActive(false);
			Fades(SoundControl<Button>(failure.transform, "OkButton"), mm, null, failure);

			Animator adPrompt = FadePanel(overlay, "WatchVideoAdPrompt");
			TextLabel(adPrompt.transform, "Text", "Watch a video for 100 berries?");
			PromptButtons(adPrompt, mm, null, sm.OnWatchAd);
			// TextLabel returns the label, so .transform.parent is the WaitForAd node, which
			// starts inactive.
			TextLabel(UiNode(overlay, "WaitForAd").transform, "Text", "Loading video...").transform.parent.gameObject.SetActive(false);
			Animator adSuccess = FadePanel(overlay, "RewardAdSuccessfulPrompt");
			TextLabel(adSuccess.transform, "Text", "+100");
			Fades(SoundControl<Button>(adSuccess.transform, "OkButton"), mm, null, adSuccess);

			// The changing room: a wheel of skins for each character (after the spin area), the price or owned, buy.
			Animator room = FadePanel(overlay, "ChangingRoomScreen");
			Button roomButton = SoundControl<Button>(menu, "ChangingRoomButton");
			roomButton.onClick.AddListener(sm.OnEnterChangingRoomScreen);
			// Fades adds fade-outs before fade-ins, so the world store fades out before the
			// changing room fades in.
			Fades(roomButton, mm, new[] { room }, world);
			Transform wheel = UiNode(room.transform, "SkinWheel").transform;
			EventTrigger spin = UiNode(wheel, "SpinArea", typeof(EventTrigger)).GetComponent<EventTrigger>();
			// Dragging the spin area calls OnSpinCharacter, and releasing the pointer calls
			// OnReleaseSpin.
			spin.triggers.Add(Entry(EventTriggerType.Drag, sm.OnSpinCharacter));
			spin.triggers.Add(Entry(EventTriggerType.PointerUp, sm.OnReleaseSpin));
			foreach (string character in new[] { "Trym", "Freia" })
			{
				Transform content = UiNode(UiNode(UiNode(wheel, character).transform, "Viewport").transform, "Content").transform;
				// Skin toggles Skin0 onward, each showing a sprite named like "FreiaSkin2" and
				// passing its index i to OnSelectSkin.
				for (int i = 0; i < Skins; i++)
				{
					Toggle skin = SoundControl<Toggle>(content, "Skin" + i);
					UiNode(skin.transform, "Skin", typeof(Image)).GetComponent<Image>().sprite = Sprite(character + "Skin" + i);
					skin.onValueChanged.AddListener(FixedArg(skin, sm, nameof(StoreManager.OnSelectSkin), i).Run);
				}
			}
			Transform info = UiNode(room.transform, "InfoPanel").transform;
			TextLabel(info, "BerryCount", "0");
			Button buy = SoundControl<Button>(info, "Button_Buy");
			TextLabel(buy.transform, "BuyText", "Buy");
			// Buy shows first, and the "Owned" label starts hidden.
			TextLabel(buy.transform, "OwnedText", "Owned").gameObject.SetActive(false);
			buy.onClick.AddListener(sm.OnAttemptPurchaseSkin);
			SoundControl<Button>(room.transform, "ChangeCharacterButton").onClick.AddListener(sm.OnChangeCharacter);
			Button back = SoundControl<Button>(room.transform, "BackButton");
			back.onClick.AddListener(sm.OnExitChangingRoomScreen);
			Fades(back, mm, new[] { world }, room);
		}

		/// <summary>A prompt's buy and cancel buttons: both close it (and bring the world-space store back); buy first buys.</summary>
		static void PromptButtons(Animator prompt, MainMenu mm, Animator world, UnityEngine.Events.UnityAction buy)
		{
			// A null world gives a null fade-in list, which Fades treats as empty.
			Animator[] back = world == null ? null : new[] { world };
			Button ok = SoundControl<Button>(prompt.transform, "BuyButton");
			// The buy call is added before the fades, so the purchase runs before the prompt
			// closes.
			ok.onClick.AddListener(buy);
			Fades(ok, mm, back, prompt);
			Fades(SoundControl<Button>(prompt.transform, "CancelButton"), mm, back, prompt);
		}

		/// <summary>The menu's fades wired on a control: out first, then in.</summary>
		static void Fades(Button control, MainMenu mm, Animator[] fadeIn, params Animator[] fadeOut)
		{
			// One listener per animator; all fade-outs are added before any fade-in, so they also
			// run first.
			foreach (Animator a in fadeOut)
				control.onClick.AddListener(FixedArg(control, mm, nameof(MainMenu.FadeOut), a).Run);
			foreach (Animator a in fadeIn ?? new Animator[0])
				control.onClick.AddListener(FixedArg(control, mm, nameof(MainMenu.FadeIn), a).Run);
		}

		/// <summary>
		/// Wraps a single callback as an EventTrigger entry for one event type, ready to add to a
		/// trigger's list.
		/// </summary>
		static EventTrigger.Entry Entry(EventTriggerType id, UnityEngine.Events.UnityAction<BaseEventData> call)
		{
			var entry = new EventTrigger.Entry { eventID = id };
			entry.callback.AddListener(call);
			return entry;
		}
	}
}
