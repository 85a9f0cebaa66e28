using System;
using System.Collections.Generic;
using System.Linq;
using com.gallenia.anative;
using com.unity3d.player;
using NativeComm.components.gamelib;
using NativeComm.components.store;
using NativeComm.storage;
using UnityEngine;
using Xunit;

/// <summary>
/// What the library does, through a core over the real Android bridge and the device stand-in.
/// </summary>
public class NativeCommTests
{
    const string LB = "leaderboard.best_score";
    const string ACH = "achievement.score_100";

    /// <summary>
    /// xUnit makes a new instance for every test, so each test starts on its own device with its
    /// own persistentDataPath.
    /// </summary>
    public NativeCommTests()
    {
        TestDevice.New();
    }

    /// <summary>
    /// Starts a core with game services requested and runs Init's frames, then checks that the
    /// automatic first sign-in worked; tests that need a signed-in player start here.
    /// </summary>
    static TestCore SignedIn()
    {
        var core = new TestCore().Init();
        Assert.True(core.isLoggedInGameServices());
        return core;
    }

    [Fact]
    public void ReplyReachesTheCallbackOnTheNextFrame()
    {
        var core = new TestCore(false);
        bool? available = null;
        core.Store.getStoreAvailability(a => available = a);
        // Still null right after the call, so the reply is not delivered synchronously; one engine
        // frame is enough to deliver it.
        Assert.Null(available);
        Engine.Frame();
        Assert.True(available);
    }

    [Fact]
    public void InitCoreReadsStoreHardwareVariantsAndGameServices()
    {
        // The device is created as a TV before the core reads its hardware, so isPlatformTV must
        // be true and isPlatformTablet false.
        TestDevice.New(tv: true);
        var core = new TestCore(false).Init();
        Assert.True(core.inited);
        Assert.True(core.isStoreAPIAvailable());
        Assert.True(core.isPlatformTV());
        Assert.False(core.isPlatformTablet());
        Assert.Equal(1, core.StoreVariant);
        Assert.Equal(1, core.GamesVariant);
        Assert.True(core.hasGameServices());
        Assert.True(core.mustShowGamesServicesLoginLogoutButtons());
        Assert.False(core.isLoggedInGameServices());
    }

    [Fact]
    public void FirstLoginSignsInOnceThenLogoutSignsOut()
    {
        var core = SignedIn();
        // The login status callback has fired exactly once, with true, after the first Init.
        Assert.Equal(new[] { true }, core.logins);
        Assert.Equal("local-player", core.getGameServicesUserProfile().id);

        core.Logout();
        // The sign-out reply needs frames to arrive before it shows up in logins.
        TestDevice.Frames(2);
        Assert.Equal(new[] { true, false }, core.logins);

        // The automatic sign-in happens once per install.
        TestDevice.Restart();
        // Restart keeps the same persistentDataPath, so this core sees the same install; it
        // reports a single false status and does not sign in again.
        core = new TestCore().Init();
        Assert.True(core.inited);
        Assert.False(core.isLoggedInGameServices());
        Assert.Equal(new[] { false }, core.logins);
    }

    [Fact]
    public void SubmittedBestScoreIsRankedFirst()
    {
        var core = SignedIn();
        core.Submit(LB, 50);
        // A lower second score must not replace the best, so the board below shows 50 at rank 1
        // and holds a single entry.
        core.Submit(LB, 30);
        Score mine = null;
        List<Score> all = null;
        core.getScores(LB, false, 0, 10, (ok, more, current, scores) => { mine = current; all = scores; });
        TestDevice.Frames(3);
        Assert.Equal(50, mine.score);
        Assert.Equal(1, mine.rank);
        Assert.Single(all);
    }

    [Fact]
    public void AchievementsLoadReportAndShow()
    {
        var core = SignedIn();
        // Achievements are already loaded after sign-in and are keyed by id; nothing has been
        // reported yet, so progress is 0.
        Assert.Equal(0, core.getAchievements()[ACH].getProgress());

        bool? reported = null;
        // The true return value comes back at once, while the outcome arrives later through the
        // callback.
        Assert.True(core.Report(ACH, 100, ok => reported = ok));
        TestDevice.Frames(2);
        Assert.True(reported);
        Assert.Equal(100, core.getAchievements()[ACH].getProgress());

        bool? shown = null;
        core.showAchievements(ok => shown = ok);
        TestDevice.Frames(2);
        Assert.True(shown);
        Assert.True(TestDevice.Logged("achievements shown"));
    }

    [Fact]
    public void FailedAchievementReportLeavesTheCacheAsItWas()
    {
        var core = SignedIn();
        // The device signs out before the report reaches it; the core hears of it only later.
        core.GameLib.logoutUser();
        bool? reported = null;
        core.Report(ACH, 100, ok => reported = ok);
        TestDevice.Frames(2);
        Assert.False(reported);
        Assert.Null(core.getAchievements());
    }

    [Fact]
    public void ProductPurchaseRestoreAndFinish()
    {
        var core = new TestCore(false).Init();
        StoreProduct product = null;
        core.ProductData(new StoreProductRequestInfo(StoreProductRequestInfo.TYPE_NON_CONSUMABLE, "product.remove_ads"), (p, error) => product = p);
        TestDevice.Frames(3);
        Assert.Equal("$1.99", product.price);

        // Payments have not been set to succeed, so this purchase fails; the device still logs
        // that the transaction was finished.
        core.buyProduct(product);
        TestDevice.Frames(2);
        Assert.Equal(new[] { "failed product.remove_ads" }, core.purchases);
        Assert.True(TestDevice.Logged("transaction finished: product.remove_ads"));

        // This restore runs before any successful purchase and adds no entry; the purchase that
        // follows succeeds, and the second restore reports it with the restored flag.
        core.Restore(new StoreProductRequestInfo[0]);
        ANative.setPaymentsSucceed(true);
        core.buyProduct(product);
        core.Restore(new StoreProductRequestInfo[0]);
        TestDevice.Frames(2);
        // Three calls were queued before the frames ran; their replies arrive in the order the
        // calls were made.
        Assert.Equal(new[] { "failed product.remove_ads", "paid product.remove_ads", "paid product.remove_ads restored" }, core.purchases);
    }

    [Fact]
    public void MissingProductsAndErrorRepliesReachTheCaller()
    {
        var core = new TestCore(false).Init();
        string oneError = null, manyError = null;
        core.ProductData(new StoreProductRequestInfo(1, "product.unknown"), (p, error) => oneError = error);
        core.ProductsData(new[] { new StoreProductRequestInfo(2, "product.unknown") }, (p, error) => manyError = error);
        TestDevice.Frames(3);
        // Asking for one product and asking for many report different error texts for the same
        // unknown id.
        Assert.Equal("Could not connect to server. Please try again later.", oneError);
        Assert.Equal("Error retrieving products. Please try again later.", manyError);
    }

    [Fact]
    public void InterstitialShowsOncePerLoad()
    {
        var core = new TestCore(false);
        var shown = new List<bool>();
        core.Ads.setIntAdShowCB(shown.Add);
        core.Ads.loadInterstitial();
        TestDevice.Frames(1);
        Assert.True(core.Ads.hasIntAd());
        // The first show uses up the loaded ad, so a second show right after it returns false
        // before any frame runs.
        Assert.True(core.Ads.showInterstitial());
        Assert.False(core.Ads.showInterstitial());
        TestDevice.Frames(1);
        // The show callback fires once, on the next frame, and afterwards no ad is loaded.
        Assert.Equal(new[] { true }, shown);
        Assert.False(core.Ads.hasIntAd());
    }

    [Fact]
    public void StoragesKeepTheirValuesAcrossRestarts()
    {
        var core = new TestCore(false);
        // set returns the storage itself, so calls chain; commit writes the values to preferences.
        core.MiscStorage().set("sound", false).set("games", 3).commit();
        core.Encrypted("progress", "secret").set("apples", 12).commit();
        // The encrypted storage saves to the PlayerPrefs key "progress" without the key name
        // "apples" appearing in plain text.
        Assert.DoesNotContain("apples", PlayerPrefs.GetString("progress"));

        TestDevice.Restart();
        core = new TestCore(false);
        Assert.False(core.MiscStorage().get("sound", true));
        Assert.Equal(3, core.MiscStorage().get("games", 0));
        Assert.Equal(12, core.Encrypted("progress", "secret").get("apples", 0));
        // With the wrong password the stored value cannot be read back, so get returns the default
        // of 0.
        Assert.Equal(0, core.Encrypted("progress", "wrong").get("apples", 0));
    }

    [Fact]
    public void CloudStorageIsLoadedBeforeInitCompletes()
    {
        var core = new TestCore();
        // On the first install the value is written before Init, and the device keeps it as the
        // player's saved game.
        core.Cloud("progress").set("apples", 7).commit();
        core.Init();
        Assert.True(core.inited);

        // Another install of the same player: init waits for the saved game.
        Application.persistentDataPath += "-other";
        TestDevice.Restart();
        core = new TestCore();
        CloudEncryptedStorage storage = core.Cloud("progress");
        int applesAtInit = -1;
        // The value is read inside the init callback, so reading 7 there shows the saved game was
        // loaded before init completed.
        core.initCore(delegate { applesAtInit = storage.get("apples", 0); });
        TestDevice.Frames();
        Assert.Equal(7, applesAtInit);
    }

    [Fact]
    public void TurnBasedMatchesAndFriends()
    {
        var core = SignedIn();
        var lib = core.GameLib;
        var events = new List<string>();
        lib.friendsRequest(new List<string> { "friend-1" }, () => events.Add("requested"));
        lib.createTurnBasedGame(2, 2, "hi", 0, 0, new List<object> { "friend-1" }, (l, g) => {
            events.Add("created " + g.id);
            // These calls are made inside the create callback, so they run only after the match
            // exists; their replies follow the friends reply in the expected order.
            lib.tbSendMove(g.id, new List<int> { 1 }, 0, null, new byte[] { 7 }, m => events.Add("moved"), () => events.Add("move failed"));
            lib.getTBGameData(g.id, d => events.Add("data " + d[0]), (x, e) => events.Add("no data"));
            lib.tbEndMatch(g.id, new byte[] { 9 }, null, new List<int>(), m => events.Add("ended"), () => events.Add("end failed"));
            lib.rematch(g.id, m => events.Add("rematch " + m.id), () => events.Add("rematch failed"));
        }, (l, e) => events.Add("create failed"));
        lib.loadFriends(f => events.Add("friends " + string.Join(",", f)), () => events.Add("no friends"));
        TestDevice.Frames(3);
        lib.loadTurnBasedGames((l, games) => events.Add("games " + games.Count), (l, e) => events.Add("load failed"));
        // "match-9" was never created, so the failure callback runs.
        lib.removeGame("match-9", () => events.Add("removed"), () => events.Add("not removed"));
        TestDevice.Frames(2);
        // Two games exist here: the one created and its rematch.
        Assert.Equal(new[] { "requested", "created match-1", "friends friend-1", "moved", "data 7", "ended", "rematch match-2", "games 2", "not removed" }, events);
    }

    [Fact]
    public void AlertToastActivityAndPackageVersion()
    {
        var core = new TestCore(false);
        var activity = new List<bool>();
        core.setActivityCallback(activity.Add);
        bool? ok = null;
        string version = null;
        core.showAlert("Title", "Message", "OK", "Cancel", b => ok = b);
        core.showToast("Saved");
        core.getPackageVersion(v => version = v);
        TestDevice.Frames(1);
        Assert.True(ok);
        // The activity callback reports true and then false around the alert, both within the
        // single frame.
        Assert.Equal(new[] { true, false }, activity);
        Assert.True(TestDevice.Logged("toast: Saved"));
        Assert.False(string.IsNullOrEmpty(version));
    }

    [Fact]
    public void UnknownComponentReplyIsDropped()
    {
        var core = new TestCore(false);
        // The reply names an unknown component and is sent straight to the receiver, as the device
        // would send it.
        UnityPlayer.UnitySendMessage("NativeCommReceiver", "onNativeMessage",
            "{\"component\": 99, \"command\": 1, \"reqId\": 0, \"arg1\": 0, \"arg2\": 0}");
        TestDevice.Frames(1);
        // The unknown reply is dropped without any error or exception being logged.
        Assert.Empty(TestDevice.Errors);
    }

    [Fact]
    public void PendingShowAchievementsIsAnsweredFalseOnFailedLogin()
    {
        var core = SignedIn();
        core.Logout();
        TestDevice.Frames(2);
        // The device answers the sign-in with an error before its own reply.
        UnityPlayer.UnitySendMessage("NativeCommReceiver", "onNativeMessage",
            "{\"component\": 1, \"command\": 1, \"reqId\": 0, \"arg1\": 2, \"arg2\": 0, \"data\": null}");
        bool? shown = null;
        // Asking to show achievements while signed out depends on a sign-in, and that sign-in has
        // already failed, so the callback gets false.
        core.showAchievements(b => shown = b);
        TestDevice.Frames(1);
        Assert.False(shown);
    }
}
