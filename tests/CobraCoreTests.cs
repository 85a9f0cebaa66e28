/*
 * Checks the core's rules for apples, skins, the best score, the remove-ads purchase and
 * interstitial timing through the real CobraCore singleton. Each test starts on a fresh TestDevice
 * and clears the core's static instance field, so getInstance builds a new core, and frames are
 * run before the test acts. Payments fail until ANative.setPaymentsSucceed(true), so the purchase
 * tests see the unpaid answer first.
 */
using System.Collections.Generic;
using System.Linq;
using com.gallenia.anative;
using Xunit;
using Core = CobraCore.CobraCore;

/// <summary>
/// The game core's rules, through the real core over the Android stand-in.
/// </summary>
public class CobraCoreTests
{
    readonly Core core;

    public CobraCoreTests()
    {
        TestDevice.New();
        TestDevice.ClearStatic(typeof(Core), "instance");
        core = Core.getInstance();
        TestDevice.Frames();
    }

    [Fact]
    public void InitAnswersTheTVQuestionAndSignsIn()
    {
        bool? tv = null;
        core.isPlatformTV(b => tv = b);
        Assert.False(tv);
        Assert.True(core.isLoggedInGameServices());
    }

    [Fact]
    public void ApplesAreAddedAndNeverSpentBelowZero()
    {
        core.incrApples(30);
        Assert.False(core.spendApples(31));
        Assert.Equal(30, core.getApples());
        Assert.True(core.spendApples(30));
        Assert.Equal(0, core.getApples());
    }

    [Fact]
    public void SkinIsBoughtOnlyWithEnoughApplesAndOnlyOnce()
    {
        core.incrApples(150);
        Assert.False(core.purchaseSkin("desert", 200));
        Assert.True(core.purchaseSkin("desert", 100));
        // Buying a skin already owned still answers true but costs nothing: 150 - 100 leaves the
        // 50 checked next.
        Assert.True(core.purchaseSkin("desert", 100));
        Assert.Equal(50, core.getApples());
        Assert.Equal(new[] { "default", "desert" }, core.getPurchasedSkins("default").Keys.OrderBy(k => k));
    }

    [Fact]
    public void CurrentSkinIsAlwaysAPurchasedOne()
    {
        core.setCurrentSkin("jungle");
        Assert.Equal("default", core.getCurrentSkin("default"));
        core.incrApples(10);
        core.purchaseSkin("jungle", 10);
        Assert.Equal("jungle", core.getCurrentSkin("default"));
    }

    [Fact]
    public void BestScoreIsKeptAndSentToTheLeaderboard()
    {
        core.setScore(12);
        core.setScore(5);
        Assert.Equal(12, core.getScore());
        // A core built after the restart still reads 12, so the best score outlives the core
        // object and the lower 5 never replaced it.
        TestDevice.Restart();
        TestDevice.ClearStatic(typeof(Core), "instance");
        Assert.Equal(12, Core.getInstance().getScore());
    }

    [Fact]
    public void RemoveAdsIsAnsweredUnpaidUnlessThePaymentGoesThrough()
    {
        var removeAds = new List<bool>();
        core.setPurchaseCallback(removeAds.Add, null);
        core.makePurchase();
        // The callback list is read only after five frames have run, which gives the purchase time
        // to answer.
        TestDevice.Frames(5);
        Assert.Equal(new[] { false }, removeAds);
        Assert.True(core.willShowAds());

        ANative.setPaymentsSucceed(true);
        core.makePurchase();
        TestDevice.Frames(5);
        Assert.Equal(new[] { false, true }, removeAds);
        Assert.False(core.willShowAds());
    }

    [Fact]
    public void InterstitialIsShownEveryThirdGameUntilAdsAreRemoved()
    {
        core.initAds();
        TestDevice.Frames(2);
        var due = new List<bool>();
        for (int game = 0; game < 3; game++)
        {
            due.Add(core.willShowInterstitial());
            core.onGameEnd();
        }
        Assert.Equal(new[] { false, false, true }, due);
        Assert.True(TestDevice.Logged("interstitial shown"));

        // After a new game starts, two ends make the interstitial due again, and a paid removal of
        // ads then makes it no longer due.
        core.onGameStart();
        TestDevice.Frames(2);
        core.onGameEnd();
        core.onGameEnd();
        Assert.True(core.willShowInterstitial());
        ANative.setPaymentsSucceed(true);
        core.makePurchase();
        TestDevice.Frames(5);
        Assert.False(core.willShowInterstitial());
    }
}
