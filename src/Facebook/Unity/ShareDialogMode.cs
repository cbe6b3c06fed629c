namespace Facebook.Unity
{
    /// <summary>
    /// Modes in which the share dialog can be shown.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// Let the SDK choose.
        /// </summary>
        AUTOMATIC,

        /// <summary>
        /// Native dialog.
        /// </summary>
        NATIVE,

        /// <summary>
        /// Web dialog.
        /// </summary>
        WEB,

        /// <summary>
        /// Feed dialog.
        /// </summary>
        FEED
    }
}
