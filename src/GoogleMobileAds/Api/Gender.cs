namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender attribute.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is the first value, which also makes it the default.
        /// </summary>
        Unknown, /* Unset or unknown. */

        Male, /* Male gender. */

        Female /* Female gender. */
    }
}
