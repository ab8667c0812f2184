// Stand-in for the Facebook SDK (sign-in service): init succeeds, nobody is ever signed in.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
    public delegate void InitDelegate();

    public interface IResult {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public class AccessToken {
        /// <summary>
        /// Nothing sets this in this stub, so it stays null and IsLoggedIn stays false; in the SDK
        /// a successful login sets it.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; private set; }
    }

    class NotSignedIn : ILoginResult, IGraphResult {
        public string Error { get { return "Not signed in to Facebook"; } }
        public bool Cancelled { get { return false; } }
        public string RawResult { get { return "{\"error\":\"" + Error + "\"}"; } }
    }

    public static class FB {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// Finishes at once and ignores its other arguments, unlike the SDK, which initialises
        /// asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
            IsInitialized = true;
            Debug.Log("Facebook: initialised");
            if(onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
            Debug.Log("Facebook: sign-in with " + string.Join(",", permissions ?? new string[0]) + " refused");
            if(callback != null) callback(new NotSignedIn());
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null) {
            Debug.Log("Facebook: " + method + " " + query + " refused, not signed in");
            if(callback != null) callback(new NotSignedIn());
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null) {
            Debug.Log("Facebook: app event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : ""));
        }
    }
}
