/*
 * Start copies the world, level, path and character choices from GameManager.Master, picks the
 * saved LevelData and shows stars already earned, then decides between guide objects and
 * objectives before PrepareLevel strips the level down to the chosen path and rebuilds the
 * player's skin and Animator. PrepareLevel has to run first because it is what finds the
 * PlayerController whose completion and init events Start then subscribes to. Each frame Update
 * applies the path's time scale, ticks the score once init has finished, and checks a score
 * objective. The per-run stars array, the trackedObjectives flags and objectives[currentPath] are
 * shared by Update, CheckForCompleteObjectives and OnLevelComplete, which merges the run into the
 * saved data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Sets up one level from the selections held on GameManager.Master: keeps only the chosen path, spawns
/// the skin and animator, lights the scene, and tracks score, berries and the three objective stars
/// until the player controller reports completion.
/// </summary>
public class LevelMaster : MonoBehaviour
{

    //MANAGES ALL LEVEL COMPONENTS AND CHARACTER SPAWNING
    public Objectives[] objectives;
    /// <summary>
    /// Start forces this to true when there is no GuideMaster or the path index is above 1;
    /// otherwise the inspector value stands.
    /// </summary>
    public bool useObjectives = true;
    /// <summary>
    /// Indexed by objective ID, not by slot: an entry is true when any of the current path's
    /// objectives carries that ID.
    /// </summary>
    public bool[] trackedObjectives;

    /// <summary>
    /// These are read only at completion, where objective IDs 8 and 9 give their star only if they
    /// are still false; this class never sets them.
    /// </summary>
    public bool didJump;
    public bool didSlide;
    public bool levelComplete;

    public GameObject[] trymSkins;
    public GameObject[] freiaSkins;


    //Global Interface Preafbs
    public GameObject[] globalInterfacePrefabs;

    public LevelData data;

    public bool testingMode;
    public bool drawLanes;
    public bool running;
    public GameObject[] pathObjects;
    public GameObject[] characterObjects;

    public int currentWorld;
    public int currentLevel;
    public int currentPath;
    public int currentCharacter;
    public int currentBerries;
    /// <summary>
    /// Applies both to the per-second score tick in Update and to every AddToScore amount.
    /// </summary>
    public int currentScoreMult = 1;
    public int currentRuneShards;
    /// <summary>
    /// Stars earned in this run, one per objective slot 0 to 2; 1 means earned.
    /// </summary>
    public int[] stars;
    public event System.Action<int> e_OnBerryCollected;
    public event System.Action<float, int> e_OnSevereScoreIncrease;
    public event System.Action<int> e_OnStarAwarded;

    public float currentScore;
    /// <summary>
    /// Indexed by path, and written to Time.timeScale every frame while running is true.
    /// </summary>
    public float[] currentTimeScale;

    public TimeVariables tv;

    //custom animator
    public RuntimeAnimatorController[] playerAnimControllers;
    public Avatar[] playerAnimAvatars;

    public GameObject DustParticlesPF;

    public Sprite[] watchOutPrompts;

    private Transform guideObjectsRoot;

    /// <summary>
    /// Stays false until the player controller raises e_OnFinishInit, so no score accrues before
    /// that.
    /// </summary>
    private bool loaded;
    private PlayerController pc;

    public static LightmapSwitch LS;
    public Material[] skyMat;
    public bool lightmapShit;
    public int dayLevels;

    public void Start()
    {
        currentWorld = GameManager.Master.currentWorld;
        currentLevel = GameManager.Master.currentLevel;
        currentPath = GameManager.Master.currentPath;
        currentCharacter = GameManager.Master.currentCharacter;
        currentScoreMult = 1;

        //Load Level Data
        if (currentWorld == 0)
        {
            // World 0 reads w1LevelData and every other world index reads w2LevelData, both
            // indexed by the level number.
            data = GameManager.Master.w1LevelData[currentLevel];
        }
        else
        {
            data = GameManager.Master.w2LevelData[currentLevel];
        }

        // A non-empty saved array is read at indexes 0 to 2, so it needs at least three entries.
        if (data.stars.Length > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                if (data.stars[i] == 1)
                {
                    // Saved stars are only shown here; the run's own stars array still starts at
                    // zero, and OnLevelComplete never clears a saved 1.
                    GameManager.Master.globalInterface.AwardStarEarly(i);
                }
            }
        }
        else
        {
            // An empty saved star array gets room for the stars this run may earn, on the master
            // too, where the interface reads them.
            data.stars = new int[3];
            if (currentWorld == 0)
                GameManager.Master.w1LevelData[currentLevel].stars = data.stars;
            else
                GameManager.Master.w2LevelData[currentLevel].stars = data.stars;
        }



        // Static, so the LightmapSwitch on the first child stays reachable from any code through
        // the class.
        LS = transform.GetChild(0).gameObject.GetComponent<LightmapSwitch>();

        //Determine which GuideObjects should be Shown
        if (GetComponent<GuideMaster>() == false)
        {
            useObjectives = true;
        }
        else
        {
            // Paths 2 and up always use objectives and get the rune buttons.
            if (currentPath > 1)
            {
                useObjectives = true;
                transform.GetComponent<GuideMaster>().EnableRuneButtons();
            }
            else
            {
                // For paths 0 and 1 only the guide child at the path's index is activated; the
                // others keep whatever state they already had.
                guideObjectsRoot = transform.Find("Level/GuideObjects");
                for (int i = 0; i < guideObjectsRoot.childCount; i++)
                {
                    if (i == GetComponent<LevelMaster>().currentPath)
                    {
                        guideObjectsRoot.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
        }

        //Create Star List
        stars = new int[3];

        //Create Shadow Objective IDs
        if (useObjectives == true)
        {
            // The three per-objective arrays are sized to the path's objective count, and the IDs
            // are copied out so later checks compare plain ints.
            objectives[currentPath].objectiveIDs = new int[objectives[currentPath].objectives.Length];
            objectives[currentPath].objectiveDynamicIntProgress = new int[objectives[currentPath].objectives.Length];
            objectives[currentPath].objectiveDynamicFloatProgress = new float[objectives[currentPath].objectives.Length];


            for (int i = 0; i < objectives[currentPath].objectives.Length; i++)
            {
                //Write Current 3 Objective IDs
                objectives[currentPath].objectiveIDs[i] = objectives[currentPath].objectives[i].objectiveInfo.ID;
            }
        }




        // Must come before the subscriptions below, since pc is assigned inside PrepareLevel.
        PrepareLevel();

        // Both handlers unsubscribe themselves after their first call.
        pc.e_OnLevelComplete += OnLevelComplete;
        pc.e_OnFinishInit += OnFinishInit;

        if (useObjectives)
            SetObjectiveTrackers();
    }

    void Update()
    {
        if (running)
            Time.timeScale = currentTimeScale[currentPath];



        // Called every frame, whether or not the level is running or loaded.
        GameManager.Master.timeKeeper.Stopwatch(tv);

        // Accrues 10 points per second times the multiplier; with a multiplier of 2, half a second
        // adds 10.
        if (loaded)
            currentScore += 10 * currentScoreMult * Time.deltaTime;

        if (useObjectives)
        {
            // Objective ID 2 is checked each frame; the slot loop assumes the path has at least
            // three objective IDs.
            if (trackedObjectives[2])
            {
                //Check to See if Score Objective is Complete and Award Star
                for (int i = 0; i < 3; i++)
                {
                    if (objectives[currentPath].objectiveIDs[i] == 2)
                    {
                        // The rounded score is compared with that slot's target, so 499.6 rounds
                        // to 500 and meets a target of 500.
                        objectives[currentPath].objectiveDynamicIntProgress[i] = Mathf.RoundToInt(currentScore);

                        if (objectives[currentPath].objectiveDynamicIntProgress[i] >= objectives[currentPath].objectiveDynamicInts[i])
                        {
                            // Once a slot holds a star, it is not awarded again and its event does
                            // not fire again.
                            if (stars[i] == 0)
                                AwardStar(i);
                        }
                    }
                }
            }
        }
    }


    public void SetObjectiveTrackers()
    {
        // Sizing to the master objective list lets an ID act as the index; repeated IDs set the
        // same flag, and an ID outside the list marks nothing.
        trackedObjectives = new bool[GameManager.Master.objectiveList.Length];

        for (int i = 0; i < objectives[currentPath].objectives.Length; i++)
        {
            for (int ii = 0; ii < trackedObjectives.Length; ii++)
            {
                if (objectives[currentPath].objectiveIDs[i] == ii)
                    trackedObjectives[ii] = true;
            }
        }

    }

    private void OnFinishInit()
    {
        loaded = true;
        pc.e_OnFinishInit -= OnFinishInit;
    }

    /// <summary>
    /// The multiplied amount is what gets added and reported: amount 50 with a multiplier of 3 adds
    /// 150. A severity of 0 adds the points without raising the event.
    /// </summary>
    public void AddToScore(float amount, int severity)
    {
        float given = amount * currentScoreMult;
        currentScore += given;

        if (severity != 0)
        {
            if (e_OnSevereScoreIncrease != null)
                e_OnSevereScoreIncrease(given, severity);
        }

    }

    /// <summary>
    /// Berries count per run and move into the master total only in OnLevelComplete.
    /// </summary>
    public void AddBerries(int amount)
    {
        currentBerries += amount;

        if (e_OnBerryCollected != null)
            e_OnBerryCollected(amount);
    }

    /// <summary>
    /// Does no check of its own; callers test stars[i] first to keep each slot's award to one.
    /// </summary>
    public void AwardStar(int i)
    {
        stars[i] = 1;
        if (e_OnStarAwarded != null)
            e_OnStarAwarded(i);
    }

    void PrepareLevel()
    {
        //Find SplineController
        GameObject lvl = transform.Find("SplineControllers").GetChild(currentPath).gameObject;

        //Set SplineController name to default name
        lvl.name = "SplineController";

        // Paths below dayLevels get the day setup: with dayLevels 2, paths 0 and 1 are day and 2
        // on are night. skyMat[0] is the day skybox and skyMat[1] the night one.
        if (lightmapShit)
        {
            if (currentPath <= dayLevels - 1)
            {
                LS.SetToDay();
                RenderSettings.skybox = skyMat[0];
                RenderSettings.ambientSkyColor = new Color(0.4f, 0.4f, 0.4f);
                transform.Find("Sunlight").GetComponent<Light>().enabled = true;
                transform.Find("Moonlight").GetComponent<Light>().enabled = false;
                // Refreshes the ambient lighting after the skybox and sky color change.
                DynamicGI.UpdateEnvironment();
            }
            else
            {
                LS.SetToNight();
                RenderSettings.skybox = skyMat[1];
                RenderSettings.ambientSkyColor = new Color(0.2f, 0.2f, 0.2f);
                transform.Find("Sunlight").GetComponent<Light>().enabled = false;
                transform.Find("Moonlight").GetComponent<Light>().enabled = true;
                DynamicGI.UpdateEnvironment();
            }
        }


        //Destroy non-selected levels and their pickups
        for (int i = 0; i < transform.Find("Level/Obstacles").childCount; i++)
        {
            // Obstacles and pickups share the path's child index. Destroy is deferred to the end
            // of the frame, so childCount and the GetChild indexes stay stable throughout the
            // loop.
            if (i == currentPath)
            {
                transform.Find("Level/Obstacles").GetChild(i).gameObject.SetActive(true);
                transform.Find("Level/Pickups").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                Destroy(transform.Find("Level/Obstacles").GetChild(i).gameObject);
                Destroy(transform.Find("Level/Pickups").GetChild(i).gameObject);
            }

        }


        //Hook up loaded objects to PlayerController script
        pc = FindObjectOfType<PlayerController>();

        //Instantiate selected skin into PlayerController
        if (currentCharacter == (int)PlayerController.Characters.Tryggvi)
        {
            // The selected skin goes under the player's first child and is moved to sibling index
            // 0. Its head is then found by tag, so the prefab must hold an object with that tag.
            Transform skin = Instantiate(trymSkins[GameManager.Master.currentTrymSkin], pc.transform.GetChild(0)).transform;
            pc.head = GameObject.FindGameObjectWithTag("TrymHead").transform;
            skin.SetAsFirstSibling();
        }
        else if (currentCharacter == (int)PlayerController.Characters.Freydis)
        {
            Transform skin = Instantiate(freiaSkins[GameManager.Master.currentFreiaSkin], pc.transform.GetChild(0)).transform;
            pc.head = GameObject.FindGameObjectWithTag("FreiaHead").transform;
            skin.SetAsFirstSibling();
            // For this character an empty Placeholder is then made first sibling, so the skin ends
            // up at index 1.
            GameObject placeholder = new GameObject("Placeholder");
            placeholder.transform.SetParent(pc.transform.GetChild(0));
            placeholder.transform.SetAsFirstSibling();
        }

        // The spline's iTweenPath must have at least two nodes, since the first two seed the
        // controller.
        pc.currentSpline = lvl.transform;
        pc.firstNode = lvl.GetComponent<iTweenPath>().nodes[0];
        pc.secondNode = lvl.GetComponent<iTweenPath>().nodes[1];


        // DestroyImmediate removes the old Animator at once, so the new Animator is added and
        // fetched this frame; a deferred Destroy would leave GetComponent returning the old one.
        DestroyImmediate(pc.GetComponent<Animator>());
        pc.gameObject.AddComponent<Animator>();
        Animator anim = pc.GetComponent<Animator>();

        pc.a = anim;

        // Controller and avatar arrays are indexed by the character number.
        anim.runtimeAnimatorController = playerAnimControllers[currentCharacter];
        anim.avatar = playerAnimAvatars[currentCharacter];
        anim.enabled = true;
    }

    void OnLevelComplete()
    {
        levelComplete = true;
        data.levelID = currentLevel;
        data.worldID = currentWorld;
        // Only a better score is saved, truncated toward zero: a saved 480 and a run of 512.9
        // store 512.
        if (data.score < (int)currentScore)
            data.score = (int)currentScore;

        if (useObjectives)
        {
            // The jump and slide stars can only be judged once the whole run is over.
            CheckForCompleteObjectives();

            for (int i = 0; i < 3; i++)
            {
                // Saved stars are never cleared; this run's stars only fill slots that are still
                // 0.
                if (data.stars[i] == 0)
                {
                    data.stars[i] = stars[i];
                }
            }
        }
        else
        {
            // Without objectives, all three stars are given outright, both for this run and in the
            // saved data.
            stars = new int[3];

            for (int i = 0; i < 3; i++)
            {
                stars[i] = 1;
                data.stars[i] = 1;
            }
        }

        GameManager.Master.berries += currentBerries;

        GameManager.Master.OnLevelComplete();

        pc.e_OnLevelComplete -= OnLevelComplete;
    }

    void CheckForCompleteObjectives()
    {
        //jump events
        if (trackedObjectives[8])
        {
            // A slot holding ID 8 earns its star only if the player never jumped.
            for (int i = 0; i < 3; i++)
            {
                if (objectives[currentPath].objectiveIDs[i] == 8)
                {
                    if (didJump == false)
                    {
                        if (stars[i] == 0)
                            AwardStar(i);
                    }
                }
            }
        }

        //slide events
        if (trackedObjectives[9])
        {
            for (int i = 0; i < 3; i++)
            {
                if (objectives[currentPath].objectiveIDs[i] == 9)
                {
                    if (didSlide == false)
                    {
                        if (stars[i] == 0)
                            AwardStar(i);
                    }
                }
            }
        }

    }

    /// <summary>
    /// The delay runs in scaled time, so the level's time scale stretches or shrinks it; the
    /// coroutine stops if this component is disabled or destroyed first.
    /// </summary>
    public void CleanUpObject(GameObject o, float timeToWait)
    {
        StartCoroutine(CleanUp(o, timeToWait));
    }

    IEnumerator CleanUp(GameObject o, float t)
    {
        yield return new WaitForSeconds(t);
        Destroy(o);
    }
}
