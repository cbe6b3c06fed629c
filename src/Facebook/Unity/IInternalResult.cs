namespace Facebook.Unity
{
    /// <summary>
    /// Result that carries the id of its callback.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback id.
        /// </summary>
        string CallbackId { get; }
    }
}
