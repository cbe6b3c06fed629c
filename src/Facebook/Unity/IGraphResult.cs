using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Result of a graph request.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the result as a list, if it is one.
        /// </summary>
        IList<object> ResultList { get; }

        /// <summary>
        /// Gets the texture, if the result is an image.
        /// </summary>
        Texture2D Texture { get; }
    }
}
