namespace Facebook.Unity
{
    /// <summary>
    /// Called when the visibility of the game changes.
    /// </summary>
    /// <param name="isUnityShown">True if the game is shown, false if hidden.</param>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
