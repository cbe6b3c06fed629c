namespace Facebook.Unity
{
    /// <summary>
    /// The platform the SDK is running on.
    /// </summary>
    public enum FacebookUnityPlatform
    {
        /// <summary>
        /// Platform could not be determined.
        /// </summary>
        Unknown,

        /// <summary>
        /// Android.
        /// </summary>
        Android,

        /// <summary>
        /// iOS.
        /// </summary>
        IOS,

        /// <summary>
        /// WebGL.
        /// </summary>
        WebGL,

        /// <summary>
        /// Web player.
        /// </summary>
        WebPlayer
    }
}
