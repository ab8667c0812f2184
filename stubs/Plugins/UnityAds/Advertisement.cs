// Stand-in for the Unity Ads service: every video is ready and is reported watched.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool IsReady(string placementId) {
            return true;
        }

        public static void Show(string placementId, ShowOptions options) {
            Debug.Log("Unity Ads: showing " + placementId + ": " + ShowResult.Finished);
            if(options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
