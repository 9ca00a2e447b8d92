/*
 * Thin facade the game calls for ads: every method forwards its arguments unchanged to the
 * AndroidAdController instance, which creates its host GameObject on first use. The static
 * instance is created eagerly and keeps no state of its own.
 */
using UnityEngine;


public class AdController {
    public static AdController adControllerInsta = new AdController();
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="adType"></param>
    /// <param name="adUnitId"></param>
    public void InitAd(enAdType adType, string appId, string adUnitId) {
        AndroidAdController.GetAdController().InitAd(adType, appId, adUnitId);
    }

    #region 插屏和激励视频

    /// <summary>
    /// 显示插屏广告
    /// </summary>
    public void ShowInterstitialAd() {
        AndroidAdController.GetAdController().ShowInteractionAd();
    }

    //全屏视频
    public void ShowFullScreenAd() {
        AndroidAdController.GetAdController().ShowFullScreenAd();
    }

    /// <summary>
    /// 显示激励广告
    /// 回调函数都写在里面
    /// </summary>
    public void ShowRewardBasedVideoAd(AdCallBack doUserReward, AdCallBack doNoUserReward, AdCallBack doNoRewardVideoAd) {
        // The three callbacks are stored on the Android controller and fire later from its
        // DoRewardVerify, DoNotRewardVerify or DoNoRewardVideoAd methods, not during this call.
        AndroidAdController.GetAdController().ShowRewardVideoAd(doUserReward, doNoUserReward, doNoRewardVideoAd);
    }
    #endregion

    #region Banner广告

    /// <summary>
    ///停止Banner
    /// </summary>
    public void StopBanner() {
        AndroidAdController.GetAdController().StopBanner();
    }

    #endregion
}
