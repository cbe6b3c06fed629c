namespace Facebook.Unity
{
    /// <summary>
    /// Action types for app requests.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// Send action.
        /// </summary>
        SEND,

        /// <summary>
        /// Ask for action.
        /// </summary>
        ASKFOR,

        /// <summary>
        /// Turn action.
        /// </summary>
        TURN
    }
}
