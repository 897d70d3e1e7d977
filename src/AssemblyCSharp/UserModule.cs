/*
 * Tracks the signed-in user. Init restores a cached user from PlayerPrefs JSON, marks the session
 * logged in and then refreshes it from the server. Provider logins, purchases and logout all end
 * in UpdateUserInfo. That method sets Me, recomputes the level-experience bounds, dispatches
 * UserInfoUpdate so ShopModule rebuilds owned items, and persists the user. Me starts as an empty
 * placeholder user rather than null.
 */
using UnityEngine;
using System;
using UniRx;
using AssemblyCSharp.Api;

namespace AssemblyCSharp
{
    public class UserModule {
        public static readonly string LOCAL_USER_INFO= "local_user_info";
        /// <summary>
        /// ShopModule puts this item first in every owned list.
        /// </summary>
        public static readonly int DEFAULT_ITEM_ID = 1;

        /// <summary>
        /// The placeholder user is kept so Logout can install it again.
        /// </summary>
        private static User EmptyUser;
        private static UserModule _instance;
        
        private UserModule()
        {
            EmptyUser = new User();
            EmptyUser.name = string.Empty;
            Me = EmptyUser;
            IsLogin = false;
            CurrentItemId = DEFAULT_ITEM_ID;
        }
        /// <summary>
        /// These four are set only by CalculateExperience. The constructor does not call it, so
        /// they stay 0 until the first UpdateUserInfo.
        /// </summary>
        public int ProgressExperience {
            get; private set;
        }
        public int RequireExperience {
            get; private set;
        }
        public int CurrentLevelBoundary {
            get; private set;
        }
        public int NextLevelBoundary {
            get; private set;
        }
        public int CurrentItemId {
            get; set;
        }
        public User Me {
            get; private set;
        }
        public bool IsLogin {
            get; private set;
        }

        public static UserModule Instance {
            get {
                return _instance ?? (_instance = new UserModule());
            }
        }

        public void Init () {
            RestoreUserInfo();
        }

        private void RestoreUserInfo(){
            string lui = PlayerPrefs.GetString(LOCAL_USER_INFO);
            if(lui == null || lui.Length == 0){
                return;
            }
            // The JSON is parsed off the main thread, then handled on the main thread because
            // UpdateUserInfo writes PlayerPrefs and fires signals. A restored user counts as
            // logged in before the server refresh from GetUser completes.
            Observable.Start(() => fastJSON.JSON.ToObject<User>(lui)).ObserveOnMainThread().Subscribe((User user) =>{
                if(user == null){
                    Debug.LogWarning("local user info failed");
                    return;
                }
                Debug.Log("restore user info" + user.name);
                UpdateUserInfo(user);
                OnLogin();
                GetUser();
            });
        }

        private void StoreUserInfo(User user){
            // Passing null deletes the cached user; Logout relies on this.
            if(user == null){
                PlayerPrefs.DeleteKey(LOCAL_USER_INFO);
                return;
            }
            string lui = fastJSON.JSON.ToJSON(user);
            PlayerPrefs.SetString(LOCAL_USER_INFO,lui);
        }

        public int GetLevel () {
            // These null checks only apply if UpdateUserInfo was given a null user, because Me
            // starts as the placeholder.
            if(Me == null){
                return 0;
            }
            return Me.level;
        }

        public int GetCoins () {
            if(Me == null){
                return 0;
            }
            return Me.coins;
        }

        public string GetName () {
            if(Me == null){
                return string.Empty;
            }
            return Me.name;
        }

        public string GetUserKey () {
            if(Me == null){
                return null;
            }
            return Me.key;
        }

        /// <summary>
        /// Me must be set before CalculateExperience reads it. Listeners see the new user before it
        /// is written to PlayerPrefs.
        /// </summary>
        public void UpdateUserInfo(User user){
            Me = user;
            CalculateExperience();
            ModuleSignal.UserInfoUpdate.Dispatch(user);
            StoreUserInfo(user);
        }

        /// <summary>
        /// The bounds grow with the square of the level. At level 3 the current boundary is 20² =
        /// 400 and the next is 30² = 900, so RequireExperience is 500; with 650 experience,
        /// ProgressExperience is 250. With no user the values match level 1 with no progress.
        /// </summary>
        void CalculateExperience () {
            if(Me == null){
                CurrentLevelBoundary = 0;
                NextLevelBoundary = 0;
                ProgressExperience = 0;
                RequireExperience = 100;
                return;
            }
            // The placeholder user has level 0 and counts as level 1.
            int level = Math.Max(Me.level, 1);
            CurrentLevelBoundary = (int) Mathf.Pow((level - 1) * 10, 2);
            NextLevelBoundary = (int) Mathf.Pow(level * 10, 2);
            ProgressExperience = Me.experience - CurrentLevelBoundary;
            RequireExperience = NextLevelBoundary - CurrentLevelBoundary;
        }

        /// <summary>
        /// Sends the stored key. On success the user is updated first, and then cb receives a null
        /// error with the new user.
        /// </summary>
        public void GetUser(ApiCallback<User> cb = null){
            Apis.GetUser(GetUserKey(),delegate(Exception err, RespUser data){
                if(err != null){
                    Debug.LogError("Get User info failed");
                    cb?.Invoke(err,null);
                    return;
                }
                if(data.status != Status.success.ToString()){
                    Debug.LogError(data.message);
                    cb?.Invoke(new Exception("Get User info failed"),null);
                    return;
                }
                UpdateUserInfo(data.user);
                if(cb != null){
                    cb(err,data.user);
                }
                return;
            });
        }

        public void BuyItem(int itemId,ApiCallback<Item> cb = null){
            // The id must be in the loaded catalogue before any request is sent.
            Item item = ShopModule.Instance.GetItem(itemId);
            if(item == null){
                Debug.LogError(" item id not found, "+ itemId);
                cb?.Invoke(new Exception("item id not found, "+ itemId),null);
                return;
            }
            // Ids that ShopModule accepts as local items show as owned before the server answers,
            // and the failure paths below leave them there.
            ShopModule.Instance.AddLocalSnsItem(itemId);
            Apis.PostUserBuy(GetUserKey(),itemId,delegate(Exception err, RespUser data){
                if(err != null){
                    Debug.Log("buy item failed");
                    // The failure callbacks still pass the item, so callers can tell which
                    // purchase failed.
                    cb?.Invoke(err,item);
                    return;
                }
                if(data.status != Status.success.ToString()){
                    Debug.Log(data.message);
                    cb?.Invoke(new Exception(data.message),item);
                    return;
                }
                UpdateUserInfo(data.user);
                cb?.Invoke(null,item);
                return;
            });
        }

        /// <summary>
        /// Nothing happens unless the user is logged in.
        /// </summary>
        public void Logout(){
            if(!IsLogin){
                Debug.LogWarning("call logout when is logout");
                return;
            }
            // UpdateUserInfo stores the placeholder, so StoreUserInfo(null) has to come after it.
            // Otherwise the placeholder would stay cached, and RestoreUserInfo would log it in on
            // the next launch.
            UpdateUserInfo(EmptyUser);
            IsLogin = false;
            StoreUserInfo(null);
            ModuleSignal.LoginStatusChanged.Dispatch(false);
        }

        /// <summary>
        /// On a first login the reward event fires before UserInfoUpdate. OnLogin runs after Me is
        /// set, so LoginStatusChanged listeners see the new user.
        /// </summary>
        void AuthByProvider(string provider,string token,ApiCallback<User> cb = null){
            Apis.AuthByProvider(provider,token,delegate(Exception err, RespAuth data){
                if(err != null){
                    Debug.Log("auth failed,"+provider);
                    cb?.Invoke(err,null);
                    return;
                }
                if(data.status != Status.success.ToString()){
                    Debug.Log(data.message);
                    cb?.Invoke(new Exception(data.message),null);
                    return;
                }
                if(data.firstLogin){
                    NotifyAuthReward(data.user);
                }
                UpdateUserInfo(data.user);
                OnLogin();
                cb?.Invoke(null,data.user);
                
            });
        }

        /// <summary>
        /// Each login wrapper only forwards its token with the matching provider constant.
        /// </summary>
        public void GoogleLogin(string token,ApiCallback<User> cb = null){
            AuthByProvider(Apis.PROVIDER_GOOGLE,token,cb);
        }

        public void FacebookLogin(string token,ApiCallback<User> cb = null){
            AuthByProvider(Apis.PROVIDER_FACEBOOK,token,cb);
        }

        public void WeiboLogin(string token,ApiCallback<User> cb = null){
            AuthByProvider(Apis.PROVIDER_SINA_WEIBO,token,cb);
        }

        public void QQLogin(string token,ApiCallback<User> cb = null){
            AuthByProvider(Apis.PROVIDER_QQ,token,cb);
        }

        public void Wechat(string token,ApiCallback<User> cb = null){
            AuthByProvider(Apis.PROVIDER_WECHAT,token,cb);
        }

        void OnLogin(){
            IsLogin = true;
            ModuleSignal.LoginStatusChanged.Dispatch(true);
        }
        
        /// <summary>
        /// The first license is taken as the reward. If the catalogue lacks it, a bare Item
        /// carrying only the id is dispatched.
        /// </summary>
        void NotifyAuthReward(User user){
            if(user.licenses == null || user.licenses.Count == 0){
                Debug.LogError("empty item error");
                return;
            }
            int itemId = user.licenses[0].item_id;
            Item item = ShopModule.Instance.GetItem(itemId);
            if(item == null){
                Debug.LogError("login reward item not found");
                item = new Item();
                item.id = itemId;
            }
            ModuleSignal.ObtainItemEvent.Dispatch(item,ItemObtainChannel.LoginReward);
        }

    }

}
