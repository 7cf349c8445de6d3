// Stand-in for the mobile ads plug-in's BannerView: a banner that shows once its ad has loaded, until destroyed.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        /// <summary>The banner made last, for the host to see what a player sees.</summary>
        public static BannerView Last { get; private set; }

        public bool IsShowing { get; private set; }
        private bool destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Last = this;
        }

        /// <summary>The banner shows on a later frame, unless destroyed by then.</summary>
        public void LoadAd(AdRequest request)
        {
            AdLoadRunner.NextFrame(() => IsShowing = !destroyed);
        }

        public void Destroy()
        {
            destroyed = true;
            IsShowing = false;
        }
    }
}
