using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// This script handles the in-game user interface. There are many methods used in this script, since the interface
/// is large and contains many different features.
/// </summary>
public class GlobalInterface : MonoBehaviour
{
    /// <summary>Settings menu in the world select scene.</summary>
    public Transform settingsMenu;
    /// <summary>Shop menu in the world select scene.</summary>
    public Transform shopMenu;
    /// <summary>The ad failed prompt.</summary>
    public Transform adFailedPrompt;
    /// <summary>The ad skipped prompt.</summary>
    public Transform adSkippedPrompt;
    /// <summary>The level finished prompt.</summary>
    public Transform levelFinishedPrompt;
    /// <summary>The world finished prompt.</summary>
    public Transform worldFinishedPrompt;
    /// <summary>The loading screen.</summary>
    public Transform loadingScreen;
    /// <summary>Multiplier displayed in-game.</summary>
    public Transform flowerMult;
    /// <summary>Score fly-up.</summary>
    public Transform scoreFlyUp;
    /// <summary>Berry fly-up.</summary>
    public Transform berryFlyUp;
    /// <summary>Special button.</summary>
    public Transform specialButton;
    /// <summary>The carrot moving text above the pause menu buttons.</summary>
    public Transform carrot;
    /// <summary>The target position for the moving carrot.</summary>
    public Transform cmt;
    /// <summary>The level's objectives description.</summary>
    public Transform objectiveDescription;
    /// <summary>The slider to display progress in-game.</summary>
    public Transform progressSlider;
    /// <summary>The guide.</summary>
    public Transform guide;
    /// <summary>The buff hotbar display.</summary>
    public Transform hotbar;
    /// <summary>The rune shard combine runes prompt.</summary>
    public Transform combineRunesPrompt;

    /// <summary>Script holding references to the player's profile settings. 
    /// Handles saving and data management within the script for storage.</summary>
    private Settings settings;

    /// <summary>The player controller.</summary>
    private PlayerController pc;
    /// <summary>Level-specific script holding key values associated with the level.</summary>
    private LevelMaster levelMaster;

    // Interface text references
    /// <summary>FPS text UI object.</summary>
    private Text fpsText;
    /// <summary>Level timer text UI object.</summary>
    private Text timerText;
    /// <summary>Text displaying the build type in the pause menu.</summary>
    private Text buildType;
    /// <summary>The buff bar active buff icon.</summary>
    private Image buffBarIcon;
    /// <summary>The buff bar fill.</summary>
    private Image buffBarFill;

    /// <summary>The buff bar animator.</summary>
    private Animator buffBar;

    // Ads
    /// <summary>The ad manager.</summary>
    private AdManager adManager;

    /// <summary>The text objects displaying individual rune slot counts. TextMeshProUGUI is the
    /// text mesh object type.</summary>
    private TextMeshProUGUI[] runeCounts;

    /// <summary>Audio clips to be used with associated scripts.</summary>
    public AudioClip[] associatedAudio;

    /// <summary>World end text. The TextArea attribute creates a non-single-line parameter displayed in-engine.</summary>
    [TextArea(0, 1)]
    public string[] worldEndText;

    /// <summary>The buff durations (in seconds).</summary>
    public float[] buffDurations;

    /// <summary>The current amount of active buffs.</summary>
    public int currentActiveBuffs;
    /// <summary>The current star being counted over at the end of a level. 0-indexed.</summary>
    public int currentStar;

    /// <summary>If the level has finished loading everything necessary for the player to start functionality.</summary>
    private bool loaded;
    /// <summary>If the winding flower display - used to fancily display bad positive feedback
    /// when the player gets lots of points.</summary>
    public bool windup;
    /// <summary>The rate at which the winding flower winds up.</summary>
    public float windupRate;

    /// <summary>Controls positive feedback UI effects.</summary>
    public float berryFlyUpSeverity;
    /// <summary>The flower current index. Used with positive feedback UI effects.</summary>
    public int currentFlowerIndex;

    /// <summary>Color of the text for getting berries.</summary>
    public Color berryColor;
    /// <summary>Color of the text for getting melons.</summary>
    public Color melonColor;
    /// <summary>Text color denoting low health.</summary>
    public Color redText;
    /// <summary>Text color denoting medium health.</summary>
    public Color yellowText;
    /// <summary>Text color denoting high health.</summary>
    public Color greenText;

    /// <summary>The buff icons.</summary>
    public Sprite[] buffIcons;
    /// <summary>The buff fill images. Slightly different between buffs to help convey what's going on
    /// with the current buff.</summary>
    public Sprite[] buffFills;
    /// <summary>Progress slider head graphics.</summary>
    public Sprite[] progressSliderHeads;

    /// <summary>The rune combine lights. Lights wink at the player to indicate this.</summary>
    public Image[] runeComboLightObjects;
    /// <summary>Colors associated with the rune combine lights.</summary>
    public Color[] runeColors;

    // Private Variables
    /// <summary>If the variable holding the associated social button has been set yet.</summary>
    private bool set1, set2, set3, set4;
    /// <summary>If the hotbar should be stopped from constantly updating.</summary>
    private bool stopStart;
    /// <summary>If the player has a buff active.</summary>
    private bool hasBuff;

    /// <summary>The current buff, in integer format.</summary>
    private int currentBuff;

    /// <summary>Countdown coroutine, placed here to be able to be stopped from outside the coroutine.</summary>
    private IEnumerator countdown;

    /// <summary>The current total of total berries counted at the end of a level.</summary>
    private float currentTotalBerries;
    /// <summary>If the total berries should be counted.</summary>
    private bool addBerries;

    /// <summary>The pitch of the sound effect when getting a star.</summary>
    private float starPitch;
    /// <summary>The remaining rune shards held by the player. One shard at a time is attempted
    /// to be removed at the end of a level when there is at least 3 held.</summary>
    private int remainingShards;

    /// <summary>Used in FPS data.</summary>
    private float FPS_UpdateDelay;

    /// <summary>The string length of the score. Consists of digits and spaces.</summary>
    public int scoreStringLength = 1;
    /// <summary>A multiplier used to handle berry count at the end of a level.</summary>
    private float mult = 1f;

    // IENUMERATOR COMMANDS USED THROUGHOUT FOR ALL DIFFERENT SCRIPTS ////////////////////
    //////////// VVVV //////////////////

    /// <summary>
    /// Called on start.
    /// </summary>
    public void Start ()
    {
        // Get variables
        GatherVariables();

        // Subscribe to events
        pc.e_OnLevelComplete += OnLevelComplete;
        pc.e_OnFail += OnLevelFailed;
        pc.e_OnCaught += OnCaught;
        pc.e_OnMissedTail += OnMissedTail;
        pc.e_OnFlinch += OnFlinch;
        pc.e_OnFinishInit += OnFinishInit;

        // Interface events
        levelMaster.e_OnSevereScoreIncrease += ScoreFlyUp;
        levelMaster.e_OnBerryCollected += BerryFlyUp;
        pc.e_BuffPickup += OnBuffGained;
        pc.e_BuffEnded += OnBuffEnded;
        levelMaster.e_OnStarAwarded += OnStarAwarded;

        // Custom Progress Bar Head
        progressSlider.Find("Handle Slide Area/Handle").GetComponent<Image>().sprite = progressSliderHeads[GameManager.Master.currentCharacter];

        // If on, enable debugging objects and detail
        if (GameManager.Master.isDebugBuild)
        {
            OnEnabledDebugMode();
        }

        // Assign build type
        buildType = transform.Find("PauseMenu/BuildType").GetComponent<Text>();
        buildType.enabled = true;
        buildType.text = "Beta " + GameManager.Master.Version;
    }

    /// <summary>
    /// Called every frame, multiple methods.
    /// </summary>
    void Update ()
    {
        // Handle debugging options
        if (GameManager.Master.IntToBool(settings.activeDebugSettings.debugEnabled))
        {
            DebugUpdate();
        }
        // Handle in-game textures, bars, and timers
        InGameUpdate();
        // Handle the pause menu
        PauseMenuUpdate();
        // Handle the level finished prompt
        LevelEndUpdate();
    }

    /// <summary>
    /// Calls FlowerBurst.
    /// </summary>
    void OnFlinch()
    {
        FlowerBurst();
    }

    /// <summary>
    /// Gathers level-specific variables needed to proceed with the script.
    /// </summary>
    void GatherVariables ()
    {
        // Assign all necessary variables
        levelFinishedPrompt = transform.Find("LevelFinishedPrompt");
        worldFinishedPrompt = transform.Find("WorldFinishedPrompt");
        loadingScreen = transform.Find("LoadingScreen");

        flowerMult = transform.Find("InGame/Flower");

        settings = GetComponent<Settings>();

        levelMaster = FindObjectOfType<LevelMaster>();

        pc = FindObjectOfType<PlayerController>();

        buffBar = transform.Find("InGame/BuffBar/BBAnim").GetComponent<Animator>();

        fpsText = transform.Find("InGame/Debug/FPS").GetComponent<Text>();
        timerText = transform.Find("InGame/Debug/Timer").GetComponent<Text>();

        scoreFlyUp = transform.Find("InGame/ScoreFlyUp");
        berryFlyUp = transform.Find("InGame/BerryFlyUp");

        specialButton = transform.Find("InGame/SpecialButton");
        
        carrot = transform.Find("PauseMenu/Carrot");
        cmt = transform.Find("PauseMenu/CarrotMoveTo");
        objectiveDescription = transform.Find("PauseMenu/ObjectiveDescription");

        progressSlider = transform.Find("InGame/ProgressSlider");

        guide = transform.Find("InGame/Guide");

        hotbar = transform.Find("InGame/HotBar");

        combineRunesPrompt = transform.Find("CombineRunesPrompt");

        adManager = FindObjectOfType<AdManager>();

        // Buff icons and buff bar details
        buffBarIcon = buffBar.transform.Find("BuffBar/Icon").GetComponent<Image>();
        buffBarFill = buffBar.transform.Find("BuffBar/FillBar").GetComponent<Image>();

        // If using Objectives for the level tags, do the following
        if (levelMaster.useObjectives)
        {
            // Initialize objective objects
            CreateObjectiveObjects();
            // Start on the objective panel
            OnObjectiveButton(0);
        }

        // Get rune counts
        runeCounts = new TextMeshProUGUI[GameManager.Master.totalRunes];
        for (int i = 0; i < GameManager.Master.totalRunes; i++)
        {
            // Each hotbar child i holds its count text two levels down. parent.parent of that text
            // is the slot with the Button. Children must follow rune order: 0 protection, 1
            // magnet, 2 score boost, 3 special.
            runeCounts[i] = hotbar.GetChild(i).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Called when the worlds have finished loading and initializing all values necessary.
    /// Displays the welcome prompts and fades-out pre-game textures such as the loading screen.
    /// </summary>
    void OnFinishInit()
    {
        // Stop time, grow the starting flower and fade out the loading screen
        Time.timeScale = 0;
        flowerMult.Find("x2").GetComponent<Animator>().SetTrigger("Grow");
        FadeOut(loadingScreen.GetComponent<Animator>());

        // Display watch out prompts
        bool promptSeen = false;

        // Check if we've seen the prompt before
        if (GameManager.Master.currentWorld == 0)
        {
            // The seen-flags are indexed by level. World 0 uses the first list, and every other
            // world uses the second.
            promptSeen = GameManager.Master.IntToBool(GameManager.Master.w1WarningPromptsSeen[GameManager.Master.currentLevel]);
        }
        else
        {
            promptSeen = GameManager.Master.IntToBool(GameManager.Master.w2WarningPromptsSeen[GameManager.Master.currentLevel]);
        }

        // If we haven't seen the level prompt before, display informatino
        if (!promptSeen)
        {
            // A null entry means this path has no warning prompt, so play resumes straight away.
            if (levelMaster.watchOutPrompts[GameManager.Master.currentPath] != null)
            {
                transform.Find("WatchOutPrompt/Background").GetComponent<Image>().sprite = levelMaster.watchOutPrompts[GameManager.Master.currentPath];
                FadeIn(transform.Find("WatchOutPrompt").GetComponent<Animator>());
            } else
            {
                OnResume();
            }
        } else
        {
            // Otherwise, resume straight away
            OnResume();
        }

        // If using objectives, display how to clear the level
        if (levelMaster.useObjectives)
        {
            FadeOut(transform.Find("LoadingScreen/Objectives").GetComponent<Animator>());
        }
    }

    /// <summary>
    /// Called when continuing from the watch out prompt. Saves the fact that it's seen it on the level select.
    /// </summary>
    public void OnWatchOutPromptContinue()
    {
        if (GameManager.Master.currentWorld == 0)
        {
            GameManager.Master.w1WarningPromptsSeen[GameManager.Master.currentLevel] = 1;
        }
        else
        {
            GameManager.Master.w2WarningPromptsSeen[GameManager.Master.currentLevel] = 1;
        }
        // The flag only requests a save.
        GameManager.Master.saveGame = true;
    }

    /// <summary>
    /// Called when a star has been awarded during gameplay. Displays a temporary in-game prompt with the star count
    /// during the level as the objectives are slowly collected.
    /// </summary>
    /// <param name="i">Index of the star being earned. (int) 0-2 representing the star number (1-3).</param>
    void OnStarAwarded(int i)
    {
        // Play star sound effect
        GameManager.Master.soundManager.NewSound(associatedAudio[0], 0, false, false, 1f, 1f);

        transform.Find("InGame/InGameStar").GetComponent<Animator>().SetTrigger("Star");
        // Pause-menu stars are named "Star1" to "Star3", so index 0 maps to "Star1".
        transform.Find("PauseMenu/Star" + (i + 1)).GetChild(0).gameObject.SetActive(true);

        HandleDynamicObjectiveDisplay();
    }

    // GAME PROCESSES //////////////////////////////////////////////////////////
    ///////// VVVV ///////////////////////////////

    /// <summary>
    /// Handles in-game display of the number of berries held and the flower multiplier.
    /// </summary>
    void InGameUpdate ()
    {
        // Update berry text
        transform.Find("InGame/BerryCount/Text").GetComponent<TextMeshProUGUI>().text = levelMaster.currentBerries.ToString();
        transform.Find("InGame/ShardCount/Text").GetComponent<TextMeshProUGUI>().text = levelMaster.currentRuneShards.ToString();

        // Update severity of fly-up for berry gain.
        if (berryFlyUpSeverity > 0)
        {
            // Severity decays by 1 per scaled second and is floored at zero.
            berryFlyUpSeverity -= 1 * Time.deltaTime;
        } else
        {
            berryFlyUpSeverity = 0;
        }

        // Update special button
        specialButton.Find("BarFill").GetComponent<Image>().fillAmount = pc.specialAttackFillPercent;
        // This is an exact comparison, so the full-state visuals only appear when the fill reaches
        // exactly 1.
        if (pc.specialAttackFillPercent == 1)
        {
            specialButton.GetComponent<Animator>().enabled = true;
            specialButton.Find("IconFull").gameObject.SetActive(true);
        }

        // Update progress slider
        ProgressTrackerBarUpdate();

        // Update score
        ScoreUpdate();

        // Update buff bar / hotbar
        BuffBarUpdate();
    }

    /// <summary>
    /// Handles display of the progress bar and visual flowers displayed above the progress bar (visual only).
    /// </summary>
    void ProgressTrackerBarUpdate()
    {
        // Update progress bar percentage
        progressSlider.GetComponent<Slider>().value = pc.levelProgress;

        // Using triggers is the fastest method to display the plants.
        if (pc.levelProgress >= .2f)
            progressSlider.Find("Flower1").GetComponent<Animator>().SetTrigger("Grow");
        if (pc.levelProgress >= .4f)
            progressSlider.Find("Flower2").GetComponent<Animator>().SetTrigger("Grow");
        if (pc.levelProgress >= .6f)
            progressSlider.Find("Flower3").GetComponent<Animator>().SetTrigger("Grow");
        if (pc.levelProgress >= .8f)
            progressSlider.Find("Flower4").GetComponent<Animator>().SetTrigger("Grow");
    }

    /// <summary>
    /// Handles the hot bar display. Displays the rune images and rune counts.
    /// </summary>
    void HotBarSetRuneCounts()
    {
        for (int i = 0; i < GameManager.Master.totalRunes; i++)
        {
            // Displays all rune textures and properly displays counts
            runeCounts[i].text = pc.usableRunes[i].ToString();

            // Dynamically change states dependent on rune count. This changes the rune information
            // to properly reflect what the player has in-game.
            if (pc.usableRunes[i] == 2)
            {
                runeCounts[i].color = greenText;
            }
            else if (pc.usableRunes[i] == 1)
            {
                runeCounts[i].color = yellowText;
            }
            else if (pc.usableRunes[i] == 0)
            {
                runeCounts[i].color = redText;
                // At zero the slot is disabled and greyed. Nothing in this method restores those
                // colours.
                runeCounts[i].transform.parent.parent.GetComponent<Button>().interactable = false;
                runeCounts[i].transform.parent.parent.GetComponent<Image>().color = Color.grey;
                runeCounts[i].transform.parent.GetComponent<Image>().color = Color.grey;
                runeCounts[i].transform.parent.parent.Find("Static").GetComponent<Image>().color = Color.black;
                // Only slot 3 has a Glow child, so only the special slot clears it.
                if (i == 3)
                {
                    runeCounts[i].transform.parent.parent.Find("Glow").GetComponent<Image>().color = Color.clear;
                }
            }
        }
    }

    /// <summary>
    /// Invoked by event when the player gains a buff. Update variables dependent on what the player has just gained.
    /// </summary>
    void OnBuffGained(int i)
    {
        // Update bar
        buffBar.SetTrigger("BigEnter");
        buffBarIcon.sprite = buffIcons[i];
        buffBarFill.sprite = buffFills[i];

        // Update bool checks
        currentBuff = i;
        hasBuff = true;

        // Prevent interaction with the hotbar icons, denoting that the player
        // cannot use another rune while having an active buff
        for (int j = 0; j < GameManager.Master.totalRunes; j++)
        {
            // Every slot is disabled while a buff runs, including slots that still have runes.
            runeCounts[j].transform.parent.parent.GetComponent<Button>().interactable = false;
        }

        // Special buff check
        if (i == 2)
        {
            OnScoreBoostPickup();
        }
    }

    /// <summary>
    /// Invoked by event when the player no longer has a buff. Update variables dependent on what buff the player no longer has.
    /// </summary>
    void OnBuffEnded(int i)
    {
        // Update bar
        hasBuff = false;
        buffBar.SetTrigger("Exit");
        runeCounts[i].transform.parent.parent.GetComponent<Animator>().SetTrigger("Exit");

        // Special buff check
        if (i == 2)
        {
            OnScoreBoostEnded();
        }

        // Allow use of hotbar icons again
        for (int j = 0; j < GameManager.Master.totalRunes; j++)
        {
            // Limit interaction to only the runes that can be interacted with (has at least 1)
            if (pc.usableRunes[j] > 0)
            {
                runeCounts[j].transform.parent.parent.GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Buff bar update. Updates visual display of remaining buff time for whatever buff is active.
    /// </summary>
    void BuffBarUpdate()
    {
        // Stop constantly updating hotbar if the level is done
        if (pc.done2 == true && stopStart == false)
        {
            HotBarSetRuneCounts();
            stopStart = true;
        }

        // Update time remaining in buff bar
        if (hasBuff)
        {
            buffBarFill.fillAmount = pc.buffRemainingPercents[currentBuff];
        }
    }

    /// <summary>
    /// Uses special on button press.
    /// </summary>
    public void OnUseSpecial()
    {
        if (pc.usableRunes[3] > 0)
        {
            pc.usableRunes[3]--;

            // Take away rune from inventory if not on guide
            if (levelMaster.GetComponent<GuideMaster>() == null)
            {
                GameManager.Master.runeInventory[3]--;
                GameManager.Master.saveGame = true;
            }

            // Use rune effect
            pc.OnSpecial();

            // Set hot bar
            HotBarSetRuneCounts();
        }
    }

    /// <summary>
    /// Uses magnet on button press.
    /// </summary>
    public void OnUseMagnet()
    {
        if (pc.usableRunes[1] > 0)
        {
            pc.usableRunes[1]--;

            // Take away rune from inventory if not on guide
            if (levelMaster.GetComponent<GuideMaster>() == null)
            {
                GameManager.Master.runeInventory[1]--;
                GameManager.Master.saveGame = true;
            }

            // Use rune effect
            pc.forceBuff[1] = true;

            // Set hot bar
            HotBarSetRuneCounts();
        }
    }

    /// <summary>
    /// Uses score boost on button press.
    /// </summary>
    public void OnUseScoreX()
    {
        if (pc.usableRunes[2] > 0)
        {
            pc.usableRunes[2]--;

            // Take away rune from inventory if not on guide
            if (levelMaster.GetComponent<GuideMaster>() == null)
            {
                GameManager.Master.runeInventory[2]--;
                GameManager.Master.saveGame = true;
            }

            // Use rune effect
            pc.forceBuff[2] = true;

            // Set hot bar
            HotBarSetRuneCounts();
        }
    }

    /// <summary>
    /// Uses protection on button press.
    /// </summary>
    public void OnUseProtection()
    {
        if (pc.usableRunes[0] > 0)
        {
            pc.usableRunes[0]--;

            // Take away rune from inventory if not on guide
            if (levelMaster.GetComponent<GuideMaster>() == null)
            {
                GameManager.Master.runeInventory[0]--;
                GameManager.Master.saveGame = true;
            }

            // Use rune effect
            pc.forceBuff[0] = true;

            // Set hot bar
            HotBarSetRuneCounts();
        }
    }

    /// <summary>
    /// Updates the score. Positive feedback UI related stuff - displays a bad display of the current
    /// score so that the player can see how much they're getting in, big fat stylized text.
    /// </summary>
    void ScoreUpdate ()
    {
        // Update score counter
        TextMeshProUGUI scoreText = transform.Find("InGame/Score").GetComponent<TextMeshProUGUI>();
        // Mathf.RoundToInt rounds halves to the nearest even number, so 2.5 shows as 2.
        scoreText.text = Mathf.RoundToInt(levelMaster.currentScore).ToString();
        
        // The text shifts by 15 units each time the digit count grows. It moves right in left-hand
        // mode and left otherwise. scoreStringLength starts at 1, so going from 9 to 10 shifts it
        // once.
        if (scoreText.text.Length > scoreStringLength)
        {
            if (settings.activeSettings.isLeftHandMode == 1)
            {
                scoreText.transform.localPosition = new Vector3(scoreText.transform.localPosition.x + 15f, scoreText.transform.localPosition.y, 0);
            } else
            {
                scoreText.transform.localPosition = new Vector3(scoreText.transform.localPosition.x - 15f, scoreText.transform.localPosition.y, 0);
            }
            scoreStringLength = scoreText.text.Length;
        }
    }

    /// <summary>
    /// Flower multiplier rise & special buff management. Handles non-special buff multiplier rise
    /// and how the rise in positive feedback interacts with the buff system.
    /// </summary>
    public void FlowerAttemptPassToNext()
    {
        // This is for handling the special case with the tripled multiplier, where
        // currentFlower index has more to it since it can display more flowers
        if (pc.buffsActive[2])
        {
            if (currentFlowerIndex < 3)
            {
                currentFlowerIndex += 2;

                if (currentFlowerIndex == 3)
                {
                    levelMaster.currentScoreMult = 4;
                    if (flowerMult.Find("x3").gameObject.activeSelf)
                    {
                        flowerMult.Find("x3").GetComponent<Animator>().SetTrigger("Shrink");
                    }
                    flowerMult.Find("x6").gameObject.SetActive(true);
                    flowerMult.Find("x6").GetComponent<Animator>().SetTrigger("Grow");
                }
                else if (currentFlowerIndex == 4)
                {
                    levelMaster.currentScoreMult = 6;
                    if (flowerMult.Find("x4").gameObject.activeSelf)
                    {
                        flowerMult.Find("x4").GetComponent<Animator>().SetTrigger("Shrink");
                    }
                    flowerMult.Find("x8").gameObject.SetActive(true);
                    flowerMult.Find("x8").GetComponent<Animator>().SetTrigger("Grow");
                }
            }
            else
            {
                levelMaster.currentScoreMult = 8;
                // Since the x8 object is weird, we need to set the scale manually here.
                flowerMult.Find("x8").GetChild(0).localScale = Vector3.one;
            }
        }
        else
        {
            // Unboosted, the multiplier follows the index as 1, 2, 3. Once the index reaches 2,
            // further passes hold it at 4.
            if (currentFlowerIndex < 2)
            {
                currentFlowerIndex++;

                if (currentFlowerIndex == 1)
                {
                    levelMaster.currentScoreMult = 2;
                    if (flowerMult.Find("x2").gameObject.activeSelf)
                    {
                        flowerMult.Find("x2").GetComponent<Animator>().SetTrigger("Shrink");
                    }
                    flowerMult.Find("x3").gameObject.SetActive(true);
                    flowerMult.Find("x3").GetComponent<Animator>().SetTrigger("Grow");
                }
                else if (currentFlowerIndex == 2)
                {
                    levelMaster.currentScoreMult = 3;
                    if (flowerMult.Find("x3").gameObject.activeSelf)
                    {
                        flowerMult.Find("x3").GetComponent<Animator>().SetTrigger("Shrink");
                    }
                    flowerMult.Find("x4").gameObject.SetActive(true);
                    flowerMult.Find("x4").GetComponent<Animator>().SetTrigger("Grow");
                }
            }
            else
            {
                levelMaster.currentScoreMult = 4;
            }
        }
        // Update the multiplier text to the current multiplier
        flowerMult.Find("Text").GetChild(0).GetComponent<TextMeshProUGUI>().text = levelMaster.currentScoreMult.ToString();
    }

    /// <summary>
    /// Called when picked up a triple buff. This will break all normal checks
    /// and such when an increased buff is activated.
    /// </summary>
    public void OnScoreBoostPickup()
    {
        currentFlowerIndex++;

        // Based on the current index and multiplier, appropriately set to the
        // exact multiplier and play a flower grow animation if necessary
        if (currentFlowerIndex == 1)
        {
            levelMaster.currentScoreMult = 2;
            // The old flower's animation progress is read before it is deactivated. The new flower
            // then resumes "Grow" at the same point and does not restart.
            AnimatorStateInfo a = flowerMult.Find("x2").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x2").gameObject.SetActive(false);
            flowerMult.Find("x3").gameObject.SetActive(true);
            flowerMult.Find("x3").GetComponent<Animator>().Play("Grow", 0, a.normalizedTime);
        }
        else if (currentFlowerIndex == 2)
        {
            levelMaster.currentScoreMult = 4;
            AnimatorStateInfo b = flowerMult.Find("x3").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x3").gameObject.SetActive(false);
            flowerMult.Find("x6").gameObject.SetActive(true);
            flowerMult.Find("x6").GetComponent<Animator>().Play("Grow", 0, b.normalizedTime);
        }
        else if (currentFlowerIndex == 3)
        {
            levelMaster.currentScoreMult = 6;
            AnimatorStateInfo c = flowerMult.Find("x4").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x4").gameObject.SetActive(false);
            flowerMult.Find("x8").gameObject.SetActive(true);
            flowerMult.Find("x8").GetComponent<Animator>().Play("Grow", 0, c.normalizedTime);
        }

        // Play the text on the multipler correctly
        flowerMult.Find("Text").GetChild(0).GetComponent<TextMeshProUGUI>().text = levelMaster.currentScoreMult.ToString();
    }

    /// <summary>
    /// Called when triple buff ends. Sets the appropriate animations and multiplier to the normal state.
    /// </summary>
    public void OnScoreBoostEnded()
    {
        currentFlowerIndex--;

        // Based on the current index and multiplier, appropriately set to the
        // exact multiplier and play a flower grow animation if necessary
        if (currentFlowerIndex == 0)
        {
            // Get current animation details and set active the proper object
            levelMaster.currentScoreMult = 1;
            // Each branch mirrors one in OnScoreBoostPickup in reverse, reading the progress of
            // the boosted flower before swapping back.
            AnimatorStateInfo a = flowerMult.Find("x3").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x3").gameObject.SetActive(false);
            flowerMult.Find("x2").gameObject.SetActive(true);
            flowerMult.Find("x2").GetComponent<Animator>().Play("Grow", 0, a.normalizedTime);
        }
        else if (currentFlowerIndex == 1)
        {
            levelMaster.currentScoreMult = 2;
            AnimatorStateInfo b = flowerMult.Find("x6").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x6").gameObject.SetActive(false);
            flowerMult.Find("x3").gameObject.SetActive(true);
            flowerMult.Find("x3").GetComponent<Animator>().Play("Grow", 0, b.normalizedTime);
        }
        else if (currentFlowerIndex == 2)
        {
            levelMaster.currentScoreMult = 3;
            AnimatorStateInfo c = flowerMult.Find("x8").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x8").gameObject.SetActive(false);
            flowerMult.Find("x4").gameObject.SetActive(true);
            flowerMult.Find("x4").GetComponent<Animator>().Play("Grow", 0, c.normalizedTime);
        }
        else if (currentFlowerIndex == 3)
        {
            levelMaster.currentScoreMult = 4;
            AnimatorStateInfo g = flowerMult.Find("x8").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            flowerMult.Find("x8").gameObject.SetActive(false);
            flowerMult.Find("x4").gameObject.SetActive(true);
            flowerMult.Find("x4").GetComponent<Animator>().Play("Grow", 0, g.normalizedTime);
        }

        // Set the graphics to the correct raw values
        flowerMult.Find("x8").GetChild(0).localScale = Vector3.zero;
        flowerMult.Find("Text").GetChild(0).GetComponent<TextMeshProUGUI>().text = levelMaster.currentScoreMult.ToString();
    }

    /// <summary>
    /// Flinch Method. Similar to FlowerAttemptPassToNext, however sends the flower into a "windup"
    /// and bursts it into a fancy display of the current total score. This is part of the
    /// positive feedback UI.
    /// </summary>
    void FlowerBurst()
    {
        Animator flower = null;

        // Sets the graphics to display the correct multiplier and hide the incorrect ones
        if (pc.buffsActive[2])
        {
            if (currentFlowerIndex < 3)
            {
                // The copy is found by name from the multiplier. Unboosted, a multiplier of 1, 2
                // or 3 picks "x2", "x3" or "x4", and a capped multiplier of 4 picks "x4".
                // Boosted, the index picks the shown flower: "x2" at 0, "x3" at 1 and "x6" at 2.
                flower = Instantiate(flowerMult.Find(new[] { "x2", "x3", "x6" }[currentFlowerIndex]), flowerMult).GetComponent<Animator>();
            }
            else
            {
                flower = Instantiate(flowerMult.Find("x" + levelMaster.currentScoreMult.ToString()), flowerMult).GetComponent<Animator>();
            }
        }
        else
        {
            if (currentFlowerIndex < 2)
            {
                flower = Instantiate(flowerMult.Find("x" + (levelMaster.currentScoreMult + 1).ToString()), flowerMult).GetComponent<Animator>();
            }
            else
            {
                flower = Instantiate(flowerMult.Find("x" + levelMaster.currentScoreMult.ToString()), flowerMult).GetComponent<Animator>();
            }
        }
        // The copy is moved to sibling position 5, which decides its draw order among the flower
        // children.
        flower.transform.SetSiblingIndex(5);
        flower.SetTrigger("Hit");
        // All larger flowers are hidden and "x2" is shown, so after a flinch only the base flower
        // remains, matching the reset multiplier of 1.
        flowerMult.Find("x3").gameObject.SetActive(false);
        flowerMult.Find("x4").gameObject.SetActive(false);
        flowerMult.Find("x6").gameObject.SetActive(false);
        flowerMult.Find("x8").gameObject.SetActive(false);
        flowerMult.Find("x2").gameObject.SetActive(true);

        // This uses the "Grow" bool rather than the trigger used elsewhere, so the flower stays in
        // its grown state.
        flowerMult.Find("x2").GetComponent<Animator>().SetBool("Grow", true);


        // Reset index and multiplier
        currentFlowerIndex = 0;
        levelMaster.currentScoreMult = 1;
        flowerMult.Find("Text").GetChild(0).GetComponent<TextMeshProUGUI>().text = levelMaster.currentScoreMult.ToString();
    }

    /// <summary>
    /// Called when gaining points. Spawns a transform above the player with the
    /// amount displayed, in literal terms.
    /// </summary>
    /// <param name="amount">Amount of points being gained, after multiplying.</param>
    /// <param name="severity">Points gained above 1x.</param>
    public void ScoreFlyUp(float amount, int severity)
    {
        Transform flyUp = Instantiate(scoreFlyUp, scoreFlyUp.parent);
        flyUp.GetComponent<Animator>().enabled = true;
        flyUp.GetComponent<TextMeshProUGUI>().text = "+" + amount;

        // The x scale is multiplied by this value, so -1 mirrors the fly-up horizontally in
        // left-hand mode.
        int mirror = 1;

        // Flip for Left Hand Mode
        if (settings.activeSettings.isLeftHandMode == 1)
            mirror = -1;

        // Sizing based on points gained. More points gained, bigger and brighter the burst of points
        if (severity == 1)
        {
            // Severities 1, 2 and 3 scale the text to 1, 2 and 4, with a random tilt of up to 15
            // degrees above 1. Any other value keeps the prefab's scale.
            flyUp.localScale = new Vector3(1 * mirror, 1, 1);
        }
        else if (severity == 2)
        {
            flyUp.localScale = new Vector3(2 * mirror, 2, 1);
            flyUp.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-15f, 15f));
        }
        else if (severity == 3)
        {
            flyUp.localScale = new Vector3(4 * mirror, 4, 1);
            flyUp.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-15f, 15f));
        }
    }

    // Custom Berry Fly-Up Method
    /// <summary>
    /// Called when gaining berries or melons. Similar to score fly up.
    /// </summary>
    /// <param name="amount">Amount gained.</param>
    public void BerryFlyUp(int amount)
    {
        // Quick detection method of how often they're picking up an item
        if (berryFlyUpSeverity < 1.5f)
        {
            // Each pickup adds 30 times the frame time. Quick pickups build it up, and the check
            // stops further growth near 1.5, though one step can overshoot it slightly.
            berryFlyUpSeverity += 30 * Time.deltaTime;
        }

        Transform flyUp = Instantiate(berryFlyUp, berryFlyUp.parent);
        flyUp.GetComponent<Animator>().enabled = true;

        int mirror = 1;

        // Flip for left hand mode
        if (settings.activeSettings.isLeftHandMode == 1)
            mirror = -1;
        
        // Melon fly-ups get their own color, amount and a bigger size
        if (amount > 1)
        {
            flyUp.GetChild(0).GetComponent<TextMeshProUGUI>().fontMaterial.SetColor("_UnderlayColor", melonColor);
            flyUp.GetChild(0).GetComponent<TextMeshProUGUI>().text = "+" + amount;
            // Scale is severity plus 1.5 for melons and severity plus 0.5 for berries. At zero
            // severity a berry shows at 0.5 and a melon at 1.5. A negative x mirrors the text for
            // left-hand mode.
            flyUp.GetChild(0).localScale = new Vector3((berryFlyUpSeverity + 1.5f) * mirror, berryFlyUpSeverity + 1.5f, 1);
        }
        else
        {
            flyUp.GetChild(0).localScale = new Vector3((berryFlyUpSeverity + .5f) * mirror, berryFlyUpSeverity + .5f, 1);
        }
    }

    /// <summary>
    /// Coroutine for level countdown. Three second buffer before giving the player control of their character.
    /// </summary>
    IEnumerator Countdown()
    {
        // Wait for limited amount of time before giving control of character to player    
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(3));
        levelMaster.running = true;
    }
    
    // END OF GAME PROCESSES - MID LEVEL VALUE DISPLAYS OR WARNINGS //////////////
    /////////////////////// VVVV /////////////////////////


    /// <summary>
    /// End of level update. Handles star display, berry counting, etc.
    /// </summary>
    void LevelEndUpdate()
    {
        if (addBerries)
        {
            int worldLevels = 0;
            // Get total levels contained in the world the player is playing in
            if (GameManager.Master.currentWorld == 0)
            {
                worldLevels = GameManager.Master.totalW1Levels;
            }
            else
            {
                worldLevels = GameManager.Master.totalW2Levels;
            }

            // Check multiplier to properly move between values. The lower the number, the
            // lesser the increase
            if (currentTotalBerries < GameManager.Master.berries)
            {
                // Unscaled time is used because the level-end screens run with the time scale at
                // zero.
                currentTotalBerries += Time.unscaledDeltaTime * mult;
                // The step size itself grows by 30 per real second, so the count speeds up. After
                // about one second mult is roughly 31, and each frame adds about 31 times the
                // frame time.
                mult += Time.unscaledDeltaTime * 30;

                int roundValue = Mathf.RoundToInt(currentTotalBerries);

                // Set total berries based on level,
                if (GameManager.Master.currentLevel < worldLevels - 1)
                {
                    levelFinishedPrompt.GetChild(0).Find("BerryCountSection/BerryCount").GetComponent<TextMeshProUGUI>().text = roundValue.ToString();
                }
                else
                {
                    worldFinishedPrompt.GetChild(0).Find("BerryCountSection/BerryCount").GetComponent<TextMeshProUGUI>().text = roundValue.ToString();
                }
            } else
            {
                // Stars are only shown once the berry count has caught up. The star sequence
                // always follows the berry count.
                addBerries = false;
                LevelEndAwardStar();
            }
        }
    }

    /// <summary>
    /// Called when completing a level. Displays end-of-level level prompts and
    /// handles the animations and stars and such.
    /// </summary>
    public void OnLevelComplete()
    {
        // Sleep again
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // Get total levels in world
        int worldLevels = 0;

        if (GameManager.Master.currentWorld == 0)
        {
            worldLevels = GameManager.Master.totalW1Levels;
        }
        else
        {
            worldLevels = GameManager.Master.totalW2Levels;
        }

        // Check if it's the last level in the world and display the appropriate prompt
        if (GameManager.Master.currentLevel < worldLevels - 1)
        {
            levelFinishedPrompt.GetChild(0).Find("Score").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(levelMaster.currentScore).ToString();
            levelFinishedPrompt.GetChild(0).GetComponent<Animator>().enabled = true;
            FadeIn(levelFinishedPrompt.GetComponent<Animator>());
        }
        else
        {
            worldFinishedPrompt.GetChild(0).Find("Score").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(levelMaster.currentScore).ToString();
            worldFinishedPrompt.GetChild(0).GetComponent<Animator>().enabled = true;

            // WorldEndText needs one child per world, ordered by world index.
            worldFinishedPrompt.GetChild(0).Find("ContinueSection/WorldEndText").GetChild(GameManager.Master.currentWorld).gameObject.SetActive(true);
            FadeIn(worldFinishedPrompt.GetComponent<Animator>());
        }
    }

    /// <summary>
    /// Called at the end of level - begins the process of counting total berries.
    /// </summary>
    public void AddBerries()
    {
        // Get total levels
        int worldLevels = 0;
        // Get total levels contained in the current world
        if (GameManager.Master.currentWorld == 0)
        {
            worldLevels = GameManager.Master.totalW1Levels;
        }
        else
        {
            worldLevels = GameManager.Master.totalW2Levels;
        }

        // Check if we're on the last level and obtain the appropriate variables
        if (GameManager.Master.currentLevel < worldLevels - 1)
        {
            FadeIn(levelFinishedPrompt.GetChild(0).Find("BerryCountSection").GetComponent<Animator>());
        }
        else
        {
            FadeIn(worldFinishedPrompt.GetChild(0).Find("BerryCountSection").GetComponent<Animator>());
        }

        // General variables used in the function
        currentTotalBerries = GameManager.Master.berries - levelMaster.currentBerries;
        addBerries = true;
    }

    /// <summary>
    /// Called at the end of level. Used in conjunction with the iterator, counts which star is currently being called.
    /// </summary>
    public void LevelEndAwardStar()
    {
        // Returns true if we managed to complete a level as expected (got our health, reached the end)
        if (levelMaster.levelComplete)
        {
            // Checks to see which star we're on to begin the part in the iterator
            if (currentStar < 3)
            {
                // Checks to see if the player got the star in question
                if (levelMaster.stars[currentStar] == 1)
                {
                    // Play the star sound, rising in pitch with each star
                    GameManager.Master.soundManager.NewSound(associatedAudio[0], 0, false, false, 0.9f + starPitch, 1f);
                    // The pitch rises by 0.1 for each earned star: 0.9, then 1.0, then 1.1.
                    starPitch += 0.1f;
                    int worldLevels = 0;
                    // Get total levels contained in the current world
                    if (GameManager.Master.currentWorld == 0)
                    {
                        worldLevels = GameManager.Master.totalW1Levels;
                    }
                    else
                    {
                        worldLevels = GameManager.Master.totalW2Levels;
                    }

                    // Check what level we're on to adjust the star animation properly
                    if (GameManager.Master.currentLevel < worldLevels - 1)
                    {
                        levelFinishedPrompt.GetChild(0).Find("Star" + (currentStar + 1)).GetComponent<Animator>().SetTrigger("Slam");
                    }
                    else
                    {
                        worldFinishedPrompt.GetChild(0).Find("Star" + (currentStar + 1)).GetComponent<Animator>().SetTrigger("Slam");
                    }
                    // Only an earned star advances here. The next one waits for another call, so
                    // each slam can be paced from outside.
                    currentStar++;
                }
                // If not, increment and try again - quick check of after environment fluff without any sound
                else
                {
                    currentStar++;
                    // An unearned star is skipped by recursing straight to the next index. This
                    // happens without sound and stops once currentStar reaches 3.
                    LevelEndAwardStar();
                }
            } else
            {
                // After the third star index, the end-of-level flow moves on to shard combination.
                OnBeginRuneCombination();
            }
        }
    }

    /// <summary>
    /// Call to award star at a certain stage.
    /// </summary>
    /// <param name="i">Star index between 0-2 representing the star number (1-3).</param>
    public void AwardStarEarly(int i)
    {
        // This always targets the level prompt, even on the last level of a world.
        transform.Find("LevelFinishedPrompt").GetChild(0).Find("Star" + (i + 1)).GetComponent<Animator>().SetTrigger("Slam");
    }

    /// <summary>
    /// Called at the end of a level. Handles conversion of rune shard count into actual runes.
    /// </summary>
    public void OnBeginRuneCombination()
    {
        // Get rune shard count
        remainingShards = levelMaster.currentRuneShards;

        // Check to see if we should continue - return to standard complete level if not
        if (remainingShards >= 3)
        {
            FadeIn(combineRunesPrompt.GetComponent<Animator>());
            combineRunesPrompt.Find("ShardCount").GetComponent<TextMeshProUGUI>().text = levelMaster.currentRuneShards.ToString();
            StartCoroutine(WaitToBeginCombo());
        } else
        {
            // Get the level we're on for appropriate continuing prompt display
            int worldLevels = 0;
            // Get total levels contained in the current world
            if (GameManager.Master.currentWorld == 0)
            {
                worldLevels = GameManager.Master.totalW1Levels;
            }
            else
            {
                worldLevels = GameManager.Master.totalW2Levels;
            }
            if (GameManager.Master.currentLevel < worldLevels - 1)
            {
                FadeIn(levelFinishedPrompt.GetChild(0).Find("ContinueSection").GetComponent<Animator>());
            }
            else
            {
                FadeIn(worldFinishedPrompt.GetChild(0).Find("ContinueSection").GetComponent<Animator>());
            }
        }
    }

    /// <summary>
    /// At the start of the rune combination sequence, give the player a couple frames to adjust.
    /// </summary>
    IEnumerator WaitToBeginCombo()
    {
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(1f));
        FadeIn(combineRunesPrompt.Find("RuneShardAnimation").GetComponent<Animator>());
        // The first combination runs automatically after the one-second real-time wait. Later
        // rolls depend on the continue button passed in here.
        CombineRuneShards(combineRunesPrompt.Find("ContinueButton").gameObject);
    }

    /// <summary>
    /// Called at the end of the level.
    /// Handles the slot machine-esque action at the end of the level where rune shards are converted
    /// into runes depending on the count.
    /// </summary>
    /// <param name="continueButton">Continue button.</param>
    public void CombineRuneShards(GameObject continueButton)
    {
        // Check if we should continue
        if (remainingShards >= 3)
        {
            // Deactivate button
            continueButton.SetActive(false);

            // Set animations for the light and trigger the animation for combining runes
            combineRunesPrompt.Find("RuneShardAnimation").GetChild(0).GetComponent<Animator>().SetTrigger("Combo");
            // Each call spends exactly three shards. It is called once from WaitToBeginCombo and
            // then again from the continue button. For example, 7 shards give two runes over two
            // calls and leave 1 shard, which ends the sequence.
            remainingShards -= 3;

            // Randomly acquire a rune
            int rando = UnityEngine.Random.Range(0, 4);
            combineRunesPrompt.Find("RuneShardAnimation/RuneRock/RuneIcon").GetComponent<Image>().sprite = buffIcons[rando];
            // The inventory grows here on every roll, but the save flag is raised only once, when
            // the sequence closes below three shards.
            GameManager.Master.runeInventory[rando]++;

            // Set combo light colors
            for (int i = 0; i < runeComboLightObjects.Length; i++)
            {
                // Only the RGB channels are swapped for the rolled rune's colour. Each light keeps
                // its own current alpha, so the winking fade carries on across rolls.
                runeComboLightObjects[i].color = new Color(runeColors[rando].r, runeColors[rando].g, runeColors[rando].b, runeComboLightObjects[i].color.a);
            }
        } else
        {
            // Close prompt
            FadeOut(combineRunesPrompt.GetComponent<Animator>());
            if (GameManager.Master.currentLevel < (GameManager.Master.currentWorld == 0 ? GameManager.Master.totalW1Levels : GameManager.Master.totalW2Levels) - 1)
            {
                FadeIn(levelFinishedPrompt.GetChild(0).Find("ContinueSection").GetComponent<Animator>());
            }
            else
            {
                FadeIn(worldFinishedPrompt.GetChild(0).Find("ContinueSection").GetComponent<Animator>());
            }

            // Save data since we've obtained runes without destruction.
            GameManager.Master.saveGame = true;
        }
    }

    // END OF GAME HANDLERS - HANDLE GAME OVER DISPLAYS (FAIL, FLINCH)
    ///////////// VVVV

    /// <summary>
    /// Called when the player fails a level (dies).
    /// </summary>
    void OnLevelFailed()
    {
        // Sleep again
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        FadeIn(transform.Find("FailPrompt").GetComponent<Animator>());
        levelMaster.running = false;
        // Stopping time and running together freeze play behind the fail prompt.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Called when the enemy catches the player while the player has no flowers.
    /// Stop everything and display a prompt.
    /// </summary>
    void OnCaught()
    {
        // Sleep again
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        FadeIn(transform.Find("CaughtPrompt").GetComponent<Animator>());
        levelMaster.running = false;
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Called when the player misses the tail in a race. Stop everything and display a prompt.
    /// </summary>
    void OnMissedTail()
    {
        // Sleep again
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        FadeIn(transform.Find("MissedTailPrompt").GetComponent<Animator>());
        levelMaster.running = false;
        Time.timeScale = 0f;
    }

    // UPON LEVEL SWITCH BUTTON PRESSED
    /// <summary>
    /// Called when the player hits the retry level button (handles end-of-level prompt display or pause menu retry button).
    /// </summary>
    public void OnRetryLevel()
    {
        // Make sure the screen doesn't sleep
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Refresh pathmanager dictionary
        iTweenPath.paths = new Dictionary<string, iTweenPath>();

        // Nuke ads
        adManager.removeBanner = true;

        // Prepare environmental variables
        GameManager.Master.currentPath = GameManager.Master.worldInfo[GameManager.Master.currentWorld].levelInfo[GameManager.Master.currentLevel].pathIndex;
        GameManager.Master.masterLoader.loadSceneName = GameManager.Master.worldInfo[GameManager.Master.currentWorld].levelInfo[GameManager.Master.currentLevel].levelName;

        FadeIn(transform.Find("LoadingScreen").GetComponent<Animator>());
        // The time scale is restored before loading. The delay that follows uses real time, so it
        // also runs while paused.
        Time.timeScale = 1;

        // Give 1 second after fadein time for everything to be set
        StartCoroutine(DelayLoadingScreen());
    }

    /// <summary>
    /// Called when the player hits the continue button at the end of a level.
    /// </summary>
    public void OnNextLevel()
    {
        // Make sure the screen doesn't sleep
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        iTweenPath.paths = new Dictionary<string, iTweenPath>();
        adManager.removeBanner = true;
        // The level index is advanced before the lookups, so the next level's entry must exist in
        // levelInfo.
        GameManager.Master.currentLevel++;
        GameManager.Master.currentPath = GameManager.Master.worldInfo[GameManager.Master.currentWorld].levelInfo[GameManager.Master.currentLevel].pathIndex;
        GameManager.Master.masterLoader.loadSceneName = GameManager.Master.worldInfo[GameManager.Master.currentWorld].levelInfo[GameManager.Master.currentLevel].levelName;

        FadeIn(transform.Find("LoadingScreen").GetComponent<Animator>());
        Time.timeScale = 1;
        StartCoroutine(DelayLoadingScreen());
    }

    /// <summary>
    /// Waits to implement timeScale change/load change based on loading screen.
    /// </summary>
    IEnumerator DelayLoadingScreen()
    {
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(1f));
        Time.timeScale = 1;
        SceneManager.LoadScene("LoadingScene");
    }

    /// <summary>
    /// Update the pause menu.
    /// </summary>
    void PauseMenuUpdate()
    {
        // This is a fixed step of 0.03 per frame that ignores delta time, so the carrot still
        // moves while the game is paused.
        carrot.position = Vector3.MoveTowards(carrot.position, cmt.position, 0.03f);
    }

    /// <summary>
    /// Global call to fade element into view.
    /// </summary>
    public void FadeIn(Animator a)
    {
        // FadeIn and FadeOut need a CanvasGroup on the same object as the animator. Input is
        // enabled before the "In" animation plays and disabled before the "Out" animation plays.
        a.GetComponent<CanvasGroup>().interactable = true;
        a.GetComponent<CanvasGroup>().blocksRaycasts = true;
        a.SetTrigger("In");
    }

    /// <summary>
    /// Global call to fade element out of view.
    /// </summary>
    public void FadeOut(Animator a)
    {
        a.GetComponent<CanvasGroup>().interactable = false;
        a.GetComponent<CanvasGroup>().blocksRaycasts = false;
        a.SetTrigger("Out");
    }

    // PAUSE MENU COMMANDS /////////
    /////// VVVV ///////////////////

    /// <summary>
    /// Called when the player presses the pause button.
    /// </summary>
    public void OnPause()
    {
        Time.timeScale = 0;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        adManager.RequestBanner();

        // Get guide if it exists
        if (FindObjectOfType<GuideMaster>())
        {
            if (FindObjectOfType<GuideMaster>().guideActive)
            {
                guide.Find("PromptBox").GetComponent<Animator>().SetTrigger("Exit");
            }
        }

        // The level is halted here as well as by the time scale.
        levelMaster.running = false;

        HandleDynamicObjectiveDisplay();

        // Stopping the countdown keeps running false until the next resume.
        if (countdown != null)
        {
            StopCoroutine(countdown);
        }
    }

    /// <summary>
    /// Called when the player presses the resume button.
    /// </summary>
    public void OnResume()
    {
        transform.Find("InGame/Countdown").GetComponent<Animator>().SetTrigger("Go");

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        adManager.removeBanner = true;

        // Get guide if it exists
        if (FindObjectOfType<GuideMaster>())
        {
            if (FindObjectOfType<GuideMaster>().guideActive)
            {
                guide.Find("PromptBox").GetComponent<Animator>().SetTrigger("Enter");
            }
        }
        // Start timer
        countdown = Countdown();
        StartCoroutine(countdown);
    }

    /// <summary>
    /// The player has quit the level and wants to be sent back to the world select scene.
    /// </summary>
    public void OnQuit()
    {
        iTweenPath.paths = new Dictionary<string, iTweenPath>();
        adManager.removeBanner = true;

        // Minor bug fix, sometimes the events linger into the main menu state
        pc.e_OnLevelComplete -= OnLevelComplete;
        pc.e_OnFail -= OnLevelFailed;
        pc.e_OnFinishInit -= OnFinishInit;

        // Call sign up prompt
        GameManager.Master.attemptSignUpPrompt = true;

        FadeIn(loadingScreen.GetComponent<Animator>());
        // Wait a bit before loading up the level
        StartCoroutine(DelayMainMenu());
    }

    /// <summary>
    /// Delays the loading screen a bit - temporary method of wiping the level out for safety.
    /// </summary>
    /// <returns>The main menu.</returns>
    IEnumerator DelayMainMenu()
    {
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(1f));
        Time.timeScale = 1;
        SceneManager.LoadScene("LoadingScene");
        // SceneManager.LoadScene finishes on the next frame, so the loader values set here are in
        // place before the loading scene starts.
        GameManager.Master.masterLoader.loadSceneName = "MainMenu";
        GameManager.Master.masterLoader.loadSceneIndex = 0;
    }
    // OBJECTIVE DISPLAY COMMANDS
    ////////////// VVVV

    /// <summary>
    /// Called at start of level. Dynamically generates objectives based on information
    /// gathered when creating the level in-engine.
    /// </summary>
    void CreateObjectiveObjects()
    {
        // Create the objective objects for the pause menu and the loading screen
        for (int i = 0; i < 3; i++)
        {
            // The prefab is picked by the saved language index, defaulting to 0. The loop assumes
            // exactly three objectives, and only the first is visible in the pause menu at start.
            GameObject pauseObjectiveObject = Instantiate(levelMaster.objectives[levelMaster.currentPath].objectives[i].objectiveInfo.textPF[PlayerPrefs.GetInt("LanguageIndex", 0)], objectiveDescription);
            if (i == 0)
                pauseObjectiveObject.SetActive(true);

            GameObject objectiveObject = Instantiate(levelMaster.objectives[levelMaster.currentPath].objectives[i].objectiveInfo.textPF[PlayerPrefs.GetInt("LanguageIndex", 0)], transform.Find("LoadingScreen/Objectives/TempBox"));
            objectiveObject.SetActive(true);
            // The copy is created under TempBox, then moved into slot i and centred with a zero
            // local position.
            objectiveObject.transform.SetParent(transform.Find("LoadingScreen/Objectives/ObjectiveDescriptions").GetChild(i));
            objectiveObject.transform.localPosition = Vector3.zero;
            if (objectiveObject.transform.Find("DynamicText_IntTotal"))
            {
                // The loading-screen copy drops its progress counters, leaving only the target
                // number.
                Destroy(objectiveObject.transform.Find("DynamicText_IntTotal").gameObject);
                Destroy(objectiveObject.transform.Find("DynamicText_IntCurrent").gameObject);
            }

            if (GameManager.Master.currentWorld == 0)
            {
                if (GameManager.Master.w1LevelData[GameManager.Master.currentLevel].stars[i] == 1)
                {
                    // Note: The parent is the type and the parent of that is the entire string object, where it can be set to active

                    // Make the clear fill appear - parent is the Fill, the parent of that is the Empty, which is enabled
                    objectiveObject.transform.parent.Find("Empty/Fill").gameObject.SetActive(true);

                    // Set the colors to the correct color - parent is the stringset, which is the parent of what the textmesh pro is, but
                    // is a different object and is what is enabled
                    if (objectiveObject.transform.Find("DynamicText_Int"))
                    {
                        objectiveObject.transform.Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().color = greenText;
                    }
                    if (objectiveObject.transform.Find("HighlightText"))
                    {
                        objectiveObject.transform.Find("HighlightText").GetComponent<TextMeshProUGUI>().color = greenText;
                    }
                }
            } else
            {
                if (GameManager.Master.w2LevelData[GameManager.Master.currentLevel].stars[i] == 1)
                {
                    // Note: The parent is the type and the parent of that is the entire string object, where it can be set to active

                    // Make the clear fill appear - parent is the Fill, the parent of that is the Empty, which is enabled
                    objectiveObject.transform.parent.Find("Empty/Fill").gameObject.SetActive(true);

                    // Set the colors to the correct color - parent is the stringset, which is the parent of what the textmesh pro is, but
                    // is a different object and is what is enabled
                    if (objectiveObject.transform.Find("DynamicText_Int"))
                    {
                        objectiveObject.transform.Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().color = greenText;
                    }
                    if (objectiveObject.transform.Find("HighlightText"))
                    {
                        objectiveObject.transform.Find("HighlightText").GetComponent<TextMeshProUGUI>().color = greenText;
                    }
                }
            }
        }

        StartCoroutine(DelayObjectivesLoadingScreen());
        HandleDynamicObjectiveDisplay();
    }

    /// <summary>
    /// Handles timing between displaying objectives on the loading screen and having the loading go away.
    /// </summary>
    IEnumerator DelayObjectivesLoadingScreen()
    {
        // These waits use scaled time, unlike the real-time waits used elsewhere.
        yield return new WaitForSeconds(0.5f);
        transform.Find("LoadingScreen/LoadingAnimation").GetComponent<Animator>().SetTrigger("Go");
        yield return new WaitForSeconds(0.5f);
        FadeIn(transform.Find("LoadingScreen/Objectives").GetComponent<Animator>());
    }

    /// <summary>
    /// Handles display of dynamically trangulated objectives corresponding to what the player has done
    /// so far. One of the most complex aspects of the script interface. dynamic text is represented in strings when needed.
    /// </summary>
    void HandleDynamicObjectiveDisplay()
    {
        if (levelMaster.useObjectives)
        {
            for (int i = 0; i < levelMaster.objectives[levelMaster.currentPath].objectives.Length; i++)
            {
                // Finds out what type the objective needs to display
                for (int j = 0; j < levelMaster.trackedObjectives.Length; j++)
                {
                    // Compare indices
                    if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[i] == j)
                    {
                        // Type 0 has no numbers and only turns its highlight green when its star
                        // is earned.
                        if (j == 0)
                        {
                            // Just checks to see if we got the goal
                            if (levelMaster.stars[i] == 1)
                            {
                                objectiveDescription.GetChild(i).Find("HighlightText").GetComponent<TextMeshProUGUI>().color = greenText;
                            }
                        }
                        else if (j == 1 || j == 2 || j == 3 || j == 4 || j == 5 || j == 6 || j == 7 ||
                            j == 10 || j == 11 || j == 12)
                        {
                            // Handle display of Int objectives

                            // Current maximum
                            objectiveDescription.GetChild(i).Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().text
                                = levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[i].ToString();
                            // Both the target text and the total text show objectiveDynamicInts.
                            objectiveDescription.GetChild(i).Find("DynamicText_IntTotal").GetComponent<TextMeshProUGUI>().text
                                = levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[i].ToString();

                            transform.Find("LoadingScreen/Objectives/ObjectiveDescriptions").GetChild(i).GetChild(1).Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().text
                                = levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[i].ToString();

                            // Currents in case we want to go below the objective start point with rune management overlaps
                            if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[i] <= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[i])
                            {
                                objectiveDescription.GetChild(i).Find("DynamicText_IntCurrent").GetComponent<TextMeshProUGUI>().text
                                    = levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[i].ToString();
                            }

                            // Check if we got the star
                            if (levelMaster.stars[i] == 1)
                            {
                                objectiveDescription.GetChild(i).Find("DynamicText_Int").GetComponent<TextMeshProUGUI>().color = greenText;
                                objectiveDescription.GetChild(i).Find("DynamicText_IntTotal").GetComponent<TextMeshProUGUI>().color = greenText;
                                objectiveDescription.GetChild(i).Find("DynamicText_IntCurrent").GetComponent<TextMeshProUGUI>().color = greenText;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles objective buttons in the pause menu and figures out what specifically needs to be displayed and where.
    /// </summary>
    /// <param name="i">Index of the objective.</param>
    public void OnObjectiveButton(int i)
    {
        if (levelMaster.useObjectives)
        {
            for (int j = 0; j < levelMaster.objectives[levelMaster.currentPath].objectives.Length; j++)
            {
                objectiveDescription.GetChild(j).gameObject.SetActive(false);
            }

            objectiveDescription.GetChild(i).gameObject.SetActive(true);

            if (i == 0)
            {
                // These three carrot targets, 0, -214 and 214, line up with objective buttons 0, 1
                // and 2.
                cmt.localPosition = new Vector3(0, cmt.localPosition.y, cmt.localPosition.z);
            }
            else if (i == 1)
            {
                cmt.localPosition = new Vector3(-214, cmt.localPosition.y, cmt.localPosition.z);
            }
            else if (i == 2)
            {
                cmt.localPosition = new Vector3(214, cmt.localPosition.y, cmt.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Debug Interface update. Contains information about the game and if they're in a development build.
    /// </summary>
    private void DebugUpdate()
    {
        // Check for level timer
        if (GameManager.Master.IntToBool(settings.activeDebugSettings.timerEnabled))
        {
            timerText.text = levelMaster.tv.time;
        }

        // Check for FPS
        if (GameManager.Master.IntToBool(settings.activeDebugSettings.fpsEnabled))
        {
            TrackFPS();
        }

        // Toggle button for Debug UI
        if (Input.GetKeyDown(KeyCode.X))
        {
            // Use the canvas to toggle the debugger object
            Canvas c = GetComponent<Canvas>();
            // This toggles the whole interface canvas, not just the debug objects.
            c.enabled = !c.enabled;
        }
    }

    /// <summary>
    /// FPS tracker.
    /// </summary>
    private void TrackFPS()
    {
        // Update data about in-game stats
        float fps = Mathf.Round(10f * (1f / Time.unscaledDeltaTime)) / 10f;

        // Update numbers every so often to prevent graphic artifacting
        if (Time.time > FPS_UpdateDelay) {
            fpsText.text = fps.ToString();
            // The text is refreshed every 0.25 s of scaled time, so it freezes while the time
            // scale is zero.
            FPS_UpdateDelay = Time.time + .25f;
        }
    }

    /// <summary>
    /// Called when enabling debug options, displays debug objects and lets interface
    /// know to move on and display debug information.
    /// </summary>
    public void OnEnabledDebugMode()
    {
        transform.Find("PauseMenu/DebugButton").gameObject.SetActive(true);
        transform.Find("InGame/Debug").gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the level's time scale from the slider.
    /// </summary>
    public void TimeSlider(Slider s)
    {
        // The time scale is stored per path, indexed by the current path.
        levelMaster.currentTimeScale[levelMaster.currentPath] = s.value;
    }
}
