// Plain stand-ins of the game's service plugins: ShareSDK (sign-in and share), TalkingData
// (analytics), the web view and the Google Mobile Ads plugin. No service is behind them: each says
// what it was asked to do, and an ad is never filled.
using System;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public class ShareSDK : MonoBehaviour
    {
        /// <summary>Answers a token that stays the same for one platform on this machine.</summary>
        public void Authorize(string platform, Action<string> onToken)
        {
            Debug.Log("ShareSDK: authorize " + platform);
            onToken(platform + "-" + Environment.UserName);
        }

        public void ShareContent(string platform, string text)
        {
            Debug.Log("ShareSDK: share to " + platform + ": " + text);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest { }

    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Ads: initialize " + appId);
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public void LoadAd(AdRequest request, string adUnitId) => Debug.Log("Ads: rewarded video " + adUnitId + " not filled");
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Debug.Log("Ads: interstitial " + adUnitId + " not filled");
    }
}

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId) => Debug.Log("TalkingData: session start, channel " + channelId);
    public static void OnEnd() => Debug.Log("TalkingData: session end");
}

public class WebView : MonoBehaviour { }
