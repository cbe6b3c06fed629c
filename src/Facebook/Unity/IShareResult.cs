namespace Facebook.Unity
{
    /// <summary>
    /// Result of a share.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the id of the created post.
        /// </summary>
        string PostId { get; }
    }
}
