namespace Facebook.Unity
{
    /// <summary>
    /// Defines which HTTP method should be used. Currently GET, POST and
    /// DELETE are supported.
    /// </summary>
    /// <seealso cref="Facebook.Unity.FB.API"/>
    public enum HttpMethod
    {
        /// <summary>
        /// HTTP GET
        /// </summary>
        GET,

        /// <summary>
        /// HTTP POST
        /// </summary>
        POST,

        /// <summary>
        /// HTTP DELETE
        /// </summary>
        DELETE
    }
}
