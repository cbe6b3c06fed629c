// Stand-in for the Facebook SDK for Unity: the interfaces that the SDK files in src/Facebook and the
// game name but do not hold.
namespace Facebook.Unity
{
    /// <summary>
    /// Result of a mobile app invite.
    /// </summary>
    public interface IAppInviteResult : IResult
    {
    }

    /// <summary>
    /// The SDK's handler of platform callbacks, extended by the mobile handler in src; nothing here
    /// calls it.
    /// </summary>
    internal interface IFacebookCallbackHandler
    {
    }
}
