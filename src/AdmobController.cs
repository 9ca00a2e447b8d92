/*
 * Runs Google Mobile Ads banner, interstitial and rewarded video ads from one shared instance.
 * InitAd records the ad unit id for each type and starts the first load. A closed interstitial is
 * destroyed and reloaded, and the rewarded ad reloads after it closes or after a show attempt with
 * nothing loaded. ShowRewardBasedVideoAd stores three callbacks that the ad events fire later:
 * reward on OnAdRewarded, no reward on close when no reward arrived, and no ad at once when
 * nothing is loaded. Game time is paused through Time.timeScale while a rewarded video plays.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;


public class AdmobController {
	private static AdmobController admobControllerInsta = new AdmobController();
	/// <summary>
	/// Keyed by ad type. InitAd uses Add, so initialising the same type twice throws
	/// ArgumentException.
	/// </summary>
	private Dictionary<enAdType, string> adUnitIds = new Dictionary<enAdType, string>();
	private InterstitialAd interstitialAd;
	private RewardBasedVideoAd rewardBasedVideoAd;
	private BannerView bannerView;
	/// <summary>
	/// Set false when a rewarded video starts and true when its reward is granted; the close
	/// handler reads it to decide whether to report no reward.
	/// </summary>
	private bool isVideoFinish;
	private AdCallBack doUserReward;
	private AdCallBack doNoUserReward;
	private AdCallBack doNoRewardVideoAd;

	public static AdmobController GetAdController() {
		return admobControllerInsta;
	}

	/// <summary>
	/// 初始化横幅广告
	/// </summary>
	private void LoadBannerAd() {
		// Smart-size banner at the bottom of the screen. No event handlers are attached, so load
		// results for it are not observed.
		bannerView = new BannerView(adUnitIds[enAdType.Banner], AdSize.SmartBanner, AdPosition.Bottom);
		bannerView.LoadAd(new AdRequest.Builder().Build());
	}

	/// <summary>
	/// 初始化插屏广告
	/// </summary>
	private void LoadInterstitialAd() {
		// A new InterstitialAd is built on each load because the close handler destroys the old
		// one, so the handlers must be attached to every new instance.
		interstitialAd = new InterstitialAd(adUnitIds[enAdType.Interstitial]);
		interstitialAd.OnAdFailedToLoad += HandlerOnInterstitialAdFailedToLoad;
		interstitialAd.OnAdOpening += HandlerOnInterstitialAdOpening;
		interstitialAd.OnAdLoaded += HandlerOnInterstitialAdLoaded;
		interstitialAd.OnAdClosed += HandlerOnInterstitialAdClosed;

		interstitialAd.LoadAd(new AdRequest.Builder().Build());
	}

	/// <summary>
	/// 初始化奖励广告
	/// </summary>
	private void LoadRewardBasedVideoAd() {
		// Needs InitAd with Rewarded to have run first, since that sets both this field and the
		// unit id it reads.
		rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), adUnitIds[enAdType.Rewarded]);
	}

	/// <summary>
	/// 初始化广告声明
	/// </summary>
	/// <param name="adUnitId"></param>
	public void InitAd(enAdType adType, string appId, string adUnitId) {
		adUnitIds.Add(adType, adUnitId);
		switch (adType) {
			case enAdType.Banner:
				LoadBannerAd();
				break;
			case enAdType.Interstitial:
				LoadInterstitialAd();
				break;
			case enAdType.Rewarded:
				// RewardBasedVideoAd.Instance is a shared singleton, so its handlers are attached
				// once here and not on each reload. A second Rewarded init throws at Add above
				// before it reaches this code.
				rewardBasedVideoAd = RewardBasedVideoAd.Instance;
				rewardBasedVideoAd.OnAdLoaded += admobControllerInsta.HandlerOnRewardBasedVideoAdLoaded;
				rewardBasedVideoAd.OnAdFailedToLoad += admobControllerInsta.HandlerOnRewardBasedVideoAdFailedToLoad;
				rewardBasedVideoAd.OnAdOpening += admobControllerInsta.HandlerOnRewardBasedVideoAdOpening;
				rewardBasedVideoAd.OnAdStarted += admobControllerInsta.HandlerOnRewardBasedVideoAdStarted;
				rewardBasedVideoAd.OnAdClosed += admobControllerInsta.HandlerOnRewardBasedVideoAdClosed;
				rewardBasedVideoAd.OnAdRewarded += admobControllerInsta.HandlerOnRewardBasedVideoAdRewarded;
				rewardBasedVideoAd.OnAdLeavingApplication += admobControllerInsta.HandlerOnRewardBasedVideoAdLeavingApplication;
				rewardBasedVideoAd.OnAdCompleted += admobControllerInsta.HandlerOnRewardBasedVideoAdCompleted;

				LoadRewardBasedVideoAd();
				break;
		}
	}

	/// <summary>
	/// 显示插屏广告
	/// </summary>
	public void ShowInterstitialAd() {
		// Needs InitAd with Interstitial to have run first so that interstitialAd is set.
		if (interstitialAd.IsLoaded()) {
			interstitialAd.Show();
		} else {
			Debug.Log("没有可显示的广告");
		}
	}

	/// <summary>
	/// 显示奖励广告
	/// </summary>
	public void ShowRewardBasedVideoAd(AdCallBack doUserReward, AdCallBack doNoUserReward, AdCallBack doNoRewardVideoAd) {
		// The callbacks are stored before the load check so the events from this showing use them.
		// They replace any callbacks from an earlier call.
		this.doUserReward = doUserReward;
		this.doNoUserReward = doNoUserReward;
		this.doNoRewardVideoAd = doNoRewardVideoAd;
		if (rewardBasedVideoAd.IsLoaded()) {
			rewardBasedVideoAd.Show();
		} else {
			Debug.Log("没有可显示的广告");
			// With nothing loaded, the no-ad callback fires at once and a new load starts so that
			// a later call may succeed.
			doNoRewardVideoAd?.Invoke();
			LoadRewardBasedVideoAd();
		}
	}

	/// <summary>
	/// 停止Banner
	/// </summary>
	public void StopBanner() {
	}

	public void HandlerOnInterstitialAdOpening(object sender, System.EventArgs args) {
		Debug.Log("-----------------HandlerOnInterstitialAdAdOpening");
	}

	public void HandlerOnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Debug.Log("-----------------HandlerOnInterstitialAdFailedToLoad");
	}

	public void HandlerOnInterstitialAdLoaded(object sender, EventArgs args) {
		Debug.Log("-----------------HandlerOnInterstitialAdLoaded");
	}

	public void HandlerOnInterstitialAdClosed(object sender, EventArgs args) {
		Debug.Log("-----------------HandlerOnInterstitialAdClosed");
		// The closed interstitial is destroyed and a new one is loaded, ready for the next
		// ShowInterstitialAd.
		interstitialAd.Destroy();
		LoadInterstitialAd();
	}


	public void HandlerOnRewardBasedVideoAdLoaded(object sender, EventArgs args) {
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdLoaded");
	}

	public void HandlerOnRewardBasedVideoAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdFailedToLoad");

	}

	public void HandlerOnRewardBasedVideoAdOpening(object sender, EventArgs args) {
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdOpening");
	}

	public void HandlerOnRewardBasedVideoAdStarted(object sender, EventArgs args) {
		// Pauses game time while the video plays. The close handler sets it back to 1 whether or
		// not a reward was granted.
		Time.timeScale = 0;
		isVideoFinish = false;
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdStarted");
	}

	public void HandlerOnRewardBasedVideoAdClosed(object sender, EventArgs args) {
		Time.timeScale = 1;
		// isVideoFinish is true only if OnAdRewarded fired after OnAdStarted, so closing early
		// reports no reward. The reward callback has already run in the rewarded handler.
		if (!isVideoFinish) {
			doNoUserReward?.Invoke();
		}
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdClosed");
		LoadRewardBasedVideoAd();
	}

	public void HandlerOnRewardBasedVideoAdRewarded(object sender, Reward args) {
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdRewarded: " + args.Type);
		isVideoFinish = true;
		doUserReward?.Invoke();
	}

	public void HandlerOnRewardBasedVideoAdLeavingApplication(object sender, EventArgs args) {
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdLeavingApplication");
	}

	public void HandlerOnRewardBasedVideoAdCompleted(object sender, EventArgs args) {
		Debug.Log("-----------------HandlerOnRewardBasedVideoAdCompleted");
	}
}
