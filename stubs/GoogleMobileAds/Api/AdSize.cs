// Stand-in for the mobile ads plug-in's AdSize: the size a banner asks for.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        /// <summary>As wide as the screen, with a height chosen by the device.</summary>
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize() { }
    }
}
