using System;

namespace Facebook.Unity
{
    /// <summary>
    /// Defines a delegate that is called when an operation is started. The delegate will either
    /// produce a valid result of defined type.
    /// </summary>
    /// <typeparam name="T">Type derived from IResult</typeparam>
    /// <param name="result">The result for a specific operation. Expected to be a derived
    ///     class of <see cref="Facebook.Unity.IResult"/>.</param>
    /// <seealso cref="Facebook.Unity.FB.API"/>
    /// <seealso cref="Facebook.Unity.FB.ActivateApp"/>
    /// <seealso cref="Facebook.Unity.FB.AppEvents"/>
    /// <seealso cref="Facebook.Unity.FB.AppRequest"/>
    /// <seealso cref="Facebook.Unity.FB.FeedShare"/>
    /// <seealso cref="Facebook.Unity.FB.Init"/>
    /// <seealso cref="Facebook.Unity.FB.LogInWithPublishPermissions"/>
    /// <seealso cref="Facebook.Unity.FB.LogInWithReadPermissions"/>
    /// <seealso cref="Facebook.Unity.FB.LogOut"/>
    /// <seealso cref="Facebook.Unity.FB.Pay"/>
    /// <seealso cref="Facebook.Unity.FB.Mobile.AppInvite"/>
    /// <seealso cref="Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken"/>
    /// <seealso cref="Facebook.Unity.FB.Mobile.AppLinkResult"/>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
