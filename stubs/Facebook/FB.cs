// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a signed-out SDK. Init calls back
// at once; nobody is ever logged in; login, app invites, app requests, shares and graph calls answer
// with a cancelled result.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// The SDK's entry point.
    /// </summary>
    public static class FB
    {
        /// <summary>
        /// True once Init has run.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Always false: there is no account to log in with.
        /// </summary>
        public static bool IsLoggedIn { get { return false; } }

        /// <summary>
        /// The player's name, set by the game after a name lookup.
        /// </summary>
        public static string UserName { get; set; }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// Answers with a cancelled login.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null) callback(new FacebookResult());
        }

        public static void LogOut()
        {
        }

        /// <summary>
        /// Answers with a cancelled request.
        /// </summary>
        public static void AppRequest(string message, FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null) callback(new FacebookResult());
        }

        /// <summary>
        /// Answers with a cancelled share.
        /// </summary>
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            if (callback != null) callback(new FacebookResult());
        }

        /// <summary>
        /// Answers a graph call with an error: there is no access token.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (callback != null) callback(new FacebookResult("No access token: the player is not logged in", false));
        }

        /// <summary>
        /// The calls that only the mobile SDK has.
        /// </summary>
        public static class Mobile
        {
            /// <summary>
            /// Answers with a cancelled invite.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                if (callback != null) callback(new FacebookResult());
            }
        }
    }
}
