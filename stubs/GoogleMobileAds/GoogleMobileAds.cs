// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, rewarded video): no ads here; a load succeeds (fails offline) and a show rewards and closes, each on a later frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Player.Log("MobileAds: Initialize " + appId); }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded;
        string unitId;

        RewardBasedVideoAd() { }

        // Not SDK API: Player.Reset drops the handlers of the world it clears.
        public static void PlayerReset()
        {
            instance.OnAdLoaded = null; instance.OnAdFailedToLoad = null; instance.OnAdRewarded = null; instance.OnAdClosed = null;
            instance.loaded = false;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            unitId = adUnitId;
            Player.Log("MobileAds: LoadAd " + adUnitId);
            Player.Later(1, () =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Player.Log("MobileAds: Show " + unitId);
            Player.Later(1, () => { if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "Reward", Amount = 1 }); });
            Player.Later(2, () => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
        }
    }
}
