// Stand-in for the Facebook SDK for Unity: the result of a call, which here is always cancelled or
// an error (the SDK is signed out).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// A cancelled or failed result of any SDK call.
    /// </summary>
    internal sealed class FacebookResult : ILoginResult, IAppInviteResult, IAppRequestResult, IShareResult, IGraphResult
    {
        /// <summary>
        /// A cancelled result.
        /// </summary>
        public FacebookResult() : this(null, true)
        {
        }

        public FacebookResult(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = new Dictionary<string, object>();
            if (cancelled) ResultDictionary["cancelled"] = true;
            if (error != null) ResultDictionary["error"] = error;
            RawResult = cancelled ? "{\"cancelled\":true}" : "{\"error\":\"" + error + "\"}";
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }

        public AccessToken AccessToken { get { return null; } }
        public string RequestID { get { return null; } }
        public IEnumerable<string> To { get { return new string[0]; } }
        public string PostId { get { return null; } }
        public IList<object> ResultList { get { return null; } }
        public Texture2D Texture { get { return null; } }
    }
}
