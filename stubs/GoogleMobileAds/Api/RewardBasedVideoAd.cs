// Stand-in for the mobile ads plug-in's RewardBasedVideoAd: one shared rewarded video that loads, opens, rewards and closes.
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        /// <summary>Host switch: when set, the next LoadAd fails with this message (the switch then clears).</summary>
        public static string FailNextLoad;

        /// <summary>Host switch: when set, the next Show ends with the player leaving the app, unrewarded (the switch then clears).</summary>
        public static bool LeaveAppOnNextShow;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd() { }

        /// <summary>Ends on a later frame with OnAdLoaded, or OnAdFailedToLoad when the host asked for a failure.</summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = false;
            string failure = FailNextLoad;
            FailNextLoad = null;
            AdLoadRunner.NextFrame(() =>
            {
                if (failure != null)
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = failure });
                }
                else
                {
                    loaded = true;
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>Plays the loaded video to its end (opening, started, rewarded, closed); it is then used up.</summary>
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            bool leave = LeaveAppOnNextShow;
            LeaveAppOnNextShow = false;

            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            if (leave)
            {
                OnAdLeavingApplication?.Invoke(this, EventArgs.Empty);
                return;
            }
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
