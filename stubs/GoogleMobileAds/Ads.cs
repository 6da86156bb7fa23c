// Stand-in for the Google Mobile Ads plug-in types that src/GoogleMobileAds lacks: ads are filled when ADS_FILL is
// "google"; a rewarded video that is shown raises its events and must be loaded again.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd { }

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

    static class Fill
    {
        public static bool Google
        {
            get { return Environment.GetEnvironmentVariable("ADS_FILL") == "google"; }
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = Fill.Google;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Engine.Write("ad", "google interstitial");
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>
        /// Loading ends before LoadAd returns, with its event already raised; the plug-in loads
        /// over the network and reports later.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = Fill.Google;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// All four events are raised in order inside Show; the plug-in raises them as the ad plays
        /// and closes.
        /// </summary>
        public void Show()
        {
            loaded = false;
            Engine.Write("ad", "google rewarded video");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Amount = 1, Type = "try" });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
