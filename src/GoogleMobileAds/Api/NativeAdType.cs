namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The native ad type being requested.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Specifies that custom native template ads should be requested.
        /// </summary>
        CustomTemplate
    }
}
