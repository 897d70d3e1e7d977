/*
 * Startup object that survives scene loads. Awake adds ShareSDK and hands it to the login manager,
 * then initializes ads and preloads a rewarded video and an interstitial. Start and OnDestroy open
 * and close the TalkingData session.
 */
using UnityEngine;
using cn.sharesdk.unity3d;
using Services;

public class ManagerCenter : MonoBehaviour
{
    public enum ReleaseChannel
    {
        SelteTix,
        AppStore,   // app store
        GooglePlay, // google play
        TapTap      // taptap
    };

    public ReleaseChannel releaseChannel = ReleaseChannel.SelteTix;

    public static ShareSDK shareSdk{ get; private set;}

    private void Awake()
    {
        shareSdk = gameObject.AddComponent<ShareSDK>();
        LoginAndShareManager.Instance().setShareSdk(shareSdk);

        Object.DontDestroyOnLoad(gameObject);

        GoogleMobileAdsManager.Instance.InitAdData();
        GoogleMobileAdsManager.Instance.RequestRewardBasedVideo();
        GoogleMobileAdsManager.Instance.RequestInterstitial();
    }

    private void Start()
    {
        // Concatenating the enum with an empty string sends its name, such as "GooglePlay", as the
        // channel.
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", releaseChannel + "");
    }

    private void OnDestroy()
    {
        TalkingDataGA.OnEnd();
    }
}
