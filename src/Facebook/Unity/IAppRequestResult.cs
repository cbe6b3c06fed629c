using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Provides methods to access the results of <see cref="Facebook.Unity.FB.AppRequest"/>.
    /// </summary>
    /// <seealso cref="Facebook.Unity.FB.AppRequest"/>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request id that was created.
        /// </summary>
        /// <returns>The request id that was created, otherwise null.</returns>
        string RequestID { get; }

        /// <summary>
        /// Gets the parameter To of a successful request.
        /// </summary>
        /// <returns>the parameter value if To is specified in the response.</returns>
        IEnumerable<string> To { get; }
    }
}
