/*
 * Holds one lazily made instance and the ShareSDK component given to setShareSdk, which must be
 * set before OnShare or OnLogin is called. OnLogin asks ShareSDK to authorize the platform, and
 * its callback passes the token to the UserModule sign-in for that platform.
 */
using AssemblyCSharp;
using cn.sharesdk.unity3d;

namespace Services
{
    /// <summary>
    /// Signs in and shares through ShareSDK, which ManagerCenter adds at start.
    /// </summary>
    public class LoginAndShareManager
    {
        private static LoginAndShareManager _instance;
        private ShareSDK shareSdk;

        public static LoginAndShareManager Instance()
        {
            return _instance ?? (_instance = new LoginAndShareManager());
        }

        public void setShareSdk(ShareSDK sdk)
        {
            shareSdk = sdk;
        }

        public void OnShare(string platformType)
        {
            // The same fixed text is shared on every platform.
            shareSdk.ShareContent(platformType, "一起来玩吧！https://www.taptap.com/app/APP_ID");
        }

        public void OnLogin(string platformType)
        {
            shareSdk.Authorize(platformType, delegate(string token) {
                // The cases must match the names the menu buttons pass (Google, Facebook,
                // SinaWeibo, QQ, WeChat); any other name authorizes but signs nobody in.
                switch (platformType)
                {
                    case "Google":
                        UserModule.Instance.GoogleLogin(token);
                        break;
                    case "Facebook":
                        UserModule.Instance.FacebookLogin(token);
                        break;
                    case "SinaWeibo":
                        UserModule.Instance.WeiboLogin(token);
                        break;
                    case "QQ":
                        UserModule.Instance.QQLogin(token);
                        break;
                    case "WeChat":
                        UserModule.Instance.Wechat(token);
                        break;
                }
            });
        }
    }
}
