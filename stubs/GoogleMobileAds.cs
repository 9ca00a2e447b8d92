// Stand-in for the AdMob plugin (GoogleMobileAds.Api) that AdmobController builds against: an ad
// service with no fill, so every load raises OnAdFailedToLoad and IsLoaded() stays false.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class Reward : EventArgs
    {
        public string Type;
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message = "No fill";
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // The failure is raised at once, inside LoadAd and before it returns; the real plugin
            // reports a load's outcome later, once the request completes.
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Destroy()
        {
            OnAdLoaded = OnAdOpening = OnAdClosed = null;
            OnAdFailedToLoad = null;
        }

        public void Show()
        {
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication, OnAdCompleted;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }
    }
}
