/*
 * Runs a store scene with four flows: rune upgrades, buying rune stock, a changing room for
 * previewing and buying character skins, and real-money berry packs. It also cross-fades two
 * groups of music sources. Start resolves every scene object once by hierarchy path, and later
 * handlers only toggle those cached transforms. GameManager.Master holds berries, upgrade stages,
 * rune inventory and skin ownership; handlers change it and set saveGame. Each purchase is split
 * into an attempt handler, which checks funds and opens a prompt while remembering the target
 * index, and a confirm handler, which charges without checking again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Purchasing;

public class StoreManager : MonoBehaviour
{
	public AudioClip[] associatedAudio;
	public PlayerSounds[] playerSounds;
	/// <summary>
	/// upgradePriceTiers is indexed by an upgrade stage from 0 to 5. The skin price arrays are
	/// indexed by skin number and must line up with the children of the changing room models.
	/// </summary>
	public int[] upgradePriceTiers, skinPrices_Trym, skinPrices_Freia;
	/// <summary>
	/// currentRuneAmount is the quantity in the open rune prompt. It is kept between 1 and the
	/// smaller of the free inventory slots and the number of runes the player can afford.
	/// </summary>
	public int currentRuneAmount = 1, runePrice;
    public Sprite[] skinIcons_Trym, skinIcons_Freia, runeIcons;
	/// <summary>
	/// currentCharacterPreview picks the character shown: 0 for Trym and 1 for Freia. It also
	/// serves as the child index under changingRoomObject and, plus one, under SkinWheel.
	/// </summary>
	public int currentCharacterPreview, currentTrymSkin, currentFreiaSkin, currentWheelDir;
	/// <summary>
	/// Start fills these from children of the "Music" object. Their lengths come from the
	/// inspector.
	/// </summary>
	public AudioSource[] musicToFadeIn, musicToFadeOut;
	public bool fadeInMusic, fadeOutMusic;
    /// <summary>
    /// Element 0 holds stage texts for rune rows 0 to 2, and element 1 holds them for row 3. Each
    /// is indexed by the current upgrade stage.
    /// </summary>
    public StringNxArray[] runeUpgradeDescriptions;

	JinJanHelper jjh;
	AdManager adManager;
	MainMenu mm;
	Animator mCam;
	IStoreController isc;

	TextMeshProUGUI[] berryPrices;
	TMP_InputField runeAmountInputField;

	Transform worldSpaceStoreRoot, overlayStoreRoot, berryShopWorldRoot, runesWorldRoot;
	Transform changingRoomOverlayRoot, changingRoomObject;
	Transform buyUpgradePrompt, buyRunePrompt, buySkinPrompt, berryPurchaseSuccessPrompt, berryPurchaseErrorPrompt, watchAdPrompt;
	Transform berryPurchaseErrorText, storeErrorText;

	/// <summary>
	/// This is the Time.time after which the previewed model plays its next random idle.
	/// </summary>
	float nextIdle;
	/// <summary>
	/// justEnteredChangingRoom and initChangingRoom decide when OnSelectSkin and DelaySkinChange
	/// may drive the "B" bool. Once initChangingRoom is set, nothing here clears it.
	/// </summary>
	bool inChangingRoom, justEnteredChangingRoom, initChangingRoom;
	/// <summary>
	/// These hold the index chosen in an attempt handler, so the matching confirm handler
	/// (OnPurchaseUpgrade or OnPurchaseRune) knows what to buy.
	/// </summary>
	int attemptedUpgradeIndex, attemptedRuneIndex;
	/// <summary>
	/// This holds the running ResetSkinRotation so that a new drag can stop it.
	/// </summary>
	IEnumerator coroutine;

	private void Start()
	{
        // The camera Animator is found by a fixed child path under this object's parent. Any
        // change to that hierarchy breaks it.
        mCam = transform.parent.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Animator>();
        mm = FindObjectOfType<MainMenu>();
        jjh = FindObjectOfType<JinJanHelper>();
        overlayStoreRoot = FindObjectOfType<Settings>().transform.Find("StoreScreen");
        worldSpaceStoreRoot = FindObjectOfType<MainMenu>().transform.Find("StoreScreen");
        berryShopWorldRoot = worldSpaceStoreRoot.Find("BerryShopMenu");
        runesWorldRoot = worldSpaceStoreRoot.Find("UpgradeStructure");
        changingRoomOverlayRoot = overlayStoreRoot.Find("ChangingRoomScreen");
        changingRoomObject = GameObject.Find("Level").transform.Find("StoreArea/ChangingRoom");
        storeErrorText = overlayStoreRoot.Find("StoreErrorText/StoreErrorText");
        berryPurchaseErrorText = overlayStoreRoot.Find("BerryPurchaseErrorPrompt/Text");
        buyUpgradePrompt = overlayStoreRoot.Find("BuyUpgradePrompt");
        buyRunePrompt = overlayStoreRoot.Find("BuyRunePrompt");
        buySkinPrompt = overlayStoreRoot.Find("BuySkinPrompt");
        berryPurchaseErrorPrompt = overlayStoreRoot.Find("BerryPurchaseErrorPrompt");
        berryPurchaseSuccessPrompt = overlayStoreRoot.Find("BerryPurchaseSuccessPrompt");
        watchAdPrompt = overlayStoreRoot.Find("WatchVideoAdPrompt");
		adManager = FindObjectOfType<AdManager>();

		runeAmountInputField = buyRunePrompt.Find("Panel/AmountField").GetComponent<TMP_InputField>();

        // The four price labels match the first four ButtonLayout children. OnEnterBerryShopScreen
        // fills them by the same index.
        berryPrices = new TextMeshProUGUI[4];
        for (int i = 0; i < 4; i++)
		{
            berryPrices[i] = berryShopWorldRoot.Find("ButtonLayout").GetChild(i).Find("PriceText").GetComponent<TextMeshProUGUI>();
		}

		for (int i = 0; i < musicToFadeIn.Length; i++)
		{
            // Fade-in sources are Music children 10 onward, and fade-out sources are children 0
            // onward, one per array slot.
            musicToFadeIn[i] = GameObject.Find("Music").transform.GetChild(10 + i).GetComponent<AudioSource>();
		}
        for (int i = 0; i < musicToFadeOut.Length; i++)
        {
            musicToFadeOut[i] = GameObject.Find("Music").transform.GetChild(i).GetComponent<AudioSource>();
        }

        SetBerryCount();
        SetRuneCounts();
	}
	/// <summary>
	/// DelaySkinChange runs every frame, so a queued skin swap happens one second after selection
	/// even outside the idle logic.
	/// </summary>
	private void Update()
	{
		DelaySkinChange();

        if (inChangingRoom)
        {
			if (currentCharacterPreview == 0)
			{
                // Once nextIdle passes, one of idle values 1 to 3 is sent to the shown model (int
                // Random.Range excludes 4). The next idle is then scheduled 6 to 15 seconds later.
                // ResetIdles clears the value after the frame, so the animator sees it only
                // briefly.
                if (Time.time > nextIdle)
                {
					Animator anim = changingRoomObject.GetChild(0).GetChild(currentTrymSkin).GetComponent<Animator>();
					anim.SetInteger("Random", UnityEngine.Random.Range(1,4));
					nextIdle = Time.time + UnityEngine.Random.Range(6f, 15f);
					StartCoroutine(ResetIdles(anim));
				}
			}
			else
			{
				if (Time.time > nextIdle)
				{
					Animator anim = changingRoomObject.GetChild(1).GetChild(currentFreiaSkin).GetComponent<Animator>();
					anim.SetInteger("Random", UnityEngine.Random.Range(1, 4));
					nextIdle = Time.time + UnityEngine.Random.Range(6f, 15f);
					StartCoroutine(ResetIdles(anim));
				}
			}
        }

		// At 0.5 volume per second, a full swing from 0 to 1 takes about two seconds. Each
		// direction stops when element 0 of the group reaches its bound. The opposite group only
		// moves while the flag stays set.
		if (fadeInMusic)
		{
			if (musicToFadeIn[0].volume < 1)
			{
                for (int i = 0; i < musicToFadeIn.Length; i++)
				{
					musicToFadeIn[i].volume += 0.5f * Time.deltaTime;
				}
			}
			else
			{
				fadeInMusic = false;
			}
			if (musicToFadeOut[0].volume > 0)
			{
                for (int i = 0; i < musicToFadeOut.Length; i++)
                {
                    musicToFadeOut[i].volume -= 0.5f * Time.deltaTime;
                }
			}
		}
        // This is the mirror of the block above. It lowers musicToFadeIn and raises
        // musicToFadeOut. OnEnterStore starts this direction and OnExitStore starts the other.
        if (fadeOutMusic)
        {
            if (musicToFadeIn[0].volume > 0)
            {
				for (int i = 0; i < musicToFadeIn.Length; i++)
                {
					musicToFadeIn[i].volume -= 0.5f * Time.deltaTime;
				}
			}
			else
			{
				fadeOutMusic = false;
			}
            if (musicToFadeOut[0].volume < 1)
            {
                for (int i = 0; i < musicToFadeOut.Length; i++)
                {
                    musicToFadeOut[i].volume += 0.5f * Time.deltaTime;
                }
            }
        }
	}

	/// <summary>
	/// This waits to the end of the frame and then puts "Random" back to 0. A one-shot value (idle
	/// 1 to 3, or 4 after a purchase) is therefore only seen for that frame.
	/// </summary>
	IEnumerator ResetIdles(Animator anim)
	{
		yield return new WaitForEndOfFrame();

		anim.SetInteger("Random", 0);
	}

	#region Enter/Exit
	public void OnEnterStore()
	{
		// The store controller is read on each store entry. The berry shop price labels use
		// whatever controller exists at that time.
		isc = IAPButton.IAPButtonStoreManager.Instance.StoreController;

        SetUpgradeStructure();

		// Setting one flag clears the other, so the two fades never run at once.
		fadeOutMusic = true;
        fadeInMusic = false;
    }
	public void OnExitStore()
	{
		fadeOutMusic = false;
        fadeInMusic = true;
    }
	
	public void OnEnterBerryShopScreen()
	{
        jjh.transform.parent.GetComponent<Animator>().SetTrigger("BOut");
		mCam.SetTrigger("BerryShopIn");

		// Product i is written to button i in the order of products.all. In a debug build, or with
		// no controller or products, the labels keep their existing text.
		for (int i = 0; i < 4; i++)
		{
            if(GameManager.Master.isDebugBuild == false && isc != null && isc.products.all != null && isc.products.all.Length > 0)
                berryPrices[i].text = isc.products.all[i].metadata.localizedPriceString + " " + isc.products.all[i].metadata.isoCurrencyCode;
		}
	}
	public void OnExitBerryShopScreen()
	{
        jjh.transform.parent.GetComponent<Animator>().SetTrigger("BIn");
		mCam.SetTrigger("BerryShopOut");
	}

	public void OnEnterUpgradeScreen()
	{
        jjh.transform.parent.GetComponent<Animator>().SetTrigger("Out");
		mCam.SetTrigger("UpgradesIn");
	}
	public void OnExitUpgradeScreen()
	{
		jjh.transform.parent.GetComponent<Animator>().SetTrigger("In");
		mCam.SetTrigger("UpgradesOut");
	}

	/// <summary>
	/// For each of the four rune rows, this lights the first stage markers and shows the price and
	/// text for the next stage. Example: stage 2 lights children 0 and 1 and shows
	/// upgradePriceTiers[2]. At stage 5 the row counts as maxed, and its price, berry icon and stat
	/// text are hidden. So the price and description arrays need an entry at index 5.
	/// </summary>
	void SetUpgradeStructure()
	{
		for (int r = 0; r < 4; r++)
		{
			int stage = GameManager.Master.upgradeStages[r];
            for (int i = 0; i < stage; i++)
            {
                worldSpaceStoreRoot.Find("UpgradeStructure").GetChild(r).GetChild(i).gameObject.SetActive(true);
                worldSpaceStoreRoot.Find("UpgradeStructure").GetChild(r).GetChild(i).GetComponent<Animator>().SetTrigger("Go");
            }

            runesWorldRoot.GetChild(r).Find("PriceText").GetComponent<TextMeshProUGUI>().text = upgradePriceTiers[GameManager.Master.upgradeStages[r]].ToString();
			if (r < 3)
				runesWorldRoot.GetChild(r).Find("StatChangeText").GetComponent<TextMeshProUGUI>().text = runeUpgradeDescriptions[0].strings[GameManager.Master.upgradeStages[r]];
			else
				runesWorldRoot.GetChild(r).Find("StatChangeText").GetComponent<TextMeshProUGUI>().text = runeUpgradeDescriptions[1].strings[GameManager.Master.upgradeStages[r]];

			if (GameManager.Master.upgradeStages[r] > 4)
			{
				runesWorldRoot.GetChild(r).Find("PriceText").GetComponent<TextMeshProUGUI>().text = string.Empty;
				runesWorldRoot.GetChild(r).Find("BerryIcon").gameObject.SetActive(false);
				runesWorldRoot.GetChild(r).Find("StatChangeText").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// This hides every skin model for both characters and shows only the one GameManager has
	/// selected for the current character. It sets "B" true and fills the info panel with the
	/// price, or "Owned" and 0 if the skin is unlocked.
	/// </summary>
	public void OnEnterChangingRoomScreen()
	{
		inChangingRoom = true;

		mCam.SetTrigger("ChangingRoomIn");

		nextIdle = Time.time + 1;

        currentTrymSkin = GameManager.Master.currentTrymSkin;
        currentFreiaSkin = GameManager.Master.currentFreiaSkin;

		for (int i = 0; i < changingRoomObject.GetChild(0).childCount; i++)
		{
			changingRoomObject.GetChild(0).GetChild(i).gameObject.SetActive(false);
		}
        for (int i = 0; i < changingRoomObject.GetChild(1).childCount; i++)
        {
            changingRoomObject.GetChild(1).GetChild(i).gameObject.SetActive(false);
        }

		changingRoomObject.GetComponent<Animator>().SetBool("B", true);

        if (currentCharacterPreview == 0)
		{
			changingRoomObject.GetChild(currentCharacterPreview).GetChild(currentTrymSkin).gameObject.SetActive(true);
			Transform t = changingRoomOverlayRoot.Find("SkinWheel").GetChild(currentCharacterPreview + 1).GetChild(0).GetChild(0);
			// The matching wheel toggle is switched on only after the frame ends, through
			// DelayToggleUpdate, and not straight away.
			StartCoroutine(DelayToggleUpdate(t.GetChild(currentTrymSkin).GetComponent<Toggle>()));

			// A non-default skin marks justEnteredChangingRoom. OnSelectSkin and DelaySkinChange
			// then skip their "B" bool changes until the first delayed swap finishes.
			if (currentTrymSkin > 0)
			{
                justEnteredChangingRoom = true;
			}
		}
		else
		{
			changingRoomObject.GetChild(currentCharacterPreview).GetChild(currentFreiaSkin).gameObject.SetActive(true);
            Transform t = changingRoomOverlayRoot.Find("SkinWheel").GetChild(currentCharacterPreview + 1).GetChild(0).GetChild(0);
            StartCoroutine(DelayToggleUpdate(t.GetChild(currentFreiaSkin).GetComponent<Toggle>()));

            if (currentFreiaSkin > 0)
            {
                justEnteredChangingRoom = true;
            }
		}

		GameObject buyText = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/BuyText").gameObject;
		GameObject ownedText = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/OwnedText").gameObject;

		TextMeshProUGUI berryCount = changingRoomOverlayRoot.Find("InfoPanel/BerryCount").GetComponent<TextMeshProUGUI>();

        buyText.SetActive(true);
        ownedText.SetActive(false);

        if (currentCharacterPreview == 0)
		{
            berryCount.text = skinPrices_Trym[currentTrymSkin].ToString();

            if (GameManager.Master.unlockedTrymSkins[currentTrymSkin] == 1)
			{
				berryCount.text = "0";
				buyText.SetActive(false);
                ownedText.SetActive(true);
			}
		}
		else
        {
            berryCount.text = skinPrices_Freia[currentFreiaSkin].ToString();

            if (GameManager.Master.unlockedFreiaSkins[currentFreiaSkin] == 1)
			{
                berryCount.text = "0";
                buyText.SetActive(false);
                ownedText.SetActive(true);
			}
		}

        SetSkins();
    }

	IEnumerator DelayToggleUpdate(Toggle toggle)
	{
		yield return new WaitForEndOfFrame();

		toggle.isOn = true;
	}

	/// <summary>
	/// This stops idles and clears the entry guard. initChangingRoom stays set, so later entries do
	/// not re-arm the entry guard in OnSelectSkin.
	/// </summary>
	public void OnExitChangingRoomScreen()
	{
		inChangingRoom = false;
        justEnteredChangingRoom = false;

		changingRoomObject.GetComponent<Animator>().SetBool("B", false);

		mCam.SetTrigger("ChangingRoomOut");
	}

	#endregion

	#region Purchases

	/// <summary>
	/// A stage above 4 means the row is maxed, so nothing happens. Without enough berries for
	/// upgradePriceTiers[stage], store error 0 flares. Otherwise the confirm prompt opens, showing
	/// this row's icon, description variant and price, and rIndex is stored for OnPurchaseUpgrade.
	/// </summary>
	public void OnAttemptPurchaseUpgrade(int rIndex)
	{
		if (GameManager.Master.upgradeStages[rIndex] > 4)
		{
			return;
		}
		if (GameManager.Master.berries >= upgradePriceTiers[GameManager.Master.upgradeStages[rIndex]])
		{
			mm.FadeIn(buyUpgradePrompt.GetComponent<Animator>());
			mm.FadeOut(worldSpaceStoreRoot.GetComponent<Animator>());
			attemptedUpgradeIndex = rIndex;
			buyUpgradePrompt.Find("RuneIcon").GetComponent<Image>().sprite = runeIcons[rIndex];
            // Description child 1 is used for rows 0 to 2 and child 2 for row 3, matching the
            // split of runeUpgradeDescriptions.
            if (rIndex < 3)
			{
				buyUpgradePrompt.Find("UpgradeDescription").GetChild(2).gameObject.SetActive(false);
                buyUpgradePrompt.Find("UpgradeDescription").GetChild(1).gameObject.SetActive(true);
			}
			else
			{
                buyUpgradePrompt.Find("UpgradeDescription").GetChild(2).gameObject.SetActive(true);
                buyUpgradePrompt.Find("UpgradeDescription").GetChild(1).gameObject.SetActive(false);
            }
            if (rIndex < 3)
				buyUpgradePrompt.Find("UpgradeDescription/DynamicText").GetComponent<TextMeshProUGUI>().text = runeUpgradeDescriptions[0].strings[GameManager.Master.upgradeStages[rIndex]];
			else
				buyUpgradePrompt.Find("UpgradeDescription/DynamicText").GetComponent<TextMeshProUGUI>().text = runeUpgradeDescriptions[1].strings[GameManager.Master.upgradeStages[rIndex]];

			buyUpgradePrompt.Find("BerryPrice").GetComponent<TextMeshProUGUI>().text = upgradePriceTiers[GameManager.Master.upgradeStages[rIndex]].ToString();
		}
		else
		{
			ShowStoreError(0, 1);
		}
	}
	/// <summary>
	/// This charges the price for the current stage without checking berries again; it relies on
	/// OnAttemptPurchaseUpgrade having passed. It lights the marker at index stage, which is the
	/// next unlit one. It then shows the price and text for stage+1 before incrementing, so
	/// upgradePriceTiers needs an entry at stage+1.
	/// </summary>
	public void OnPurchaseUpgrade()
	{
		int rIndex = attemptedUpgradeIndex;

		GameManager.Master.berries -= upgradePriceTiers[GameManager.Master.upgradeStages[rIndex]];

        runesWorldRoot.GetChild(rIndex).GetChild(GameManager.Master.upgradeStages[rIndex]).gameObject.SetActive(true);
		runesWorldRoot.GetChild(rIndex).GetChild(GameManager.Master.upgradeStages[rIndex]).GetComponent<Animator>().SetTrigger("Go");
        runesWorldRoot.GetChild(rIndex).Find("PriceText").GetComponent<TextMeshProUGUI>().text = upgradePriceTiers[GameManager.Master.upgradeStages[rIndex] + 1].ToString();
		if (rIndex < 3)
			runesWorldRoot.GetChild(rIndex).Find("StatChangeText").GetComponent<TextMeshProUGUI>().text = runeUpgradeDescriptions[0].strings[GameManager.Master.upgradeStages[rIndex] + 1];
		else
            runesWorldRoot.GetChild(rIndex).Find("StatChangeText").GetComponent<TextMeshProUGUI>().text = runeUpgradeDescriptions[1].strings[GameManager.Master.upgradeStages[rIndex] + 1];

		// The test runs before the increment, so a stage of 4 here becomes 5 below. That matches
		// the "greater than 4" maxed test in SetUpgradeStructure. Example: stage 4 charges tier 4,
		// lights marker 4, hides the price row, and ends at stage 5.
		if (GameManager.Master.upgradeStages[rIndex] > 3)
		{
            runesWorldRoot.GetChild(rIndex).Find("PriceText").GetComponent<TextMeshProUGUI>().text = string.Empty;
            runesWorldRoot.GetChild(rIndex).Find("BerryIcon").gameObject.SetActive(false);
            runesWorldRoot.GetChild(rIndex).Find("StatChangeText").gameObject.SetActive(false);
		}

		if (GameManager.Master.upgradeStages[rIndex] < 5)
			GameManager.Master.upgradeStages[rIndex]++;

        SetBerryCount();

        GameManager.Master.saveGame = true;
	}

	/// <summary>
	/// The rune price must be affordable, and the rune's inventory must be under the cap of 50.
	/// Otherwise error 0 (berries) or error 1 (full) flares. On success the prompt opens with
	/// quantity 1, and ClampRuneAmount sets the button states for this rune.
	/// </summary>
	public void OnAttempPurchaseRune(int rIndex)
	{
        if (GameManager.Master.berries >= runePrice)
        {
			if (GameManager.Master.runeInventory[rIndex] < 50)
			{
				mm.FadeIn(buyRunePrompt.GetComponent<Animator>());
				mm.FadeOut(worldSpaceStoreRoot.GetComponent<Animator>());
				attemptedRuneIndex = rIndex;
				currentRuneAmount = 1;
				runeAmountInputField.text = currentRuneAmount.ToString();
				ClampRuneAmount();
				buyRunePrompt.Find("Panel/RuneIcon").GetComponent<Image>().sprite = runeIcons[rIndex];
				buyRunePrompt.Find("Panel/BerryPrice").GetComponent<TextMeshProUGUI>().text = runePrice.ToString();
			}
			else
			{
                ShowStoreError(1, 1);
			}
		}
        else
		{
			ShowStoreError(0, 1);
		}
	}

	public void OnRuneAmountButton(int inc)
	{
		currentRuneAmount += inc;
		ClampRuneAmount();
	}
	/// <summary>
	/// If the text fails to parse, TryParse leaves currentRuneAmount at 0, and ClampRuneAmount then
	/// raises it to 1.
	/// </summary>
	public void OnInputRuneAmount()
	{
		int.TryParse(runeAmountInputField.text, out currentRuneAmount);
		ClampRuneAmount();
	}
	/// <summary>
	/// This clamps the quantity from below to 1 and from above to min(50 − inventory, berries /
	/// runePrice). It enables or disables the Less and More buttons at those bounds and rewrites
	/// the field and the total price. Example: inventory 47, 250 berries, price 100 gives min(3, 2)
	/// = 2, so an entry of 5 becomes 2 and More is disabled.
	/// </summary>
	void ClampRuneAmount()
	{
        if (currentRuneAmount <= 1)
        {
            currentRuneAmount = 1;
            runeAmountInputField.transform.Find("LessButton").GetComponent<Button>().interactable = false;
            runeAmountInputField.transform.Find("LessButton").GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            runeAmountInputField.transform.Find("LessButton").GetComponent<Button>().interactable = true;
            runeAmountInputField.transform.Find("LessButton").GetChild(0).gameObject.SetActive(true);
        }

        if (currentRuneAmount >= Mathf.Min(50 - GameManager.Master.runeInventory[attemptedRuneIndex], GameManager.Master.berries / runePrice))
        {
            runeAmountInputField.transform.Find("MoreButton").GetComponent<Button>().interactable = false;
            runeAmountInputField.transform.Find("MoreButton").GetChild(0).gameObject.SetActive(false);
            currentRuneAmount = Mathf.Min(50 - GameManager.Master.runeInventory[attemptedRuneIndex], GameManager.Master.berries / runePrice);
        }
        else
        {
            runeAmountInputField.transform.Find("MoreButton").GetComponent<Button>().interactable = true;
            runeAmountInputField.transform.Find("MoreButton").GetChild(0).gameObject.SetActive(true);
        }

		runeAmountInputField.text = currentRuneAmount.ToString();
        buyRunePrompt.Find("Panel/BerryPrice").GetComponent<TextMeshProUGUI>().text = (runePrice * currentRuneAmount).ToString();
    }

	/// <summary>
	/// This deducts price × quantity and adds the quantity with no new check. It relies on
	/// ClampRuneAmount having bounded the quantity by both affordability and the cap of 50.
	/// </summary>
	public void OnPurchaseRune()
	{
		int rIndex = attemptedRuneIndex;

		GameManager.Master.berries -= runePrice * currentRuneAmount;
        GameManager.Master.runeInventory[rIndex] += currentRuneAmount;

		SetBerryCount();
        SetRuneCounts();

        GameManager.Master.saveGame = true;
    }

	/// <summary>
	/// This shows only the skin wheel for the character being previewed.
	/// </summary>
	void SetSkins()
	{
		if (currentCharacterPreview == 0)
		{
            changingRoomOverlayRoot.Find("SkinWheel/Trym").gameObject.SetActive(true);
			changingRoomOverlayRoot.Find("SkinWheel/Freia").gameObject.SetActive(false);
		}
		else
		{
			changingRoomOverlayRoot.Find("SkinWheel/Trym").gameObject.SetActive(false);
			changingRoomOverlayRoot.Find("SkinWheel/Freia").gameObject.SetActive(true);
		}
	}

    #endregion
    #region Skin Functions

    /// <summary>
    /// Time.time until which ResetSkinRotation keeps easing. It is a field, so a later release
    /// extends a running reset.
    /// </summary>
    float breakTime;

    /// <summary>
    /// Dragging rotates the shown model half a degree per pixel, with the sign flipped. Example: a
    /// 40 px drag right gives delta −40 and turns the model −20° about its up axis. Any running
    /// reset is stopped first so the drag and the easing don't fight.
    /// </summary>
    public void OnSpinCharacter(BaseEventData data)
    {
		if(coroutine != null)
			StopCoroutine(coroutine);

        PointerEventData pointer = data as PointerEventData;

        float delta = -pointer.delta.x;

		if (currentCharacterPreview == 0)
		{
			Transform skin = changingRoomObject.GetChild(currentCharacterPreview).GetChild(currentTrymSkin);

			skin.Rotate(Vector3.up * delta * 0.5f);
		}
		else
		{
            Transform skin = changingRoomObject.GetChild(currentCharacterPreview).GetChild(currentFreiaSkin);

			skin.Rotate(Vector3.up * delta * 0.5f);
		}
    }

    /// <summary>
    /// The character and skin indices are captured now, so the reset eases the model that was spun
    /// even if the selection changes during the two seconds.
    /// </summary>
    public void OnReleaseSpin(BaseEventData data)
    {
		int ccpCache = 0;
		int csCache = 0;

		ccpCache = currentCharacterPreview;

		if (ccpCache == 0)
		{
            csCache = currentTrymSkin;
		}
        else
		{
            csCache = currentFreiaSkin;
		}

		breakTime = Time.time + 2;
		coroutine = ResetSkinRotation(ccpCache, csCache);
		StartCoroutine(coroutine);
    }

    IEnumerator ResetSkinRotation(int ccpCache, int csCache)
    {
        Transform skin = changingRoomObject.GetChild(ccpCache).GetChild(csCache);

		// Each frame moves the model 3·deltaTime of the way back to its rest rotation. At 60 fps
		// that is 5% per frame, leaving about 0.2% of the angle after two seconds.
		while (Time.time < breakTime)
		{
			skin.localRotation = Quaternion.Lerp(skin.localRotation, Quaternion.identity, 3f * Time.deltaTime);

			yield return null;
		}

		yield return null;
    }

	/// <summary>
	/// This flips between the two characters and refreshes the panel. It then calls OnSelectSkin
	/// with the skin GameManager has saved for the new character. A previewed but unowned skin
	/// therefore falls back to the last owned one, and that call's panel update replaces the one
	/// made here.
	/// </summary>
	public void OnChangeCharacter()
	{
		if (currentCharacterPreview == 0)
			currentCharacterPreview = 1;
		else
			currentCharacterPreview = 0;

        SetSkins();

        GameObject buyText	= changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/BuyText").gameObject;
		GameObject ownedText = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/OwnedText").gameObject;

        TextMeshProUGUI berryCount = changingRoomOverlayRoot.Find("InfoPanel/BerryCount").GetComponent<TextMeshProUGUI>();

        buyText.SetActive(true);
        ownedText.SetActive(false);

        if (currentCharacterPreview == 0)
		{
			berryCount.text = skinPrices_Trym[currentTrymSkin].ToString();

			if (GameManager.Master.unlockedTrymSkins[currentTrymSkin] == 1)
			{
				// The preview index is only written back to GameManager when that skin is owned.
				GameManager.Master.currentTrymSkin = currentTrymSkin;
				
				berryCount.text = "0";
				buyText.SetActive(false);
                ownedText.SetActive(true);
			}

			OnSelectSkin(GameManager.Master.currentTrymSkin);
			// The wheel toggle is switched on at once here, unlike the delayed switch in
			// OnEnterChangingRoomScreen.
			changingRoomOverlayRoot.Find("SkinWheel").GetChild(currentCharacterPreview + 1).GetChild(0).GetChild(0).GetChild(GameManager.Master.currentTrymSkin).GetComponent<Toggle>().isOn = true;
		}
		else
		{
            berryCount.text = skinPrices_Freia[currentFreiaSkin].ToString();

            if (GameManager.Master.unlockedFreiaSkins[currentFreiaSkin] == 1)
			{
				GameManager.Master.currentFreiaSkin = currentFreiaSkin;
				
				berryCount.text = "0";
				buyText.SetActive(false);
                ownedText.SetActive(true);
			}

			OnSelectSkin(GameManager.Master.currentFreiaSkin);
			changingRoomOverlayRoot.Find("SkinWheel").GetChild(currentCharacterPreview + 1).GetChild(0).GetChild(0).GetChild(GameManager.Master.currentFreiaSkin).GetComponent<Toggle>().isOn = true;
		}
	}

	/// <summary>
	/// skinChangeTime, changed and index queue a model swap. OnSelectSkin sets them and
	/// DelaySkinChange uses them up.
	/// </summary>
	float skinChangeTime;
	bool changed;
	int index;

	/// <summary>
	/// This queues a swap to skin i one second later and sets "B" false now, unless the entry guard
	/// is active. It updates the price panel. An owned skin also becomes GameManager's selection
	/// and requests a save. An unowned skin is previewed only, and the saved selection keeps its
	/// earlier value.
	/// </summary>
	public void OnSelectSkin(int i)
	{
        if (!justEnteredChangingRoom || initChangingRoom)
            changingRoomObject.GetComponent<Animator>().SetBool("B", false);

		skinChangeTime = Time.time + 1f;
		changed = true;
		index = i;

        GameObject buyText	 = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/BuyText").gameObject;
        GameObject ownedText = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/OwnedText").gameObject;

        TextMeshProUGUI berryCount = changingRoomOverlayRoot.Find("InfoPanel/BerryCount").GetComponent<TextMeshProUGUI>();

        buyText.SetActive(true);
        ownedText.SetActive(false);

        if (currentCharacterPreview == 0)
		{
			currentTrymSkin = i;

            berryCount.text = skinPrices_Trym[i].ToString();

            if (GameManager.Master.unlockedTrymSkins[i] == 1)
            {
                GameManager.Master.currentTrymSkin = i;

                berryCount.text = "0";
                buyText.SetActive(false);
                ownedText.SetActive(true);

				GameManager.Master.saveGame = true;
            }
        }
		else
        {
			currentFreiaSkin = i;

            berryCount.text = skinPrices_Freia[i].ToString();

            if (GameManager.Master.unlockedFreiaSkins[i] == 1)
            {
                GameManager.Master.currentFreiaSkin = i;

                berryCount.text = "0";
                buyText.SetActive(false);
				ownedText.SetActive(true);
                
                GameManager.Master.saveGame = true;
            }
        }
	}

	/// <summary>
	/// After the one-second delay, this hides every model of both characters, sets "B" true again
	/// under the same guard, and shows the queued index for the current character. It also ends the
	/// entry guard for good by setting initChangingRoom.
	/// </summary>
	void DelaySkinChange()
	{
		if (changed == true && Time.time > skinChangeTime)
		{
			for (int i = 0; i < changingRoomObject.GetChild(0).childCount; i++)
			{
				changingRoomObject.GetChild(0).GetChild(i).gameObject.SetActive(false);
			}
			for (int i = 0; i < changingRoomObject.GetChild(1).childCount; i++)
			{
				changingRoomObject.GetChild(1).GetChild(i).gameObject.SetActive(false);
			}

			changed = false;
            if (!justEnteredChangingRoom || initChangingRoom)
			    changingRoomObject.GetComponent<Animator>().SetBool("B", true);
			justEnteredChangingRoom = false;
            initChangingRoom = true;

            for (int i = 0; i < changingRoomObject.GetChild(currentCharacterPreview).childCount; i++)
			{
                changingRoomObject.GetChild(currentCharacterPreview).GetChild(i).gameObject.SetActive(false);
            }
			changingRoomObject.GetChild(currentCharacterPreview).GetChild(index).gameObject.SetActive(true);
		}
	}

	#endregion

	#region Berry Shop

	/// <summary>
	/// This acts only on an unowned skin; an owned one does nothing. Without enough berries, error
	/// 0 flares. Otherwise the prompt opens with the price, and the icon is copied from the "Skin"
	/// image of the matching wheel toggle.
	/// </summary>
	public void OnAttemptPurchaseSkin()
	{
		if (currentCharacterPreview == 0)
		{
            if (GameManager.Master.unlockedTrymSkins[currentTrymSkin] == 0)
            {
                if (GameManager.Master.berries >= skinPrices_Trym[currentTrymSkin])
                {
					mm.FadeIn(overlayStoreRoot.Find("BuySkinPrompt").GetComponent<Animator>());
					overlayStoreRoot.Find("BuySkinPrompt/BerryPrice").GetComponent<TextMeshProUGUI>().text = skinPrices_Trym[currentTrymSkin].ToString();
				
					overlayStoreRoot.Find("BuySkinPrompt/Skin/Icon").GetComponent<Image>().sprite = changingRoomOverlayRoot.Find("SkinWheel").GetChild(currentCharacterPreview + 1).GetChild(0).GetChild(0).GetChild(currentTrymSkin).Find("Skin").GetComponent<Image>().sprite;
                }
                else
				{
                    ShowStoreError(0, 1);
				}
			}
		}
		else
        {
            if (GameManager.Master.unlockedFreiaSkins[currentFreiaSkin] == 0)
            {
                if (GameManager.Master.berries >= skinPrices_Freia[currentFreiaSkin])
                {
                    mm.FadeIn(overlayStoreRoot.Find("BuySkinPrompt").GetComponent<Animator>());
					overlayStoreRoot.Find("BuySkinPrompt/BerryPrice").GetComponent<TextMeshProUGUI>().text = skinPrices_Freia[currentFreiaSkin].ToString();
                
					overlayStoreRoot.Find("BuySkinPrompt/Skin/Icon").GetComponent<Image>().sprite = changingRoomOverlayRoot.Find("SkinWheel").GetChild(currentCharacterPreview + 1).GetChild(0).GetChild(0).GetChild(currentFreiaSkin).Find("Skin").GetComponent<Image>().sprite;
                }
                else
				{
                    ShowStoreError(0, 1);
				}
			}
		}
	}

	/// <summary>
	/// This charges with no new check, relying on OnAttemptPurchaseSkin. It plays one of four
	/// character sounds (int Random.Range gives 0 to 3), so each playerSounds entry needs at least
	/// four clips. It fires the purchase animation value 4, which is kept apart from the idle
	/// values 1 to 3.
	/// </summary>
	public void OnPurchaseSkin()
	{
        GameManager.Master.soundManager.NewSound(playerSounds[currentCharacterPreview].playerSounds[UnityEngine.Random.Range(0, 4)], 0, false, false, 1, 1);

        if (currentCharacterPreview == 0)
		{
			Animator anim = changingRoomObject.GetChild(0).GetChild(currentTrymSkin).GetComponent<Animator>();
            anim.SetInteger("Random", 4);
			StartCoroutine(ResetIdles(anim));
		}
		else
		{
			Animator anim = changingRoomObject.GetChild(1).GetChild(currentFreiaSkin).GetComponent<Animator>();
            anim.SetInteger("Random", 4);
			StartCoroutine(ResetIdles(anim));
		}

        GameObject buyText = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/BuyText").gameObject;
		GameObject ownedText = changingRoomOverlayRoot.Find("InfoPanel/Button_Buy/OwnedText").gameObject;

        TextMeshProUGUI berryCount = changingRoomOverlayRoot.Find("InfoPanel/BerryCount").GetComponent<TextMeshProUGUI>();

        buyText.SetActive(false);
        ownedText.SetActive(true);

        berryCount.text = "0";

        if (currentCharacterPreview == 0)
		{
            GameManager.Master.soundManager.NewSound(associatedAudio[0], 0, false, false, 1, 1);
            // The skin is marked owned, paid for and made the saved selection, all before the save
            // request below.
            GameManager.Master.unlockedTrymSkins[currentTrymSkin] = 1;
			GameManager.Master.berries -= skinPrices_Trym[currentTrymSkin];
            GameManager.Master.currentTrymSkin = currentTrymSkin;
		}
		else
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[1], 0, false, false, 1, 1);
            GameManager.Master.unlockedFreiaSkins[currentFreiaSkin] = 1;
			GameManager.Master.berries -= skinPrices_Freia[currentFreiaSkin];
            GameManager.Master.currentFreiaSkin = currentFreiaSkin;
		}

		GameManager.Master.saveGame = true;//save game!

        SetBerryCount();
	}

    /// <summary>
    /// This plays error sound 4, shows only child eIndex of the error text, and flares its parent
    /// Animator at speed mult. Indices used here are 0 (not enough berries), 1 (rune full) and 3
    /// (ad limit, with mult 0.5).
    /// </summary>
    public void ShowStoreError(int eIndex, float mult)
    {
        GameManager.Master.soundManager.NewSound(associatedAudio[4], 0, false, false, 1, 1);

        for (int i = 0; i < storeErrorText.childCount; i++)
            storeErrorText.GetChild(i).gameObject.SetActive(false);

        storeErrorText.GetChild(eIndex).gameObject.SetActive(true);
        storeErrorText.transform.parent.GetComponent<Animator>().SetFloat("mult", mult);
        storeErrorText.transform.parent.GetComponent<Animator>().SetTrigger("flare");
    }

	public void OnAttemptWatchAd()
	{
		// Below three ads the prompt opens straight away. At three or more it opens only when
		// GameManager.Master.CheckForVideoAdReset returns true, and otherwise error 3 flares.
		if(GameManager.Master.adsWatchedToday < 3)
		{
			mm.FadeIn(watchAdPrompt.GetComponent<Animator>());
		}
		else
		{
			if (GameManager.Master.CheckForVideoAdReset())
				mm.FadeIn(watchAdPrompt.GetComponent<Animator>());
			else
				ShowStoreError(3, 0.5f);
		}
	}

	public void OnWatchAd()
	{
		adManager.ShowRewardedVideoAd();
	}

	#endregion

	#region IAP Handling

	/// <summary>
	/// Each known product id maps to a berry amount: 2000, 5000, 12000 or 25000. An unknown id
	/// leaves the amount at 0, yet the success prompt still shows "+0" and a save is requested.
	/// </summary>
	public void OnPurchaseSucceeded(Product p)
	{
        GameManager.Master.soundManager.NewSound(associatedAudio[2], 0, false, false, 1, 1);
        int amount = 0;
        if (p.definition.id == "berrypack01")
        {
            amount = 2000;
        }
        else if (p.definition.id == "berrypack02")
        {
            amount = 5000;
        }
        else if (p.definition.id == "berrypack03")
        {
            amount = 12000;
        }
        else if (p.definition.id == "berrypack04")
        {
            amount = 25000;
        }

        mm.FadeIn(berryPurchaseSuccessPrompt.GetComponent<Animator>());
        berryPurchaseSuccessPrompt.Find("AmountText").GetComponent<TextMeshProUGUI>().text = "+" + amount.ToString();

		GameManager.Master.berries += amount;
		
		GameManager.Master.saveGame = true;

		SetBerryCount();
	}
	public void OnBerryPurchaseSuccessPromptContinueButton()
	{
		jjh.Approval();
	}
	/// <summary>
	/// The error prompt always opens. Each of the eight handled failure reasons turns on one text
	/// child, from 0 to 7. Any other reason leaves them all hidden.
	/// </summary>
	public void OnPurchaseFailed(Product p, PurchaseFailureReason pfr)
	{
        GameManager.Master.soundManager.NewSound(associatedAudio[4], 0, false, false, 1, 1);

        for (int i = 0; i < berryPurchaseErrorText.childCount; i++)
			berryPurchaseErrorText.GetChild(i).gameObject.SetActive(false);
		
		mm.FadeIn(berryPurchaseErrorPrompt.GetComponent<Animator>());
		if(pfr == PurchaseFailureReason.DuplicateTransaction)
		{
			berryPurchaseErrorText.GetChild(0).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.ExistingPurchasePending)
        {
            berryPurchaseErrorText.GetChild(1).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.PaymentDeclined)
        {
            berryPurchaseErrorText.GetChild(2).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.ProductUnavailable)
        {
            berryPurchaseErrorText.GetChild(3).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.PurchasingUnavailable)
        {
            berryPurchaseErrorText.GetChild(4).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.SignatureInvalid)
        {
            berryPurchaseErrorText.GetChild(5).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.UserCancelled)
        {
            berryPurchaseErrorText.GetChild(6).gameObject.SetActive(true);
        }
		else if (pfr == PurchaseFailureReason.Unknown)
        {
            berryPurchaseErrorText.GetChild(7).gameObject.SetActive(true);
        }
	}

	#endregion

	public void SetBerryCount()
	{
		overlayStoreRoot.Find("BerryCount").GetComponent<TextMeshProUGUI>().text = GameManager.Master.berries.ToString();
    }

    /// <summary>
    /// This writes the inventory of runes 0 to 3 to the labels RuneCount_0 to RuneCount_3.
    /// </summary>
    public void SetRuneCounts()
    {
        for (int i = 0; i < 4; i++)
        {
            overlayStoreRoot.Find("RuneCounts/RuneCount_" + i).GetComponent<TextMeshProUGUI>().text = GameManager.Master.runeInventory[i].ToString();
        }
    }


}
