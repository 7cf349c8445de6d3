/*
 * Runs the startup download. After an optional cache wipe and a one-time language choice, it
 * builds a per-language progress menu, fetches a fixed sequence of eighteen asset bundles one
 * after another, then loads the main menu scene. MoveNext reads bundleStep and starts one
 * GetBundleUWR coroutine; each successful download stores the bundle, increments bundleStep and
 * calls MoveNext again. Network checks can instead end a step and show a cellular-data or
 * try-again prompt, whose buttons call MoveNext to retry the same step. Meanwhile Update feeds the
 * live request into SetInterface to drive the two progress bars.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using TMPro;

public class GetAssetBundles : MonoBehaviour {
    /// <summary>
    /// Index of the current download step. It selects the case in MoveNext and the entry in the
    /// platform size list, so that list needs an entry for every step from 0 to 17. It advances
    /// only after a successful download, so a retry repeats the same bundle.
    /// </summary>
    public int bundleStep;
    public UnityEngine.Object[] androidBundles;
    public UnityEngine.Object[] iosBundles;
    public UnityEngine.Object[] pcBundles;
    public UnityEngine.Object[] macBundles;

    public UnityEngine.Object[] androidLanguageBundles;
    public UnityEngine.Object[] iosLanguageBundles;
    public UnityEngine.Object[] pcLanguageBundles;
    public UnityEngine.Object[] macLanguageBundles;

    /// <summary>
    /// Expected byte size of each bundle step per platform. These are summed into totalDownloadSize
    /// and used as the denominator of the step bar.
    /// </summary>
    public List<int> androidSizes;
    public List<int> iosSizes;
    public List<int> pcSizes;
    public List<int> macSizes;

    public List<int> androidLBSizes;
    public List<int> iosLBSizes;
    public List<int> pcLBSizes;
    public List<int> macLBSizes;

    public int totalDownloaded;
    public int totalDownloadSize;

    public Sprite[] languagePromptTitleSprites;
    public Sprite[] languagePromptContinueSprites;

    /// <summary>
    /// Bytes already counted before the current request: progress from finished steps plus the full
    /// size of any bundle loaded from cache.
    /// </summary>
    private int cachedBytes;
    private int currentSelectedLanguage;
    private bool getLanguagePack;

    private Text currentBundleText;
    private Text bytesText;
    private Text buildType;
    private Image stepFill;
    private Image totalFill;
    private List<AssetBundle> bundles;
    private GameObject dataPrompt;
    private GameObject tryAgainPrompt;
    private Transform c;
    private Transform languagePrompt;
    private TextMeshProUGUI loadingText;
    private UnityWebRequest request;
    /// <summary>
    /// Set once the loading screen has been faded out by a prompt or by the first fresh download.
    /// Step 18 uses it to decide whether to fade the screen back in.
    /// </summary>
    private bool removedLoadingScreen;

    // Use this for initialization
    void Start ()
    {
        // A stored ClearCache value of 1 is consumed here. It is reset first, so later launches
        // skip the wipe unless the value is set again.
        if (PlayerPrefs.GetInt("ClearCache") == 1)
        {
            PlayerPrefs.SetInt("ClearCache", 0);
            if (Caching.CleanCache())
                print("Cleaned Cache");
        }

        c = GameObject.Find("Canvas").transform;
        languagePrompt = c.Find("LanguagePrompt");
        bundles = new List<AssetBundle>();
        // The total is computed before any step runs because SetInterface divides by it. On a
        // platform outside the four handled, it stays 0.
        GetTotalDownloadSize();

        // A saved language skips the prompt and starts step 0 at once. Otherwise OnConfirmLanguage
        // starts it after the player chooses.
        if (PlayerPrefs.GetInt("DidPickLanguage", 0) == 1)
        {
            currentSelectedLanguage = PlayerPrefs.GetInt("LanguageIndex", 0);
            CreateInitMenu();
            MoveNext();
        }
        else
        {
            FadeIn(languagePrompt.GetComponent<Animator>());
        }

        buildType = c.Find("BuildType").GetComponent<Text>();
        buildType.enabled = true;
        buildType.text = "Beta " + GameManager.Master.Version;
    }

    public void OnSelectLanguage(int l)
    {
        currentSelectedLanguage = l;

        // Title and ContinueButton must each hold one child per language in the same order. The
        // loop counts Title's children but indexes both, and l must be a valid index into them.
        for (int i = 0; i < languagePrompt.Find("Title").childCount; i++)
        {
            languagePrompt.Find("Title").GetChild(i).gameObject.SetActive(false);
            languagePrompt.Find("ContinueButton").GetChild(i).gameObject.SetActive(false);
        }

        languagePrompt.Find("Title").GetChild(l).gameObject.SetActive(true);
        languagePrompt.Find("ContinueButton").GetChild(l).gameObject.SetActive(true);
    }

    public void OnConfirmLanguage()
    {
        PlayerPrefs.SetInt("LanguageIndex", currentSelectedLanguage);
        PlayerPrefs.SetInt("DidPickLanguage", 1);
        FadeOut(languagePrompt.GetComponent<Animator>());
        Transform loadingScreen = GameObject.Find("LoadingScreen").transform;

        // Uses the same per-language child scheme as the prompt: only the loading text child at
        // the chosen index stays active.
        for (int i = 0; i < loadingScreen.Find("LoadingAnimation/Text").childCount; i++)
        {
            loadingScreen.Find("LoadingAnimation/Text").GetChild(i).gameObject.SetActive(false);
        }

        loadingScreen.Find("LoadingAnimation/Text").GetChild(currentSelectedLanguage).gameObject.SetActive(true);
        CreateInitMenu();
        MoveNext();
    }

    private void CreateInitMenu()
    {
        // The prefab is picked by language index and placed at sibling index 2 under the canvas.
        // The text, bar and prompt references cached below must exist before MoveNext or
        // SetInterface write to them, so this runs before the first MoveNext.
        Transform initMenu = Instantiate(GameManager.Master.InitMenuPrefabs[currentSelectedLanguage], c).transform;
        initMenu.SetSiblingIndex(2);
        currentBundleText = initMenu.Find("CurrentBundleText").GetComponent<Text>();
        bytesText = initMenu.Find("BytesText").GetComponent<Text>();
        stepFill = initMenu.Find("LoadBarBG/StepFillMask/StepFill").GetComponent<Image>();
        totalFill = initMenu.Find("LoadBarBG/TotalFillMask/TotalFill").GetComponent<Image>();
        dataPrompt = initMenu.Find("UseCellularDataPrompt").gameObject;
        tryAgainPrompt = initMenu.Find("TryAgainPrompt").gameObject;
        loadingText = initMenu.Find("LoadingText").GetComponent<TextMeshProUGUI>();

        stickerAnim s = c.GetComponent<stickerAnim>();
        s.init = initMenu;
        s.Init();
        s.canAnim = true;
    }

    private void GetTotalDownloadSize()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            int a = 0;
            for (int i = 0; i < androidSizes.Count; i++)
            {
                a += androidSizes[i];
            }
            totalDownloadSize = a;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            int a = 0;
            for (int i = 0; i < iosSizes.Count; i++)
            {
                a += iosSizes[i];
            }
            totalDownloadSize = a;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            int a = 0;
            for (int i = 0; i < pcSizes.Count; i++)
            {
                a += pcSizes[i];
            }
            totalDownloadSize = a;
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            int a = 0;
            for (int i = 0; i < macSizes.Count; i++)
            {
                a += macSizes[i];
            }
            totalDownloadSize = a;
        }
    }

    void Update()
    {
        // Progress is drawn only while a request exists and reports no error. Step 18 nulls
        // request to stop the updates.
        if (request != null && !request.isError)
        {
            SetInterface();
        }
    }

    private void SetInterface()
    {
        // Overall progress adds the live request's bytes to cachedBytes. Example: 600,000 bytes
        // from earlier steps plus 50,000 from the current request, against a total of 1,300,000,
        // gives totalDownloaded 650,000 and a fill of 0.5.
        totalDownloaded = (int)request.downloadedBytes + cachedBytes;
        totalFill.fillAmount = (float)totalDownloaded / totalDownloadSize;

        if (Application.platform == RuntimePlatform.Android)
        {
            // The KB values use integer division, so 1,536,000 bytes shows as 1500 and anything
            // under 1024 bytes shows as 0. The step bar divides the live bytes by this step's
            // listed size.
            bytesText.text = (request.downloadedBytes / 1024).ToString() + "/" + (androidSizes[bundleStep] / 1024).ToString() + " KB";
            stepFill.fillAmount = (float)request.downloadedBytes / androidSizes[bundleStep];
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bytesText.text = (request.downloadedBytes / 1024).ToString() + "/" + (iosSizes[bundleStep] / 1024).ToString() + " KB";
            stepFill.fillAmount = (float)request.downloadedBytes / iosSizes[bundleStep];
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            bytesText.text = (request.downloadedBytes / 1024).ToString() + "/" + (pcSizes[bundleStep] / 1024).ToString() + " KB";
            stepFill.fillAmount = (float)request.downloadedBytes / pcSizes[bundleStep];
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            bytesText.text = (request.downloadedBytes / 1024).ToString() + "/" + (macSizes[bundleStep] / 1024).ToString() + " KB";
            stepFill.fillAmount = (float)request.downloadedBytes / macSizes[bundleStep];
        }
    }

    private void PromptToUseCellularData()
    {
        // The loading screen is faded out at most once, so the prompt can be seen and a second
        // prompt does not retrigger Out.
        if (!removedLoadingScreen)
        {
            FadeOut(GameObject.Find("LoadingScreen").GetComponent<Animator>());
            removedLoadingScreen = true;
        }

        FadeIn(dataPrompt.GetComponent<Animator>());
    }

    public void OnCellularDataYes()
    {
        FadeOut(dataPrompt.GetComponent<Animator>());
        PlayerPrefs.SetInt("CanUseCellularData", 1);
        // Saving the permission lets the retried step pass the cellular check. MoveNext retries
        // the same bundleStep because it was not advanced.
        MoveNext();
    }

    public void OnCellularDataNo()
    {
        FadeOut(dataPrompt.GetComponent<Animator>());
        PromptTryAgain();
    }

    private void PromptTryAgain()
    {
        if (!removedLoadingScreen)
        {
            FadeOut(GameObject.Find("LoadingScreen").GetComponent<Animator>());
            removedLoadingScreen = true;
        }
        FadeIn(tryAgainPrompt.GetComponent<Animator>());
    }

    public void OnTryAgain()
    {
        FadeOut(tryAgainPrompt.GetComponent<Animator>());
        MoveNext();
    }

    public void OnQuit()
    {
        Application.Quit();
    }

    IEnumerator GetBundleUWR(string bundleName)
    {
        // The URI is built from the base, the platform folder, the game version and the bundle
        // name. The same URI and BuildVersion are used for the cache lookup below and for the
        // request, so a cached copy is recognised.
        string uri = "https://bundles.example/game/" + PlatformDisambiguate() + "/" + GameManager.Master.Version + "/" + bundleName;

        bool wifiAccessible = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        bool carrierDataAccessible = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        bool isCached = Caching.IsVersionCached(uri, GameManager.Master.BuildVersion);

        // An uncached bundle without a local-area connection pauses the step. On carrier data a
        // prompt appears unless cellular use was allowed before; with no network at all, the
        // try-again prompt appears. In both cases the check below fails, the coroutine ends, and a
        // prompt button restarts the step through MoveNext.
        if (!wifiAccessible && carrierDataAccessible && !isCached)
        {
            if (PlayerPrefs.GetInt("CanUseCellularData") == 0)
            {
                PromptToUseCellularData();
                yield return null;
            }
        }
        else if (!wifiAccessible && !carrierDataAccessible && !isCached)
        {
            PromptTryAgain();
            yield return null;
        }

        if ((PlayerPrefs.GetInt("CanUseCellularData") == 1 && carrierDataAccessible) || (wifiAccessible || isCached))
        {
            // The first step that needs a real download while the loading screen is still up
            // clears the bundle cache, asks the ad manager for a banner and hides the loading
            // screen. removedLoadingScreen limits this to once per run.
            if (!isCached && !removedLoadingScreen)
            {
                Caching.CleanCache();
                GameManager.Master.adManager.RequestBanner();
                FadeOut(GameObject.Find("LoadingScreen").GetComponent<Animator>());
                removedLoadingScreen = true;
            }

            // A cached bundle is added to cachedBytes at full size up front, so the bars count it
            // without waiting on download bytes.
            if(isCached)
            {
                SetCachedSizes();
            }
            
            // A CRC of 0 skips the checksum. The version number keys the cache entry checked
            // above.
            request = UnityWebRequest.GetAssetBundle(uri, (uint)GameManager.Master.BuildVersion, 0);
            yield return request.Send();
            // A pack that failed (the network dropped, a server error) is not kept; trying again
            // asks for the same pack.
            if (request.error != null)
            {
                PromptTryAgain();
                yield break;
            }
            // Loaded bundles are kept in the list. Advancing bundleStep before MoveNext is what
            // moves the chain on to the next bundle.
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            bundles.Add(bundle);
            bundleStep++;
            MoveNext();
        }
    }

    IEnumerator GetBundleWWW(string bundleName)
    {
        var BundleURL = "https://bundles.example/game/" + GameManager.Master.Version + "/" + bundleName;

        // Wait for the Caching system to be ready
        while (!Caching.ready)
            yield return null;

        using (WWW www = WWW.LoadFromCacheOrDownload(BundleURL, GameManager.Master.BuildVersion))
        {
            yield return www;
            if (www.error != null)
                throw new Exception("WWW download had an error:" + www.error);
            AssetBundle bundle = www.assetBundle;
            MoveNext();
        }
    }

    /// <summary>
    /// Gives the platform folder name used in the bundle URI. Editors map to the same folder as
    /// their players, and any other platform gets null.
    /// </summary>
    public string PlatformDisambiguate()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "Android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "iOS";
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return "PC";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            return "Mac";
        }

        return null;
    }

    private void SetCachedSizes()
    {
        // Adds this step's listed size for the running platform, so bundleStep must already point
        // at the step being loaded.
        if (Application.platform == RuntimePlatform.Android)
            cachedBytes += androidSizes[bundleStep];
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            cachedBytes += iosSizes[bundleStep];
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            cachedBytes += pcSizes[bundleStep];
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            cachedBytes += macSizes[bundleStep];
    }

    /// <summary>
    /// Shows a panel: its CanvasGroup is made interactive and raycast-blocking before the
    /// Animator's In trigger fires. The Animator's object needs a CanvasGroup.
    /// </summary>
    public void FadeIn(Animator a)
    {
        a.GetComponent<CanvasGroup>().interactable = true;
        a.GetComponent<CanvasGroup>().blocksRaycasts = true;
        a.SetTrigger("In");
    }

    /// <summary>
    /// Input is switched off at once, so a panel that is still animating out cannot take clicks.
    /// </summary>
    public void FadeOut(Animator a)
    {
        a.GetComponent<CanvasGroup>().interactable = false;
        a.GetComponent<CanvasGroup>().blocksRaycasts = false;
        a.SetTrigger("Out");
    }

    /// <summary>
    /// Starts or retries the step named by bundleStep. Each call first folds the progress shown so
    /// far into cachedBytes, so the next request's bytes, which start from 0, add on top.
    /// </summary>
    private void MoveNext()
    {
        cachedBytes = totalDownloaded;

        switch (bundleStep)
        {
            case 0:
                // StartCoroutine runs GetBundleUWR up to its first yield before the label is set,
                // so a prompt can already be showing when the text changes.
                StartCoroutine(GetBundleUWR("AssetBundles"));
                currentBundleText.text = "initializing";
                FindObjectOfType<LoadingTextChange>().RollRandomText();
                break;
            case 1:
                StartCoroutine(GetBundleUWR("characters"));
                currentBundleText.text = "loading characters";
                break;
            case 2:
                StartCoroutine(GetBundleUWR("interface"));
                currentBundleText.text = "loading interface";
                break;
            case 3:
                StartCoroutine(GetBundleUWR("leveldata"));
                currentBundleText.text = "loading level data";
                break;
            case 4:
                StartCoroutine(GetBundleUWR("levels"));
                currentBundleText.text = "loading levels";
                break;
            case 5:
                StartCoroutine(GetBundleUWR("miscprops"));
                currentBundleText.text = "loading miscellaneous props";
                break;
            case 6:
                StartCoroutine(GetBundleUWR("obstacles"));
                currentBundleText.text = "loading obstacles";
                break;
            case 7:
                StartCoroutine(GetBundleUWR("particles"));
                currentBundleText.text = "loading particles";
                break;
            case 8:
                StartCoroutine(GetBundleUWR("pickups"));
                currentBundleText.text = "loading loot";
                break;
            case 9:
                StartCoroutine(GetBundleUWR("rocks"));
                currentBundleText.text = "loading rocks";
                break;
            case 10:
                StartCoroutine(GetBundleUWR("sharedassets"));
                currentBundleText.text = "loading other assets";
                break;
            case 11:
                StartCoroutine(GetBundleUWR("skies"));
                currentBundleText.text = "loading skies";
                break;
            case 12:
                StartCoroutine(GetBundleUWR("smallplants"));
                currentBundleText.text = "loading small plants";
                break;
            case 13:
                StartCoroutine(GetBundleUWR("sounds"));
                currentBundleText.text = "loading sounds";
                break;
            case 14:
                StartCoroutine(GetBundleUWR("structures"));
                currentBundleText.text = "loading structures";
                break;
            case 15:
                StartCoroutine(GetBundleUWR("terrains"));
                currentBundleText.text = "loading terrains";
                break;
            case 16:
                StartCoroutine(GetBundleUWR("trees"));
                currentBundleText.text = "loading trees";
                break;
            case 17:
                StartCoroutine(GetBundleUWR("water"));
                currentBundleText.text = "loading water";
                break;
            case 18:
                // Step 18 ends the sequence. Clearing request stops Update from drawing progress,
                // and the loading screen returns if it was hidden, with the banner flagged for
                // removal. The master loader then starts the MainMenu scene.
                request = null;

                if (removedLoadingScreen)
                {
                    GameManager.Master.adManager.removeBanner = true;
                    FadeIn(GameObject.Find("LoadingScreen").GetComponent<Animator>());
                }

                GameManager.Master.masterLoader.loadSceneName = "MainMenu";
                StartCoroutine(GameManager.Master.masterLoader.LoadNewScene());
                currentBundleText.text = "finishing up";
                break;
        }
    }
}
