/*
 * Runs a staged tutorial in which an integer stage picks a localized prompt string and, on
 * advance, one-off UI cues such as swipe hints, arrows and rune-button pulses. Trigger volumes
 * call OnGTO_Enter, OnGTO_Exit, OnAdvanceStage and OnActivateGrimmer, and the first enter fires by
 * itself once the loading screen stops blocking raycasts. A flinch event from the PlayerController
 * decides whether stage 7 or stage 8 is shown. Path 1 starts the tutorial at stage 16, and any
 * later path unlocks the rune buttons, sets up the chaser and removes this component.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One language's prompts, indexed by stage; guideTextStrings holds one entry per language, chosen
/// by the LanguageIndex preference.
/// </summary>
[System.Serializable]
public class GuideStrings {
    [TextArea(0, 4)]
    public string[] guideStrings;
}

public class GuideMaster : MonoBehaviour {
    public GuideStrings[] guideTextStrings;
    /// <summary>
    /// Starting at -1 makes the first OnGTO_Enter show string 0.
    /// </summary>
    public int stage = -1;
    public bool didFlinch, guideActive;
    private Transform guideInterface, hotbar, guideObjectsRoot;
    private TextMeshProUGUI guideTextObject;
    private Animator guideTextAnimator;
    private CanvasGroup loadingScreen;
    private PlayerController pc;
    /// <summary>
    /// Makes sure the automatic first enter happens only once.
    /// </summary>
    bool enter;

    private void Start() {
        guideInterface = FindObjectOfType<GlobalInterface>().transform.Find("InGame/Guide");
        hotbar = guideInterface.parent.Find("HotBar");
        guideTextObject = guideInterface.Find("PromptBox/Plank/GuideText").GetComponent<TextMeshProUGUI>();
        guideTextAnimator = guideTextObject.transform.parent.parent.GetComponent<Animator>();
        loadingScreen = GameObject.Find("LoadingScreen").GetComponent<CanvasGroup>();
        pc = FindObjectOfType<PlayerController>();
        pc.e_OnFlinch += OnFlinch;
        // The first four hotbar children stay locked until EnableRuneButtons runs at stage 26 or
        // on a path past 1.
        for (int i = 0; i < 4; i++) {
            hotbar.GetChild(i).GetComponent<Button>().interactable = false;
        }

        if (GameManager.Master.currentPath == 1) {
            // The first OnGTO_Enter then moves to 17, passing over the earlier lessons, and the
            // chaser is hidden.
            stage = 16;
            Grimmer grimmer = transform.Find("Grimmer").GetComponent<Grimmer>();
            grimmer.gameObject.SetActive(false);
        } else if (GameManager.Master.currentPath > 1) {
            EnableRuneButtons();
            OnActivateGrimmer(1);
            // Removes only this component; the GameObject and its Grimmer child stay in place.
            Destroy(this);
        }
    }

    public void EnableRuneButtons() {
        // LevelMaster may call this before Start has found the hotbar.
        hotbar = FindObjectOfType<GlobalInterface>().transform.Find("InGame/HotBar");
        // These are the same first four children that Start locked.
        for (int i = 0; i < 4; i++) {
            hotbar.GetChild(i).GetComponent<Button>().interactable = true;
        }
    }

    private void Update() {
        // Waits for the loading screen to release raycast blocking, then shows the first prompt
        // once.
        if (!loadingScreen.blocksRaycasts && !enter) {
            OnGTO_Enter();
            enter = true;
        }

        // While the swipe hint is visible, its particles are moved to the animated hand's
        // ParticleRoot every frame so they trail the hand.
        if (guideInterface.Find("SwipeGuide").gameObject.activeSelf) {
            guideInterface.Find("SwipeGuide/Particles").position = guideInterface.Find("SwipeGuide/Hand/ParticleRoot").position;
        }
    }

    public void OnGTO_Enter() {
        // If this step lands on 7 without a flinch, 7 is passed over, so stage 6 becomes 8.
        stage++;
        if (stage == 7 && !didFlinch)
            stage++;
        guideActive = true;
        // Stage must be a valid index into the chosen language's array.
        guideTextObject.text = guideTextStrings[PlayerPrefs.GetInt("LanguageIndex", 0)].guideStrings[stage];
        guideTextAnimator.SetTrigger("Enter");
    }

    public void OnGTO_Exit() {
        guideActive = false;
        guideTextAnimator.SetTrigger("Exit");
    }

    public void OnAdvanceStage() {
        stage++;
        // Only the Flip trigger is set here, and the text is left as it was; OnChangeText reads
        // the new stage when it is called.
        guideTextAnimator.SetTrigger("Flip");
        // After a flinch, stage 8 is passed over, so 7 advances to 9 and only one of the two
        // prompts is seen.
        if (stage == 8 && didFlinch)
            stage++;

        // Cues are keyed on the stage after any skip.
        ManageUniqueEvents();
    }

    public void OnChangeText() {
        guideTextObject.text = guideTextStrings[PlayerPrefs.GetInt("LanguageIndex", 0)].guideStrings[stage];
    }

    private void OnFlinch() {
        didFlinch = true;
    }

    /// <summary>
    /// i == 1 hides the chaser and places it at pc.firstNode facing pc.secondNode, while any other
    /// value leaves it where it is. Both cases reset gap to 10 and turn chasing on.
    /// </summary>
    public void OnActivateGrimmer(int i) {
        Grimmer grimmer = transform.Find("Grimmer").GetComponent<Grimmer>();
        if (i == 1) {
            grimmer.gameObject.SetActive(false);
            grimmer.transform.position = pc.firstNode;
            grimmer.transform.LookAt(pc.secondNode);
        }
        grimmer.gap = 10f;
        grimmer.chase = true;
    }

    private void ManageUniqueEvents() {
        // Stages with no case, such as 0 to 2, 7, 8, 15 to 18, 20 and 25, change no UI.
        switch (stage) {
            // Sweep up
            case 3:
                guideInterface.Find("SwipeGuide").gameObject.SetActive(true);
                guideInterface.Find("SwipeGuide").GetComponent<Animator>().SetTrigger("Up");
                break;
            // Sweep left
            case 4:
                guideInterface.Find("SwipeGuide").gameObject.SetActive(true);
                guideInterface.Find("SwipeGuide").GetComponent<Animator>().SetTrigger("Left");
                break;
            // Sweep down
            case 5:
                guideInterface.Find("SwipeGuide").gameObject.SetActive(true);
                guideInterface.Find("SwipeGuide").GetComponent<Animator>().SetTrigger("Down");
                break;
            case 6:
                guideInterface.Find("SwipeGuide").gameObject.SetActive(false);
                break;

            case 9:
                // The arrow is moved to preset (0) and faded in; stages 10, 11 and 13 reuse it
                // with presets (1), (2) and (3).
                guideInterface.Find("Arrow").localPosition = guideInterface.Find("ArrowPresets/ (0)").localPosition;
                guideInterface.Find("Arrow").localRotation = guideInterface.Find("ArrowPresets/ (0)").localRotation;
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeIn");
                break;
            case 10:
                guideInterface.Find("Arrow").localPosition = guideInterface.Find("ArrowPresets/ (1)").localPosition;
                guideInterface.Find("Arrow").localRotation = guideInterface.Find("ArrowPresets/ (1)").localRotation;
                // FadeOut and FadeIn are set in the same call, so the Animator has both triggers
                // pending.
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeOut");
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeIn");
                break;
            case 11:
                guideInterface.Find("Arrow").localPosition = guideInterface.Find("ArrowPresets/ (2)").localPosition;
                guideInterface.Find("Arrow").localRotation = guideInterface.Find("ArrowPresets/ (2)").localRotation;
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeOut");
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeIn");
                break;
            // Arrow disappear
            case 12:
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeOut");
                break;
            case 13:
                guideInterface.Find("Arrow").localPosition = guideInterface.Find("ArrowPresets/ (3)").localPosition;
                guideInterface.Find("Arrow").localRotation = guideInterface.Find("ArrowPresets/ (3)").localRotation;
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeIn");
                break;
            // Arrow disappear
            case 14:
                guideInterface.Find("Arrow").GetComponent<Animator>().SetTrigger("FadeOut");
                break;
            // Rune buttons pulse once
            case 19:
                hotbar.Find("Rune_Magnet").GetComponent<Animator>().SetTrigger("PulseOnce");
                hotbar.Find("Rune_ScoreX").GetComponent<Animator>().SetTrigger("PulseOnce");
                hotbar.Find("Rune_Protection").GetComponent<Animator>().SetTrigger("PulseOnce");
                hotbar.Find("Rune_Special").GetComponent<Animator>().SetTrigger("PulseOnce");
                break;
            case 21:
                // Stages 21 to 24 pulse one rune each, in the order Magnet, ScoreX, Protection,
                // Special.
                hotbar.Find("Rune_Magnet").GetComponent<Animator>().SetTrigger("PulseOnce");
                break;
            case 22:
                hotbar.Find("Rune_ScoreX").GetComponent<Animator>().SetTrigger("PulseOnce");
                break;
            case 23:
                hotbar.Find("Rune_Protection").GetComponent<Animator>().SetTrigger("PulseOnce");
                break;
            case 24:
                hotbar.Find("Rune_Special").GetComponent<Animator>().SetTrigger("PulseOnce");
                break;
            // Rune buttons pulse slowly
            case 26:
                // Buttons unlock here. From 27 to 29, each step starts the next rune's slow pulse
                // and sends the previous rune Exit.
                EnableRuneButtons();
                hotbar.Find("Rune_Magnet").GetComponent<Animator>().SetTrigger("PulseSlow");
                break;
            case 27:
                hotbar.Find("Rune_ScoreX").GetComponent<Animator>().SetTrigger("PulseSlow");
                hotbar.Find("Rune_Magnet").GetComponent<Animator>().SetTrigger("Exit");
                break;
            case 28:
                hotbar.Find("Rune_Protection").GetComponent<Animator>().SetTrigger("PulseSlow");
                hotbar.Find("Rune_ScoreX").GetComponent<Animator>().SetTrigger("Exit");
                break;
            case 29:
                hotbar.Find("Rune_Special").GetComponent<Animator>().SetTrigger("PulseSlow");
                hotbar.Find("Rune_Protection").GetComponent<Animator>().SetTrigger("Exit");
                break;
        }
    }
}
