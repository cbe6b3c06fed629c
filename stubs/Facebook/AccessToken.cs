// Stand-in for the Facebook SDK for Unity: the access token of a logged-in user. The SDK is signed
// out, so there is never a current one.
namespace Facebook.Unity
{
    /// <summary>
    /// The token of a logged-in user.
    /// </summary>
    public class AccessToken
    {
        AccessToken()
        {
        }

        /// <summary>
        /// Always null: nobody is logged in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get { return null; } }

        /// <summary>
        /// The Facebook id of the user.
        /// </summary>
        public string UserId { get; private set; }
    }
}
