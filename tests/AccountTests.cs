/*
 * Checks the account side of the game against an AccountServer: the catalogue and its retry,
 * platform sign-ins, the cached profile, purchases and refusals, the order of owned items, logout,
 * level boundaries, the game module's rank and flags, and the skin picture. Tests drive the scene
 * through GameTest's helpers and read results from the modules' Instance members, PlayerPrefs and
 * ModuleSignal listeners. Each listener is added before the step it watches, since a signal
 * dispatched earlier reaches no listener added later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using AssemblyCSharp.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    [Fact]
    public void StartLoadsTheCatalogueIntoItsCategoriesAndTheShop()
    {
        Assert.Equal(new[] { 1, 2, 3, 67, 69, 70 }, ShopModule.Instance.GetCategoryList("Spinner").Select(i => i.id));
        Assert.Equal(new[] { 11, 12 }, ShopModule.Instance.GetCategoryList("Reward").Select(i => i.id));
        Run("click Shop");
        Assert.Equal(12, Find("SkinList").transform.childCount);
        // Without a sign-in only the default item 1 is owned.
        Assert.Equal(new[] { 1 }, Mine());
    }

    [Fact]
    public void AFailedCatalogueLoadIsRetriedUntilTheServerIsUp()
    {
        using (var late = new AccountServer())
        {
            Start(late.Url);
            // Twenty frames pass while the server is down; once it is started, the game must reach
            // it again on its own.
            Run("frames 20");
            Assert.Null(ShopModule.Instance.GetItem(1));
            late.Start();
            Until(() => ShopModule.Instance.GetItem(1) != null, 400);
        }
    }

    [Fact]
    public void EachPlatformSignsInAndOnlyAFirstSignInAnnouncesItsReward()
    {
        using (AccountServer fresh = new AccountServer().Start())
        {
            Start(fresh.Url);
            var rewards = new List<string>();
            var logins = new List<bool>();
            ModuleSignal.ObtainItemEvent.AddListener((item, channel) => rewards.Add(item.name + " " + channel));
            ModuleSignal.LoginStatusChanged.AddListener(logins.Add);
            Until(() => ShopModule.Instance.GetItem(1) != null);
            Assert.Null(Find("CoinView"));
            // Google comes twice: all six sign-ins report success, but only the five first ones
            // announce the Star reward.
            foreach (string platform in new[] { "Google", "Facebook", "SinaWeibo", "QQ", "WeChat", "Google" })
            {
                int before = logins.Count;
                Run("click Login" + platform);
                Until(() => logins.Count > before);
            }
            Assert.Equal(Enumerable.Repeat("Star LoginReward", 5), rewards);
            Assert.All(logins, Assert.True);
            Assert.Equal("google player", UserModule.Instance.GetName());
            Assert.Contains(UserModule.Instance.GetUserKey(), PlayerPrefs.GetString(UserModule.LOCAL_USER_INFO));
            Assert.Equal("200", Text("CoinText"));
        }
    }

    [Fact]
    public void ACachedProfileSignsInAtStartAndIsThenRefreshedFromTheServer()
    {
        SignIn();
        string cached = PlayerPrefs.GetString(UserModule.LOCAL_USER_INFO);
        // Lowers the cached coins from 200 to 5 so the two updates can be told apart: 5 from the
        // cache at start, then 200 from the server.
        PlayerPrefs.SetString(UserModule.LOCAL_USER_INFO, cached.Replace("\"coins\":200", "\"coins\":5"));
        Start(Server.Url);
        var coins = new List<int>();
        ModuleSignal.UserInfoUpdate.AddListener(user => coins.Add(user.coins));
        Until(() => coins.Count == 2);
        Assert.Equal(new[] { 5, 200 }, coins);
        Assert.True(UserModule.Instance.IsLogin);
        Assert.Equal("200", Text("CoinText"));
    }

    [Fact]
    public void BuyingSpendsTheCoinsAndOwnsTheItem()
    {
        SignIn();
        var updates = new List<int[]>();
        ModuleSignal.MineItemsUpdate.AddListener(items => updates.Add(items.Select(i => i.id).ToArray()));
        // A null result means success: item 2 costs 100 of the 200 coins and is listed after the
        // default 1 and the licence 11.
        Assert.Null(Buy(2));
        Assert.Equal(100, UserModule.Instance.GetCoins());
        Assert.True(ShopModule.Instance.IsOwner(2));
        Assert.Equal(new[] { 1, 11, 2 }, updates.Last());
    }

    [Fact]
    public void ARefusedPurchaseReachesTheCallbackAndChangesNothing()
    {
        // Refused in turn: no user before SignIn, an unknown id, item 3 costing more than the 200
        // coins, the Reward item 12, and item 2 bought twice.
        Assert.Equal("unknown user", Buy(2).Message);
        SignIn();
        Assert.Equal("item id not found, 999", Buy(999).Message);
        Assert.Equal("not enough coins", Buy(3).Message);
        Assert.Equal("item not for sale", Buy(12).Message);
        Assert.Null(Buy(2));
        Assert.Equal("item already owned", Buy(2).Message);
        bool done = false;
        // A server refresh shows the refusals changed nothing there either.
        UserModule.Instance.GetUser((err, user) => done = true);
        Until(() => done);
        Assert.Equal(100, UserModule.Instance.GetCoins());
        Assert.Equal(new[] { 1, 11, 2 }, Mine());
    }

    [Fact]
    public void OwnedItemsAreTheDefaultThenLicencesThenLocalGrantsAndALicenceReplacesItsGrant()
    {
        // Local grants follow the default in call order; the licence 11 goes after the default,
        // and buying 69 moves it ahead of the local 7.
        UserModule.Instance.BuyItem(7);
        UserModule.Instance.BuyItem(69);
        Assert.Equal(new[] { 1, 7, 69 }, Mine());
        SignIn();
        Assert.Equal(new[] { 1, 11, 7, 69 }, Mine());
        Assert.Null(Buy(69));
        Assert.Equal(new[] { 1, 11, 69, 7 }, Mine());
    }

    [Fact]
    public void LoggingOutSignsOutDeletesTheCacheAndKeepsOnlyTheDefaultAndLocalItems()
    {
        UserModule.Instance.BuyItem(7);
        SignIn();
        var logins = new List<bool>();
        ModuleSignal.LoginStatusChanged.AddListener(logins.Add);
        Run("click Logout");
        Assert.Equal(new[] { false }, logins);
        Assert.False(UserModule.Instance.IsLogin);
        Assert.Equal("", PlayerPrefs.GetString(UserModule.LOCAL_USER_INFO));
        Assert.Equal(new[] { 1, 7 }, Mine());
        Assert.Null(Find("CoinView"));
        // A rebuilt scene shows the coin view again after a new sign-in.
        Host.Clear();
        Scene.Build();
        SignIn();
        Assert.NotNull(Find("CoinView"));
    }

    [Fact]
    public void TheLevelSetsTheExperienceBoundaries()
    {
        // Level 3 spans 400 to 900: 500 experience is required, and 650 is 250 into it; signed
        // out, the span is 0 to 100.
        UserModule.Instance.UpdateUserInfo(new User { level = 3, experience = 650 });
        Assert.Equal(400, UserModule.Instance.CurrentLevelBoundary);
        Assert.Equal(900, UserModule.Instance.NextLevelBoundary);
        Assert.Equal(500, UserModule.Instance.RequireExperience);
        Assert.Equal(250, UserModule.Instance.ProgressExperience);
        SignIn();
        Run("click Logout");
        Assert.Equal((0, 100, 100), (UserModule.Instance.CurrentLevelBoundary, UserModule.Instance.NextLevelBoundary, UserModule.Instance.RequireExperience));
    }

    [Fact]
    public void TheGameKeepsTheUidAndTheBestRankAndTheFlagsStayInPlayerPrefs()
    {
        Assert.Equal(0u, GameModule.Instance.GetUid());
        // Ranks 5, 3 and 6 arrive for uid 7; the best kept is the lowest, 3, not the last.
        Run("click Play", "player 7 5 1 0 0", "player 7 3 1 0 0", "player 7 6 1 0 0");
        Assert.Equal(7u, GameModule.Instance.GetUid());
        Assert.Equal(3u, GameModule.Instance.GetBestRank());
        GameModule.Instance.RestoreBGMusic(1);
        GameModule.Instance.RestoreFirstTime(2);
        Assert.Equal((1, 2, 0), (GameModule.Instance.GetBGMusic(), GameModule.Instance.GetFirstTime(), GameModule.Instance.GetFirstTimeInShop()));
        Assert.Equal(2, PlayerPrefs.GetInt(GameModule.LOCAL_PLAYER_FIRST));
    }

    [Fact]
    public void TheSelectedSkinPictureFollowsTheCurrentItem()
    {
        Assert.Equal("items-t1", Sprite("SelectedSkin"));
        UserModule.Instance.CurrentItemId = 2;
        Run("frames 1");
        Assert.Equal("items-t2", Sprite("SelectedSkin"));
        // Item 12 shows items-t1, item 1's picture; each change appears only after a frame has
        // run.
        UserModule.Instance.CurrentItemId = 12;
        Run("frames 1");
        Assert.Equal("items-t1", Sprite("SelectedSkin"));
    }
}
