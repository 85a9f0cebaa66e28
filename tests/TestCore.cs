/*
 * A BaseCore subclass written the way a game would write one, with public wrappers over the
 * protected members the tests call. The constructor sets up game services, the login status
 * callback and the in-app callback before Init runs initCore. The core records each login status
 * and each purchase outcome in a list so tests can assert on them in order.
 */
using System;
using System.Collections.Generic;
using NativeComm.components;
using NativeComm.components.store;
using NativeComm.core;
using NativeComm.storage;

/// <summary>
/// A game core over the library, as a game writes one, opening the protected members the tests
/// call.
/// </summary>
class TestCore : BaseCore
{
    /// <summary>
    /// One entry per login status callback, in the order they arrive.
    /// </summary>
    public readonly List<bool> logins = new List<bool>();
    public readonly List<string> purchases = new List<string>();
    public bool inited;

    public TestCore(bool gameServices = true)
    {
        if (gameServices)
            setShouldInitGameServices(GameLib.PHOTO_SIZE_NONE);
        setGamesServicesLoginStatusCB(logins.Add);
        initInAppCallback();
    }

    public TestCore Init()
    {
        // Init does not check inited itself, so callers assert it after the frames have run.
        initCore(delegate { inited = true; });
        TestDevice.Frames();
        return this;
    }

    public GameLib GameLib { get { return getGameLib(); } }
    public Store Store { get { return getStore(); } }
    public Ads Ads { get { return getAds(); } }
    public int StoreVariant { get { return getStoreVariant(); } }
    public int GamesVariant { get { return getGamesVariant(); } }

    public CloudEncryptedStorage Cloud(string name)
    {
        // Every cloud storage here uses the same fixed password, "secret".
        return getCloudEncryptedStorage(name, "secret", false);
    }

    public EncryptedStorage Encrypted(string name, string password)
    {
        return getEncryptedStorage(name, password);
    }

    public Storage MiscStorage()
    {
        return getMiscStorage();
    }

    public void Submit(string leaderboard, int score)
    {
        submitScore(leaderboard, score);
    }

    public bool Report(string id, int progress, Action<bool> cb)
    {
        return reportAchievement(id, progress, cb);
    }

    public void Logout()
    {
        gamesServicesLogout();
    }

    public void ProductData(StoreProductRequestInfo request, Action<StoreProduct, string> cb)
    {
        getProductData(request, cb);
    }

    public void ProductsData(StoreProductRequestInfo[] requests, Action<Dictionary<string, StoreProduct>, string> cb)
    {
        getProductsData(requests, cb);
    }

    public void Restore(StoreProductRequestInfo[] requests)
    {
        restorePurchases(requests);
    }

    protected override void onInAppCallback(bool status, string id, bool restored)
    {
        // For example, a restored successful purchase of "product.remove_ads" is recorded as "paid
        // product.remove_ads restored".
        purchases.Add((status ? "paid " : "failed ") + id + (restored ? " restored" : ""));
    }
}
