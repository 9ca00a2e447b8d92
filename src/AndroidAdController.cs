/*
 * Passes ad calls to the current Android activity over JNI. Awake takes the activity from
 * UnityPlayer, and each init or show method calls a Java method on it by name. GetAdController
 * creates, on first use, a GameObject carrying this component; AddComponent runs Awake right away,
 * so the activity handle is set before the first call. Reward callbacks are kept on the instance
 * and fired through the public Do methods.
 */
using System;
using AOT;
using UnityEngine;

public delegate void AdCallBack();

public sealed class MonoPInvokeCallbackAttribute : Attribute {
    public MonoPInvokeCallbackAttribute(Type type) {
    }
}

public class AndroidAdController : MonoBehaviour {
    private static AndroidAdController csjAdControllerInsta;
    public AdCallBack doUserReward;
    public AdCallBack doNoUserReward;
    public AdCallBack doNoRewardVideoAd;
    /// <summary>
    /// Static, so the JNI handles are shared. They are set only when an instance's Awake runs.
    /// </summary>
    static AndroidJavaClass mJc;
    static AndroidJavaObject mJo;


    public static AndroidAdController GetAdController() {
        if (csjAdControllerInsta == null) {
            GameObject adControllerObj = new GameObject();
            adControllerObj.name = "CSJAdController";
            // AddComponent on an active GameObject calls Awake immediately, so mJo is ready before
            // this method returns.
            csjAdControllerInsta = adControllerObj.AddComponent<AndroidAdController>();
        }

        return csjAdControllerInsta;
    }

    private void Awake() {
        mJc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        mJo = mJc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="adType"></param>
    /// <param name="adUnitId"></param>
    public void InitAd(enAdType adType, string appId, string adUnitId) {
        // The ad type goes to Java as a string code: Banner "1", Interstitial "2", Rewarded "3",
        // FullScreenAd "4". Any other value sends nothing.
        switch (adType) {
            case enAdType.Banner:
                mJo.Call("InitAd", "1", appId, adUnitId);
                break;
            case enAdType.Interstitial:
                mJo.Call("InitAd", "2", appId, adUnitId);
                break;
            case enAdType.Rewarded:
                mJo.Call("InitAd", "3", appId, adUnitId);
                break;
            case enAdType.FullScreenAd:
                mJo.Call("InitAd", "4", appId, adUnitId);
                break;
        }
    }

    //奖励广 显示
    public void ShowRewardVideoAd(AdCallBack doUserReward, AdCallBack doNoUserReward, AdCallBack doNoRewardVideoAd) {
        // The stored callbacks replace earlier ones and stay until the next show. The Do methods
        // below fire whichever ones are current.
        this.doUserReward = doUserReward;
        this.doNoUserReward = doNoUserReward;
        this.doNoRewardVideoAd = doNoRewardVideoAd;
        mJo.Call("ShowRewardVideoAd");
    }

    //插屏广告显示
    public void ShowInteractionAd() {
        mJo.Call("ShowInteractionAd");
    }

    //全屏视频
    public void ShowFullScreenAd() {
        mJo.Call("ShowFullScreenVideoAd");
    }

    /// <summary>
    /// 停止Banner
    /// </summary>
    public void StopBanner() {
        mJo.Call("StopBanner");
    }

    /// <summary>
    /// Each Do method fires its stored callback if one is set and does nothing otherwise. None of
    /// them clears the callbacks, so a repeated call fires again.
    /// </summary>
    public void DoRewardVerify() {
        doUserReward?.Invoke();
    }
    public void DoNotRewardVerify() {
        doNoUserReward?.Invoke();
    }

    public void DoNoRewardVideoAd() {
        doNoRewardVideoAd?.Invoke();
    }

}
