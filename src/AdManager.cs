/*
 * Shows rewarded video ads and a top banner through the Google Mobile Ads SDK, and grants the
 * in-game reward for a watched video. InitMainMenu must run first: it finds Settings and
 * StoreManager, attaches the SDK's rewarded-video handlers and requests the first video. The
 * handlers only raise flags, and Update clears each flag and does the UI and game-state work on
 * Unity's frame loop. ShowRewardedVideoAd plays a loaded video at once, or shows a waiting overlay
 * and starts a coroutine that plays the video when it loads. A failed load hides that overlay and
 * is remembered until the next show asks for a fresh video.
 */
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AdManager : MonoBehaviour
{ 
    /// <summary>
    /// Device IDs added as test devices to every banner and video request; an empty array adds
    /// none, and the array must not be null because each request reads its Length.
    /// </summary>
    public string[] testDevices;
    public int rewardIndex;
    public int levelIndex;
    /// <summary>
    /// Chooses the fixed test ad unit IDs over the build's own IDs, in both RequestBanner and
    /// RequestInterstitial.
    /// </summary>
    public bool useTestAds;
    /// <summary>
    /// Polled every frame by Update. It stays set until a banner exists and has been destroyed, so
    /// a banner created while it is set is removed on the next frame.
    /// </summary>
    public bool removeBanner;
    public bool firstRequest;

    // Reward based video flags
    private bool vLoaded;
    private bool vFailedToLoad;
    private bool vOpened;
    private bool vStarted;
    private bool vRewarded;
    private bool vClosed;
    private bool vLeftApp;
    // Kept after Update has shown a failed load, until a show asks for a new video
    private bool vLoadFailed;

    // Ads objects, these are references only
    private BannerView bannerAd;
    /// <summary>
    /// The SDK's shared RewardBasedVideoAd. It is null until InitMainMenu assigns it, so any
    /// request or show made before that call throws.
    /// </summary>
    private RewardBasedVideoAd rewardedAd;

    // Objects
    private Settings settings;
    private StoreManager storeManager;

    /// <summary>
    /// Animator on the store's reward prompt, faded in through MainMenu when a reward is granted.
    /// </summary>
    private Animator rewardAdSuccessfulPrompt;

    // Events
    public event System.Action onShowAdSuccess;
    public event System.Action onShowAdSkip;
    public event System.Action onShowAdFailed;

    /// <summary>
    /// Needs a Settings object with a StoreScreen/RewardAdSuccessfulPrompt child that carries an
    /// Animator, and a StoreManager in the scene. The first video request comes last, after the
    /// handlers are attached, so its load result is caught.
    /// </summary>
    public void InitMainMenu()
    {
        settings = FindObjectOfType<Settings>();
        storeManager = FindObjectOfType<StoreManager>();

        rewardAdSuccessfulPrompt = settings.transform.Find("StoreScreen/RewardAdSuccessfulPrompt").GetComponent<Animator>();

        rewardedAd = RewardBasedVideoAd.Instance;
        rewardedAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardedAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardedAd.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardedAd.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardedAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardedAd.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardedAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        RequestInterstitial();
    }

    /// <summary>
    /// Handles the flags raised by the SDK handlers, one block per event, and each block clears its
    /// flag so its work runs once per event. The blocks run in this order within a frame, so a
    /// reward and a close arriving together grant the reward before the next video is requested.
    /// </summary>
    private void Update ()
    {
        // Remove banner
        if (removeBanner) { RemoveBanner(); }

        // Rewarded ad was loaded
        if (vLoaded) { vLoaded = false; }

        // Rewarded ad failed to load
        if (vFailedToLoad)
        {
            storeManager.ShowStoreError(5, 0.25f);
            vFailedToLoad = false;
            // After a failure no load is in flight, so vLoadFailed makes the next
            // ShowRewardedVideoAd request a new video instead of waiting forever.
            vLoadFailed = true;
            // A player waiting for this video waits no longer.
            StopAllCoroutines();
            settings.transform.Find("StoreScreen/WaitForAd").gameObject.SetActive(false);
        }

        // Rewarded ad was opened
        if (vOpened)
        {
            vOpened = false;
            // The waiting overlay was shown by ShowRewardedVideoAd while the video loaded; once
            // the video opens, the overlay is hidden.
            settings.transform.Find("StoreScreen/WaitForAd").gameObject.SetActive(false);
        }

        // Rewarded ad has started
        if (vStarted) { vStarted = false; }

        // Rewarded ad has been finished
        if (vRewarded)
        {
            vRewarded = false;

            FindObjectOfType<MainMenu>().FadeIn(rewardAdSuccessfulPrompt);
            
            // Each completed video grants 100 berries, refreshes the store's count, counts one
            // more ad for today and sets the reset time 24 hours ahead. For example, a reward at
            // 14:00 sets adResetTime to 14:00 on the next day.
            GameManager.Master.berries += 100;
            storeManager.SetBerryCount();
            GameManager.Master.adsWatchedToday += 1;
            GameManager.Master.adResetTime = System.DateTime.Now.Add(new System.TimeSpan(24, 0, 0));

            GameManager.Master.saveGame = true;
        }

        // Rewarded ad has closed
        if (vClosed)
        {
            // A shown video is used up, so a new one is requested as soon as it closes, ready for
            // the next show.
            RequestInterstitial();
            vClosed = false;
        }

        // Rewarded ad has left application
        if (vLeftApp)
        {
            vLeftApp = false;
            RequestInterstitial();

            storeManager.ShowStoreError(4, 0.25f);
        }
    }

    /// <summary>
    /// Builds a smart-size banner at the top of the screen and loads it. The BannerView is kept in
    /// bannerAd so that RemoveBanner can destroy it.
    /// </summary>
    public void RequestBanner()
    {
        string buildBannerID = null;

        if(useTestAds)
        {
            buildBannerID = "ca-app-pub-3940256099942544/6300978111";
        }
        else
        {
            buildBannerID = "YOUR_BANNER_AD_UNIT_ID";
        }

        bannerAd = new BannerView(buildBannerID, AdSize.SmartBanner, AdPosition.Top);

        AdRequest buildRequest = new AdRequest.Builder().Build();

        if (testDevices.Length > 0)
        {
            for (int i = 0; i < testDevices.Length; i++)
            {
                buildRequest.TestDevices.Add(testDevices[i]);
            }
        }

        bannerAd.LoadAd(buildRequest);
    }

    /// <summary>
    /// Despite its name, this requests a rewarded video, not an interstitial: it loads
    /// RewardBasedVideoAd with the test or build video unit ID and the test devices. The result
    /// comes back through the handlers attached in InitMainMenu.
    /// </summary>
    public void RequestInterstitial()
    {
        string adUnitID = null;

        print("requesting new video ad");

        if (useTestAds)
        {
            adUnitID = "ca-app-pub-3940256099942544/5224354917";
        }
        else
        {
            adUnitID = "YOUR_REWARDED_AD_UNIT_ID";
        }


        AdRequest buildRequest = new AdRequest.Builder().Build();

        if (testDevices.Length > 0)
        {
            for (int i = 0; i < testDevices.Length; i++)
            {
                buildRequest.TestDevices.Add(testDevices[i]);
            }
        }

        rewardedAd.LoadAd(buildRequest, adUnitID);
    }

    /// <summary>
    /// If a video is ready it plays now. Otherwise the waiting overlay appears and
    /// WaitForVideoToLoad plays the video once it loads, and after a reported failure a fresh
    /// request is sent first so that there is something to wait for.
    /// </summary>
    public void ShowRewardedVideoAd()
    {
        if (rewardedAd.IsLoaded())
        {
            rewardedAd.Show();
            print("Show Ad");
        }
        else
        {
            if (vLoadFailed)
            {
                vLoadFailed = false;
                RequestInterstitial();
            }

            settings.transform.Find("StoreScreen/WaitForAd").gameObject.SetActive(true);
            StartCoroutine(WaitForVideoToLoad());
        }
    }

    /// <summary>
    /// Checks IsLoaded once per frame through WaitUntil and shows the video when it becomes true.
    /// Update stops this coroutine with StopAllCoroutines if the load fails.
    /// </summary>
    private IEnumerator WaitForVideoToLoad()
    {
        yield return new WaitUntil(() => rewardedAd.IsLoaded());

        rewardedAd.Show();
    }

    private void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        vLoaded = true;
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        vFailedToLoad = true;
    }

    private void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        vOpened = true;
    }

    private void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        vStarted = true;
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        vRewarded = true;
    }

    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        vClosed = true;
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        vLeftApp = true;
    }

    /// <summary>
    /// removeBanner is cleared only after a destroy, which keeps Update retrying while no banner
    /// exists.
    /// </summary>
    public void RemoveBanner()
    {
        if (bannerAd != null)
        {
            bannerAd.Destroy();
            removeBanner = false;
        }
    }
    
}
