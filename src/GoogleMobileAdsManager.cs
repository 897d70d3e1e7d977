/*
 * Holds one lazily made instance with the app and ad unit ids; InitAdData starts the SDK with the
 * app id, and each request method loads a fresh AdRequest for its unit.
 */
using GoogleMobileAds.Api;

/// <summary>
/// Prepares the ads through the Google Mobile Ads plugin.
/// </summary>
public class GoogleMobileAdsManager
{
    private static GoogleMobileAdsManager _instance;

    public string appId = "YOUR_ADMOB_APP_ID";
    public string rewardBasedVideoUnitId = "YOUR_REWARD_BASED_VIDEO_UNIT_ID";
    public string interstitialUnitId = "YOUR_INTERSTITIAL_UNIT_ID";

    public static GoogleMobileAdsManager Instance
    {
        get { return _instance ?? (_instance = new GoogleMobileAdsManager()); }
    }

    public void InitAdData()
    {
        MobileAds.Initialize(appId);
    }

    public void RequestRewardBasedVideo()
    {
        // The reward video ad is the plugin's shared instance.
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest(), rewardBasedVideoUnitId);
    }

    public void RequestInterstitial()
    {
        new InterstitialAd(interstitialUnitId).LoadAd(new AdRequest());
    }
}
