namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum used to set the position of a BannerView on the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Top and Bottom name no side; the last four are corners.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
