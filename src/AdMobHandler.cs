/*
 * Runs the game's ads: Google Mobile Ads banners and interstitials, plus Unity Ads rewarded
 * videos, gated by a saved isAds flag. Start reads the flag and, while it is 0, creates and loads
 * the enabled banner and interstitial. Their load-failure and close handlers destroy and recreate
 * them, so a new ad is requested each time. An interstitial is shown only once per
 * numberOfPlayToShowInterstitial requests. A finished rewarded video adds 50 coins, saves them and
 * posts ON_UPDATE_COIN, while OnRemoveAds sets the flag to 1 so later banner and interstitial
 * calls do nothing.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GoogleMobileAds.Api;
using System;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using Facebook.Unity;

public class AdMobHandler : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance's Awake; any later instance leaves it unchanged.
	/// </summary>
	public static AdMobHandler Instance = null;

    private String deviceID;

    public InterstitialAd interstitial;
    public BannerView bannerView;
	public RewardBasedVideoAd rewardBasedVideo;

    public bool enableTestMode;

    [HideInInspector]
	public int isAds;

    public bool Enable_Banner;
    public bool Enable_Interstitial;
    public bool Enable_RewardVideo;

    [Header("iOs")]
    public string iOs_Banner;
    public string iOs_Interstitial;
    public string iOs_RewardVideo;

    [Header("Android")]
    public string Android_Banner;
    public string Android_Interstitial;
    public string Android_RewardVideo;

    private string _Banner, _Interstitial, _RewardVideo;
    /// <summary>
    /// Counts OnShowInterstitial calls since the last shown interstitial. It is not saved, so it
    /// restarts at 0 on every launch.
    /// </summary>
    private int adsCount;
    public int numberOfPlayToShowInterstitial = 3;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // Used only by CreateAdRequest to register this device as a test device when
            // enableTestMode is set.
            deviceID = SystemInfo.deviceUniqueIdentifier;
        }
    }

    void Start ()
	{
		isAds = PlayerPrefs.GetInt ("isAds");
        adsCount = 0;

        // The ad unit IDs are taken from the Android fields.
        _Banner = Android_Banner;
        _Interstitial = Android_Interstitial;
        _RewardVideo = Android_RewardVideo;

        if ( isAds == 0)
		{
            if (Enable_Banner)
        	    RequestBanner ();

            if (Enable_Interstitial) 
        		RequestInterstitial ();
		}
	}

    public bool IsAdsReady()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("RewardVideo UnityAdsHandler");
            return true;
        }

        return false;
    }

	public void OnShowBanner()
	{
        if (isAds == 0 && bannerView != null) 
		    bannerView.Show ();
    }
	
	public void OnHideBanner()
	{
        if (isAds == 0 && bannerView != null) 
		    bannerView.Hide();
	}

	public void OnShowInterstitial()
	{
        if (isAds == 0)
        {
            // With the default of 3, the first two calls only count. The third shows the ad and
            // resets the count if the ad is loaded. If it is not loaded, the count keeps rising
            // and the next call that finds a loaded ad shows it.
            adsCount++;

            if (interstitial != null && interstitial.IsLoaded() && adsCount >= numberOfPlayToShowInterstitial)
            {
                adsCount = 0;
                interstitial.Show();
            }
        }
    }

    public void OnShowRewardVideo()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }


	public void OnRemoveAds()
	{
		// Checked by OnShowBanner, OnHideBanner and OnShowInterstitial, so any already-loaded ads
		// simply stop being shown.
		isAds = 1;
        PlayerPrefs.SetInt("isAds", 1);
        PlayerPrefs.Save();

        if (bannerView != null)
            bannerView.Hide();

        FB.LogAppEvent (
			"PurchaseSuccess", null);
	}

    private void RequestBanner()
    {
		bannerView = new BannerView( _Banner, AdSize.SmartBanner, AdPosition.Bottom );
		// HandleAdLoaded hides the banner as soon as it loads, so it appears only after
		// OnShowBanner.
		bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.LoadAd( CreateAdRequest() );
    }

	private void RequestInterstitial()
	{
		// Initialize an InterstitialAd.
		this.interstitial = new InterstitialAd( _Interstitial );
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdClosed += HandleInterstitialClosed;

        //define AdRequest.
        interstitial.LoadAd( CreateAdRequest() );
	}

	private void RequestRewardBaseVideo()
	{
        if (this.rewardBasedVideo != null)
            this.rewardBasedVideo.LoadAd(CreateAdRequest(), _RewardVideo);
	}

	// Returns an ad request with custom ad targeting.
	private AdRequest CreateAdRequest()
	{
        if (enableTestMode)
        {
            return new AdRequest.Builder()
                .AddTestDevice(deviceID)
                .AddKeyword("game")
				.SetGender(Gender.Male)
                .Build();
        }

        return new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .Build();
    }

	//自动加载广告回调
	public void HandleAdLoaded(object sender, EventArgs args)
	{
		bannerView.Hide();
		print("HandleAdLoaded event received.");
	}

	//加载失败时回调
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
        // Waits 3 seconds, then replaces the failed banner with a new BannerView and a new
        // request.
        StartCoroutine(DelayReloadAds());
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

    IEnumerator DelayReloadAds()
    {
        yield return new WaitForSeconds(3.0f);
        bannerView.Destroy();
        RequestBanner();
    }

	//插屏广告加载失败回调
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		// Unlike the banner, the reload happens at once, with no delay.
		interstitial.Destroy ();
		RequestInterstitial ();
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}
	
	//插屏广告关闭时回调
	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		// The old interstitial is destroyed and a new one is loaded for the next
		// OnShowInterstitial.
		interstitial.Destroy ();
		RequestInterstitial ();
		print("HandleInterstitialClosed event received");
	}

	//视频广告加载失败回调
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		RequestRewardBaseVideo ();
		print("HandleRewardBasedVideoFailedToLoad event received with message: "+ args.Message);
	}
	
	//视频广告关闭时回调
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		RequestRewardBaseVideo ();
		print("HandleRewardBasedVideoClosed event received");
	}
	
	//视频播放完成给玩家奖励回调
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
        // Grants the same 50 coins as the Finished case in HandleShowResult and saves them the
        // same way.
        GameState.coin += 50;

        PlayerPrefs.SetInt ("coin", GameState.coin);
		PlayerPrefs.Save ();

		this.PostEvent (EVENT_ID.ON_UPDATE_COIN);
	}

    private void HandleShowResult(ShowResult result)
    {
        // Only Finished gives coins; Skipped and Failed are just logged.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed. User rewarded " + 50 + " credits.");

                GameState.coin += 50;
                PlayerPrefs.SetInt("coin", GameState.coin);
                PlayerPrefs.Save();

                // RequestRewardBaseVideo does nothing while rewardBasedVideo is null.
                RequestRewardBaseVideo();

                this.PostEvent(EVENT_ID.ON_UPDATE_COIN);

                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                break;
        }
    }
}
