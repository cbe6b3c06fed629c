namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum used to specify the user gender for targeted ads.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is value zero, so a default Gender is Unknown.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
