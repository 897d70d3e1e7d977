/*
 * Drives the menu, shop, skin code, recommendation, share and death screens with clicks, typed
 * text and game events. Each test then checks the resulting objects, texts and sprites, along with
 * the lines the program logs and what the user, shop and game modules report. Several tests sign
 * in first, which makes shop buttons reflect ownership and sends purchases to the shared account
 * server.
 */
using AssemblyCSharp;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    /// <summary>
    /// The error text expected for both an empty and a wrong skin code.
    /// </summary>
    const string WrongCode = "获取码错误，请关注微信公众号！";

    [Fact]
    public void StartUpPreparesSharingAdsAndAnalyticsAndClosingEndsTheSession()
    {
        // Start-up must attach the sharing component, start ads and analytics, and report the
        // unfilled ad units; clearing the host must end the analytics session.
        Assert.NotNull(GameObject.Find("ManagerCenter").GetComponent<ShareSDK>());
        Assert.Contains("Ads: initialize YOUR_ADMOB_APP_ID", log.ToString());
        Assert.Contains("Ads: rewarded video YOUR_REWARD_BASED_VIDEO_UNIT_ID not filled", log.ToString());
        Assert.Contains("Ads: interstitial YOUR_INTERSTITIAL_UNIT_ID not filled", log.ToString());
        Assert.Contains("TalkingData: session start, channel SelteTix", log.ToString());
        Host.Clear();
        Assert.Contains("TalkingData: session end", log.ToString());
    }

    [Fact]
    public void SignedOutACoinItemAsksToLogInForThreeSeconds()
    {
        // Signed out, a coin item's button shows the log-in sprite, and clicking it shows a
        // message that is gone after 160 frames.
        Run("click Shop");
        Assert.Equal("logintobuy", Sprite("Item2/Buy"));
        Run("click Item2/Buy");
        Assert.Equal("购买前请先登录", Text("ErrorMessage(Clone)/Message"));
        Run("frames 160");
        Assert.Null(Find("ErrorMessage(Clone)"));
    }

    [Fact]
    public void EachKindOfItemGetsItsButton()
    {
        // Signed in, the shop shows item 1 checked as current, item 2 priced at 100 coins, item 7
        // to follow, item 11 owned and usable with its lock hidden, and item 12 locked with its
        // button disabled.
        SignIn();
        Run("click Shop");
        Assert.Equal("ic_item_checked", Sprite("Item1/Buy"));
        Assert.Equal("bg_itemcase_checked", Sprite("Item1"));
        Assert.Equal(("coin_cost", "100"), (Sprite("Item2/Buy"), Text("Item2/Buy/Cost")));
        Assert.Equal("follow", Sprite("Item7/Buy"));
        Assert.Equal("use", Sprite("Item11/Buy"));
        Assert.False(Find("Item11/Lock").GetComponent<Image>().enabled);
        Assert.Equal("unlock", Sprite("Item12/Buy"));
        Assert.False(Find("Item12/Buy").GetComponent<Button>().enabled);
        Assert.True(Find("Item12/Lock").GetComponent<Image>().enabled);
    }

    [Fact]
    public void BuyingInTheShopShowsLoadingThenTheItemIsUsedAndChecked()
    {
        SignIn();
        // The loading overlay appears at once and leaves when the purchase finishes; the coin text
        // then reads 100 and item 2 switches to use.
        Run("click Shop", "click Item2/Buy");
        Assert.NotNull(Find("Loading(Clone)"));
        Until(() => Find("Loading(Clone)") == null);
        Assert.Equal("100", Text("CoinText"));
        Assert.Equal("use", Sprite("Item2/Buy"));
        // Using item 2 makes it current and moves the check mark off item 1, which switches to
        // use.
        Run("click Item2/Buy");
        Assert.Equal(2, UserModule.Instance.CurrentItemId);
        Assert.Equal("ic_item_checked", Sprite("Item2/Buy"));
        Assert.Equal("use", Sprite("Item1/Buy"));
    }

    [Fact]
    public void ARefusedPurchaseInTheShopShowsItsMessage()
    {
        SignIn();
        // The refusal text comes from the server reply, and the loading overlay must already be
        // gone.
        Run("click Shop", "click Item3/Buy");
        Until(() => Find("ErrorMessage(Clone)") != null);
        Assert.Equal("not enough coins", Text("ErrorMessage(Clone)/Message"));
        Assert.Null(Find("Loading(Clone)"));
    }

    [Fact]
    public void AnSnsItemOpensTheStorePageAndBecomesOwned()
    {
        SignIn();
        // Clicking a follow item opens the store page and marks the item owned.
        Run("click Shop", "click Item7/Buy");
        Assert.Contains("OpenURL https://www.taptap.com/app/APP_ID", log.ToString());
        Assert.Equal("use", Sprite("Item7/Buy"));
    }

    [Fact]
    public void AFirstSignInOpensTheObtainItemDialog()
    {
        // The dialog appears one frame after the first sign-in; the second SignIn uses a fresh id,
        // and Close must leave no dialog.
        SignIn();
        Run("frames 1");
        Assert.NotNull(Find("SkinShop/ObtainItemDialog(Clone)"));
        Run("click ChooseMySkin");
        Assert.NotNull(Find("ShopPanel"));
        Assert.Null(Find("ObtainItemDialog(Clone)"));
        SignIn();
        Run("click Close");
        Assert.Null(Find("ObtainItemDialog(Clone)"));
    }

    [Fact]
    public void AnEmptyOrWrongSkinCodeShowsTheErrorAndCloseHidesThePanel()
    {
        // Clicking with the code field empty gives the wrong-code message, which is gone after 55
        // frames; the code 1234 gives the same message.
        Run("click GetSkin", "click GetSkinByCode");
        Assert.Equal(WrongCode, Text("ErrorMessage(Clone)/Message"));
        Run("frames 55");
        Assert.Null(Find("ErrorMessage(Clone)"));
        Run("type Code 1234", "click GetSkinByCode");
        Assert.Equal(WrongCode, Text("ErrorMessage(Clone)/Message"));
        Run("click CloseGetSkin");
        Assert.Null(Find("GetSkinPanel"));
    }

    [Fact]
    public void DeathShowsTheRunAndItsRewards()
    {
        // The second player event replaces the first, so the screen shows its rank 3, 130 dots and
        // 5 kills; the death values 50, 20 and 11 show as +50 XP, +20 coins and the skin sprite
        // for item 11, with level-up shown.
        Run("click Play", "tick 1300", "player 7 5 120 4 100", "player 7 3 130 5 100", "death 50 1 20 11");
        Assert.Null(Find("InGame"));
        Assert.Equal(new[] { "3", "130", "5", "01:00" }, new[] { Text("Ranking"), Text("MaxDots"), Text("Kills"), Text("TimeAlive") });
        Assert.Equal(("+50", "+20"), (Text("XpNumber"), Text("CoinsNumber")));
        Assert.NotNull(Find("LevelUp"));
        Assert.Equal(("bg_update", "items-t11"), (Sprite("Info"), Sprite("SkinImage")));
    }

    [Fact]
    public void RewardsWithoutLevelCoinsOrItemHideThemAndAnHourShowsHours()
    {
        // A death event with no coins and no item hides those rows and the level-up, and with tick
        // 80000 the time reads 01:06.
        Run("click Play", "tick 80000", "player 7 1 1 0 0", "death 10 0 0");
        Assert.Equal("01:06", Text("TimeAlive"));
        Assert.Equal("bg_wawo", Sprite("Info"));
        Assert.NotNull(Find("Xp"));
        Assert.Null(Find("LevelUp"));
        Assert.Null(Find("Coins"));
        Assert.Null(Find("SkinOut"));
    }

    [Fact]
    public void RespawnGoesBackIntoTheGameAndOnlyTheFirstCancelRecommends()
    {
        // Respawn returns to the game and hides the death screen; the first cancel opens the menu
        // with the recommendation and sets the first-time flag to 1, and a later cancel does not
        // show it.
        Run("click Play", "player 7 1 1 0 0", "death 0 0 0", "click Respawn");
        Assert.NotNull(Find("InGame"));
        Assert.Null(Find("DeathScreen"));
        Run("death 0 0 0", "click CancelRespawn");
        Assert.NotNull(Find("Menu"));
        Assert.NotNull(Find("Recommend"));
        Assert.Equal(1, GameModule.Instance.GetFirstTimeInShop());
        Run("click CloseRecommend", "click Play", "player 7 1 1 0 0", "death 0 0 0", "click CancelRespawn");
        Assert.Null(Find("Recommend"));
    }

    [Fact]
    public void TheRecommendationGetsItem69OrOpensTheSkinCodePanel()
    {
        // Opened directly from the main camera's controller with no game played; getting the
        // recommended item opens the store page and grants item 69.
        Camera.main.GetComponent<GameMainController>().ShowRecommendPanel();
        Run("click GetRecommended");
        Assert.Contains("OpenURL https://www.taptap.com/app/APP_ID", log.ToString());
        Assert.True(ShopModule.Instance.IsOwner(69));
        Run("click EnterSkinCode");
        Assert.NotNull(Find("GetSkinPanel"));
        Run("click CloseRecommend");
        Assert.Null(Find("Recommend"));
    }

    [Fact]
    public void AShareChannelSharesThroughShareSdkAndNoChannelHidesThem()
    {
        // Picking the QQ channel logs a share to QQ; CloseShare and HideShare each remove the
        // channel list.
        Run("click Play", "player 7 1 1 0 0", "death 0 0 0", "click Share", "click ShareQQ");
        Assert.Contains("ShareSDK: share to QQ", log.ToString());
        Run("click CloseShare");
        Assert.Null(Find("ShareChannels"));
        Run("click Share", "click HideShare");
        Assert.Null(Find("ShareChannels"));
    }

    [Fact]
    public void QuitLeavesTheGameAndThePanelsShowAndHide()
    {
        // Quit clears the current game and returns to the menu; the redeem panel opens and closes,
        // and CloseNotice removes the notice.
        Run("click Play", "click Quit");
        Assert.Null(Next.Game.Game.currentGame);
        Assert.NotNull(Find("Menu"));
        Assert.Null(Find("RedeemPanel"));
        Run("click Redeem");
        Assert.NotNull(Find("RedeemPanel"));
        Run("click CloseRedeem", "click CloseNotice");
        Assert.Null(Find("RedeemPanel"));
        Assert.Null(Find("Notice"));
    }
}
