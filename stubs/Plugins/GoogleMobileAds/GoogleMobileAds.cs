// Stand-in for the Google Mobile Ads service: ads load at once and are shown, hidden and closed in the log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
    public enum AdPosition { Top, Bottom }

    public enum Gender { Unknown, Male, Female }

    public class AdSize {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    // Targeting is taken and ignored: no real ad is served.
    public class AdRequest {
        public class Builder {
            public Builder AddTestDevice(string deviceId) { return this; }

            public Builder AddKeyword(string keyword) { return this; }

            public Builder SetGender(Gender gender) { return this; }

            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class CustomNativeTemplateAd { }

    public class BannerView {
        public event EventHandler<EventArgs> OnAdLoaded;
        // Loading never fails here.
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }

        readonly string adUnitId;
        public bool isShown;

        /// <summary>
        /// Size and position are ignored, unlike the SDK, which sizes and places the banner by
        /// them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
            this.adUnitId = adUnitId;
        }

        /// <summary>
        /// Raises OnAdLoaded at once, where the SDK raises it after an asynchronous load.
        /// </summary>
        public void LoadAd(AdRequest request) {
            isShown = true;
            Debug.Log("AdMob banner " + adUnitId + " loaded");
            if(OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public void Show() { isShown = true; Debug.Log("AdMob banner " + adUnitId + " shown"); }

        public void Hide() { isShown = false; Debug.Log("AdMob banner " + adUnitId + " hidden"); }

        public void Destroy() { isShown = false; Debug.Log("AdMob banner " + adUnitId + " destroyed"); }
    }

    public class InterstitialAd {
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
        public event EventHandler<EventArgs> OnAdClosed;

        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) { loaded = true; }

        public bool IsLoaded() { return loaded; }

        // The ad is shown and closed at once.
        public void Show() {
            if(!loaded) return;
            loaded = false;
            Debug.Log("AdMob interstitial " + adUnitId + " shown");
            if(OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd {
        /// <summary>
        /// Only logs, and nothing loads, unlike the SDK.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId) {
            Debug.Log("AdMob rewarded video " + adUnitId + " loaded");
        }
    }
}
