namespace Facebook.Unity
{
    /// <summary>
    /// Called when the SDK has been initialized.
    /// </summary>
    public delegate void InitDelegate();
}
