/*
 * Shared Facebook SDK types: a result callback delegate constrained to IResult, platform and HTTP
 * method enums, and result interfaces for token refresh, app links and app requests.
 */
using System.Collections.Generic;

namespace Facebook.Unity {
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Internal, so only this assembly can name a platform; Unknown is 0, the default of an unset
    /// value.
    /// </summary>
    internal enum FacebookUnityPlatform {
        Unknown = 0,
        Android = 1,
        IOS = 2,
        WebGL = 3,
        WebPlayer = 4
    }

    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod {
        GET = 0,
        POST = 1,
        DELETE = 2
    }

    public interface IAccessTokenRefreshResult : IResult {
        AccessToken AccessToken { get; }
    }

    public interface IAppLinkResult : IResult {
        string Url { get; }
        string TargetUrl { get; }
        string Ref { get; }
        IDictionary<string, object> Extras { get; }
    }

    public interface IAppRequestResult : IResult {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }
}
