using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Common result of an SDK operation.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets the error, if any.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Gets the parsed result.
        /// </summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw result text.
        /// </summary>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating whether the operation was cancelled.
        /// </summary>
        bool Cancelled { get; }
    }
}
