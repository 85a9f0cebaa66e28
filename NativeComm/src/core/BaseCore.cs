/*
 * Base class for a game's core object. It maps the Unity runtime platform onto the native bridge
 * and reaches the store, game-services, misc, ads, social and network components through that
 * bridge. initCore runs a chain of asynchronous capability queries and caches each answer in a
 * field before onCoreInited decides how to finish. When game services were requested and are
 * available, initCore's callback is held until a login result arrives and, if there is a user,
 * until the registered cloud storages report their first loads; otherwise it runs at once.
 * lastLoginStatus gates score, achievement and event calls, and a show request made while signed
 * out is parked until the next login result. Subclasses react through virtual hooks for
 * pause/resume, purchases, storage updates and login changes.
 */
using System;
using System.Collections.Generic;
using NativeComm.components;
using NativeComm.components.gamelib;
using NativeComm.components.store;
using NativeComm.storage;
using NativeComm.util;
using UnityEngine;

namespace NativeComm.core
{
    public abstract class BaseCore
    {
        /// <summary>
        /// Game-services login state taken from the login callback; only Signed counts as logged
        /// in, while NotSigned and Error both count as logged out.
        /// </summary>
        protected enum LoginStatus
        {
            Signed,
            NotSigned,
            Error
        }

        /// <summary>
        /// Messages passed to product-data callbacks when a product request fails to connect or
        /// returns nothing.
        /// </summary>
        private const string INAPP_ERROR_CONNECT = "Could not connect to server. Please try again later.";
        private const string INAPP_ERROR_NO_PRODUCTS = "Error retrieving products. Please try again later.";
        /// <summary>
        /// Misc-storage key set to true once the automatic first games-services login has been
        /// started, so that login is started at most once while the value stays stored.
        /// </summary>
        private const string PREF_INITIAL_GAMES_LOGIN = "__intglog";

        /// <summary>
        /// Starts as NotSigned until initGameServices' login callback updates it; the game-services
        /// calls read it to decide whether to act, park a request and log in, or show the error
        /// alert.
        /// </summary>
        private LoginStatus lastLoginStatus = LoginStatus.NotSigned;
        private NComm.Platform platform;
        private NComm nComm;
        /// <summary>
        /// A show request parked while a login is in progress. The show methods return early while
        /// either field is set, so at most one is set at a time, and the next login result clears
        /// both.
        /// </summary>
        private string showLeaderboardId;
        private Action<bool> tryShowAchievementsCB;
        /// <summary>
        /// Guards initInAppCallback so that the store listener is registered only once.
        /// </summary>
        private bool hasInAppCallback;
        private bool isStoreAPIAv;
        private bool isTV;
        private bool isTablet;
        /// <summary>
        /// Platform variants stay 0 until initCore's getPlatformVariant reply. They pick store
        /// numbers in openStorePage and getMarketInfo and switch several platform checks.
        /// </summary>
        private int storeVariant;
        private int gamesVariant;
        /// <summary>
        /// Cloud storages keyed by name and created lazily. A later request with the same name
        /// returns the first instance and ignores the new password and mode.
        /// </summary>
        private Dictionary<string, CloudEncryptedStorage> cloudStorage;
        /// <summary>
        /// When true and the first login result finds no user, one automatic login is started.
        /// </summary>
        private bool doInitialGamesServicesLogin = true;

        private bool hGameServices;

        private Dictionary<string, Achievement> achievements;
        private string achievementsUserId;
        private Action<string> showScoresCB;

        /// <summary>
        /// Set by setShouldInitGameServices and read only in onCoreInited, so they take effect only
        /// if they are set before initCore's query chain finishes.
        /// </summary>
        private bool doInitGameServices;
        private int gameServicesPhotoSize;
        /// <summary>
        /// coreInitCallback holds initCore's callback while game services start.
        /// coreInitCallbackCalled stops later login results and storage loads from counting toward
        /// it. checkInitialStorageLoadNum is the number of first loads still awaited.
        /// </summary>
        private Action coreInitCallback;
        private bool coreInitCallbackCalled;
        private int checkInitialStorageLoadNum;
        private Action<bool> gamesServicesLoginStatusCB;
        /// <summary>
        /// Cached so that storages created after initCore receive the same value.
        /// </summary>
        private bool isCloudSyncAvailable;

        /// <summary>
        /// Set only through setActiveState.
        /// </summary>
        private bool isLv;

        private Storage miscStorage;

        /// <summary>
        /// Maps the Unity runtime onto NComm.Platform: the three WSA players share WSA, iPhone and
        /// tvOS both map to iOS, the Windows player maps to ThirdParty and anything else maps to
        /// Other. The bridge instance is then created for that platform and the thread helper is
        /// bound to this core, so a subclass constructor body runs after both exist.
        /// </summary>
        protected BaseCore()
        {
            switch (Application.platform) {
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM:
                    platform = NComm.Platform.WSA;
                    break;
                case RuntimePlatform.OSXPlayer:
                    platform = NComm.Platform.OSX;
                    break;
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.tvOS:
                    platform = NComm.Platform.iOS;
                    break;
                case RuntimePlatform.Android:
                    platform = NComm.Platform.Android;
                    break;
                case RuntimePlatform.WindowsPlayer:
                    platform = NComm.Platform.ThirdParty;
                    break;
                default:
                    platform = NComm.Platform.Other;
                    break;
            }

            NComm.initInstance (platform);
            nComm = NComm.getInstance ();
            ThreadBehaviour.init (this);
        }

        /// <summary>
        /// Must be set before the first login result to have any effect; false suppresses the
        /// automatic first login.
        /// </summary>
        protected void setInitialGamesServicesLogin(bool initialLogin)
        {
            doInitialGamesServicesLogin = initialLogin;
        }

        /// <summary>
        /// Stores the liveness flag first, so the hooks can read it; true calls onResume and false
        /// calls onPause.
        /// </summary>
        public void setActiveState(bool state)
        {
            isLv = state;
            if (state) {
                onResume ();
            } else {
                onPause ();
            }
        }

        public bool isLive()
        {
            return isLv;
        }

        protected virtual void onResume()
        {

        }

        protected virtual void onPause()
        {

        }

        /// <summary>
        /// Returns the cached storage for this name, or creates one wired to the update, conflict
        /// and first-load hooks. The first-load hook feeds the countdown that can release
        /// initCore's callback.
        /// </summary>
        protected CloudEncryptedStorage getCloudEncryptedStorage(string name, string password, bool legacyMode)
        {
            if (cloudStorage == null) {
                cloudStorage = new Dictionary<string, CloudEncryptedStorage> ();
            }
            CloudEncryptedStorage cs;
            if (cloudStorage.TryGetValue (name, out cs)) {
                return cs;
            }
            GameLib gameLib = getGameLib ();
            cs = new CloudEncryptedStorage (name, password, gameLib, delegate(CloudEncryptedStorage stt, bool userChanged) {
                    onCloudEncryptedStorageDataUpdated (stt, userChanged);
                }, delegate(CloudEncryptedStorage stt, Dictionary<string, object> newData) {
                    onCloudEncryptedStorageHasConflict (stt, newData);
                }, delegate(CloudEncryptedStorage stt) {
                    onInitialEncryptedStorageDataLoad (stt);
                }, legacyMode);
            cloudStorage [name] = cs;
            // Once init has completed, the new storage gets the current game-services user here.
            // Before that, setCloudStorageUserInfo assigns the user to every cached storage, this
            // one included.
            if (coreInitCallbackCalled) {
                cs.setUser (gameLib.getUserInfo ());
            }
            // Uses the cached availability. initCore also pushes the fresh value to storages that
            // already exist when its reply arrives.
            cs.setCloudSyncAvailable (isCloudSyncAvailable);
            return cs;
        }

        protected virtual void onCloudEncryptedStorageDataUpdated(CloudEncryptedStorage st, bool userChanged)
        {

        }

        protected virtual void onCloudEncryptedStorageHasConflict(CloudEncryptedStorage st, Dictionary<string, object> newData)
        {

        }

        /// <summary>
        /// Created on first use and shared; it also holds the first-login flag.
        /// </summary>
        protected Storage getMiscStorage()
        {
            if (miscStorage == null) {
                miscStorage = new Storage ("game_miscstore");
            }
            return miscStorage;
        }

        /// <summary>
        /// Counts down first-load reports only while init is pending. The report that brings the
        /// count to zero or below releases initCore's callback. Example: two storages and a
        /// signed-in user give a count of 2, and the second load calls the callback.
        /// </summary>
        private void onInitialEncryptedStorageDataLoad(CloudEncryptedStorage st)
        {
            if (!coreInitCallbackCalled) {
                checkInitialStorageLoadNum--;
                if (checkInitialStorageLoadNum <= 0) {
                    callCoreInitCallback (coreInitCallback);
                }
            }
        }

        /// <summary>
        /// Only records the request. Game services start in onCoreInited, after initCore's queries
        /// have all replied.
        /// </summary>
        protected void setShouldInitGameServices(int photoSize)
        {
            gameServicesPhotoSize = photoSize;
            doInitGameServices = true;
        }

        /// <summary>
        /// True only on WSA when not running on a phone.
        /// </summary>
        public bool mustShowQuitButton()
        {
            NComm.Platform p = getPlatform ();
            if (p == NComm.Platform.WSA && !WSA.isRunningOnPhone ()) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Silently dropped unless signed in; gamesServicesSetPresence follows the same rule.
        /// </summary>
        protected void gamesServicesSendEvent(string name, Dictionary<string, object> dimensions, Dictionary<string, object> measurements, int inc)
        {
            if (isLoggedInGameServices ()) {
                getGameLib ().sendEvent (name, dimensions, measurements, inc);
            }
        }

        protected void gamesServicesSetPresence(bool activeInTitle, string pId, List<string> tokens)
        {
            if (isLoggedInGameServices ()) {
                getGameLib ().setPresence (activeInTitle, pId, tokens);
            }
        }

        /// <summary>
        /// The base returns null; subclasses override it to return a component for the given id.
        /// </summary>
        public virtual BaseComp getCustomComponent(int comp, NComm nc)
        {
            return null;
        }

        public void getPackageVersion(Action<string> cb)
        {
            getMisc ().getPackageVersion (cb);
        }

        public bool isLoggedInGameServices()
        {
            return lastLoginStatus == LoginStatus.Signed;
        }

        protected int getGamesVariant()
        {
            return gamesVariant;
        }

        public bool hasGameServices()
        {
            return hGameServices;
        }

        protected int getStoreVariant()
        {
            return storeVariant;
        }

        /// <summary>
        /// Opens in an embedded window and prefers the installed app.
        /// </summary>
        protected void openStorePage(string appSchema, string iOSid, string OSXId, string androidId, string wPFN, string wName, string wp8Id, string fbId)
        {
            openStorePage (true, true, appSchema, iOSid, OSXId, androidId, wPFN, wName, wp8Id, fbId);
        }

        /// <summary>
        /// Builds a MarketInfo for the current platform. iOS and OSX pass the app schema, Android
        /// passes only its id, and WSA passes the schema plus three ids. On Android, storeVariant
        /// 1, 2 and 3 map to store numbers 2, 3 and 4, and any other variant throws. ThirdParty
        /// requires variant 4. storeVariant is 0 until initCore's reply, so a call before that
        /// throws on Android and ThirdParty.
        /// </summary>
        protected void openStorePage(bool openInEmbeddedWindow, bool openAppIfInstalled, string appSchema, string iOSid, string OSXId, string androidId,
                                     string wPFN, string wName, string wp8Id, string fbId)
        {
            MarketInfo mi;
            switch (getPlatform ()) {
                case NComm.Platform.iOS:
                    mi = new MarketInfo (1, iOSid, appSchema);
                    break;
                case NComm.Platform.OSX:
                    mi = new MarketInfo (1, OSXId, appSchema);
                    break;
                case NComm.Platform.Android:
                    int storeNum;
                    if (storeVariant == 1) {
                        storeNum = 2;
                    } else if (storeVariant == 2) {
                        storeNum = 3;
                    } else if (storeVariant == 3) {
                        storeNum = 4;
                    } else {
                        throw new Exception ("Unknown store variant: " + storeVariant);
                    }
                    mi = new MarketInfo (storeNum, androidId);
                    break;
                case NComm.Platform.WSA:
                    mi = new MarketInfo (5, appSchema, wPFN, wName, wp8Id);
                    break;
                case NComm.Platform.ThirdParty:
                    if (storeVariant == 4) {
                        mi = new MarketInfo (6, fbId);
                    } else {
                        throw new Exception ("Unknown store variant: " + storeVariant);
                    }
                    break;
                default:
                    throw new Exception ("Unhandled platform: " + getPlatform ());
            }
            getStore ().openStorePage (mi, openInEmbeddedWindow, openAppIfInstalled);
        }

        public void setShowScoresCallback(Action<string> sscb)
        {
            showScoresCB = sscb;
        }

        public void showToast(string s)
        {
            getMisc ().showToast (s);
        }

        public void setActivityCallback(Action<bool> cb)
        {
            getMisc ().setActivityCB (cb);
        }

        public bool isStoreAPIAvailable()
        {
            return isStoreAPIAv;
        }

        public bool isPlatformTV()
        {
            return isTV;
        }

        public bool isPlatformTablet()
        {
            return isTablet;
        }

        /// <summary>
        /// Only OSX needs the resolution check.
        /// </summary>
        public bool shouldCheckPlatformResolution()
        {
            NComm.Platform p = getPlatform ();
            if (p == NComm.Platform.OSX) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Standalone means OSX, a WSA device that is neither a phone nor touch-capable, or
        /// ThirdParty with store variant 4.
        /// </summary>
        public bool isPlatformStandalone()
        {
            NComm.Platform p = getPlatform ();
            if (p == NComm.Platform.OSX) {
                return true;
            }
            if (p == NComm.Platform.WSA && !WSA.isRunningOnPhone () && !WSA.isTouchCapable ()) {
                return true;
            }
            if (p == NComm.Platform.ThirdParty && storeVariant == 4) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only ThirdParty with store variant 4 keeps the app open on back.
        /// </summary>
        public bool shouldQuitOnBack()
        {
            NComm.Platform p = getPlatform ();
            if (p == NComm.Platform.ThirdParty && storeVariant == 4) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs five native queries strictly in sequence, each started from the previous reply:
        /// store API, hardware, platform variants, game-services availability and cloud-storage
        /// availability. Every cached field is therefore set before onCoreInited runs, and initCB
        /// runs only after the last reply.
        /// </summary>
        public void initCore(Action initCB)
        {
            getStore ().getAPIAvailability (delegate(bool storeApi) {
                isStoreAPIAv = storeApi;
                getMisc ().getPlatformHardware (delegate(bool isPlatformTV, bool isPlatformTablet) {
                    isTV = isPlatformTV;
                    isTablet = isPlatformTablet;
                    getMisc ().getPlatformVariant (delegate(int sv, int gv) {
                        storeVariant = sv;
                        gamesVariant = gv;
                        getGameLib ().isAvailable (delegate(bool isGameSAv) {
                            hGameServices = isGameSAv;
                            getGameLib ().isCloudStorageAvailable (delegate(bool isCSAv) {
                                isCloudSyncAvailable = isCSAv;
                                // Storages created before this reply were given the default false,
                                // so they are updated here.
                                if (cloudStorage != null) {
                                    foreach (CloudEncryptedStorage cs in cloudStorage.Values) {
                                        cs.setCloudSyncAvailable (isCSAv);
                                    }
                                }
                                onCoreInited (initCB);
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// If game services were requested and are available, the callback is stored for the login
        /// flow to release. Otherwise every storage is told there is no user and the callback runs
        /// now.
        /// </summary>
        private void onCoreInited(Action cb)
        {
            if (doInitGameServices && hasGameServices ()) {
                coreInitCallback = cb;
                initGameServices (gameServicesPhotoSize);
            } else {
                setCloudStorageUserInfo (null);
                callCoreInitCallback (cb);
            }
        }

        /// <summary>
        /// The flag is set before cb runs, so storage loads or login results during cb cannot
        /// release it again.
        /// </summary>
        private void callCoreInitCallback(Action cb)
        {
            coreInitCallbackCalled = true;
            cb ();
        }

        /// <summary>
        /// Gives every cached storage the user, which may be null, and returns the number of first
        /// loads to wait for: the storage count when there is a user, otherwise 0.
        /// </summary>
        private int setCloudStorageUserInfo(UserInfo userInfo)
        {
            if (cloudStorage == null) {
                return 0;
            }
            foreach (CloudEncryptedStorage cs in cloudStorage.Values) {
                cs.setUser (userInfo);
            }
            if (userInfo == null) {
                return 0;
            }
            return cloudStorage.Count;
        }

        public NComm.Platform getPlatform()
        {
            return platform;
        }

        /// <summary>
        /// Each component getter asks the bridge for its component by id and casts the result to
        /// the expected type.
        /// </summary>
        protected GameLib getGameLib()
        {
            return (GameLib)nComm.getComponent (NComm.COMP_GAME_LIB, this);
        }

        protected Ads getAds()
        {
            return (Ads)nComm.getComponent (NComm.COMP_ADS, this);
        }

        protected Store getStore()
        {
            return (Store)nComm.getComponent (NComm.COMP_STORE, this);
        }

        protected Misc getMisc()
        {
            return (Misc)nComm.getComponent (NComm.COMP_MISC, this);
        }

        protected Social getSocial()
        {
            return (Social)nComm.getComponent (NComm.COMP_SOCIAL, this);
        }

        public Network getNetwork()
        {
            return (Network)nComm.getComponent (NComm.COMP_NETWORK, this);
        }

        /// <summary>
        /// Returns a new, uncached instance on every call.
        /// </summary>
        protected EncryptedStorage getEncryptedStorage(string name, string pass)
        {
            return new EncryptedStorage (name, pass, false);
        }

        /// <summary>
        /// Checks store availability first. The callback receives either the product, with the
        /// request's userData copied onto it, and a null error, or a null product and a message for
        /// no product, a connection failure or disabled purchases.
        /// </summary>
        protected void getProductData(StoreProductRequestInfo spri, Action<StoreProduct, string> cb)
        {
            getStore ().getStoreAvailability (delegate(bool status) {
                if (status) {
                    getStore ().getProduct (
                        spri,
                        delegate(StoreProduct product) {
                            if (product != null) {
                                product.userData = spri.userData;
                                cb (product, null);
                            } else {
                                cb (null, INAPP_ERROR_NO_PRODUCTS);
                            }
                        },
                        delegate {
                            cb (null, INAPP_ERROR_CONNECT);
                        }
                    );
                } else {
                    cb (null, getInAppStoreAvailabilityError ());
                }
            });
        }

        /// <summary>
        /// Same flow for several products, with the result keyed by productId. Each returned
        /// product takes userData from every request with a matching id, so with duplicate ids the
        /// last request wins. An empty list counts as no products.
        /// </summary>
        protected void getProductsData(StoreProductRequestInfo[] spri, Action<Dictionary<string, StoreProduct>, string> cb)
        {
            getStore ().getStoreAvailability (delegate(bool status) {
                if (status) {
                    getStore ().getProducts (spri, delegate(List<StoreProduct> products) {
                        if (products != null && products.Count > 0) {
                            Dictionary<string, StoreProduct> productDict = new Dictionary<string, StoreProduct> (products.Count);
                            foreach (StoreProduct sp in products) {
                                foreach (StoreProductRequestInfo r in spri) {
                                    if (r.productId.Equals (sp.productId)) {
                                        sp.userData = r.userData;
                                    }
                                }
                                productDict [sp.productId] = sp;
                            }
                            cb (productDict, null);
                        } else {
                            cb (null, INAPP_ERROR_NO_PRODUCTS);
                        }
                    }, delegate {
                        cb (null, INAPP_ERROR_CONNECT);
                    });
                } else {
                    cb (null, getInAppStoreAvailabilityError ());
                }
            });
        }

        /// <summary>
        /// iOS and OSX get a message that points to the Settings app.
        /// </summary>
        private string getInAppStoreAvailabilityError()
        {
            string error;
            if (platform == NComm.Platform.iOS || platform == NComm.Platform.OSX) {
                error = "In-App purchases have been disabled. They can be re-enabled from the Settings app.";
            } else {
                error = "In-App purchases disabled.";
            }
            return error;
        }

        public void buyProduct(StoreProduct product)
        {
            getStore ().pay (product);
        }

        protected void restorePurchases(StoreProductRequestInfo[] spri)
        {
            getStore ().restore (spri);
        }

        /// <summary>
        /// Registers the store listener once. Purchase results then reach onInAppCallback as
        /// (success, productId, restored).
        /// </summary>
        protected void initInAppCallback()
        {
            if (hasInAppCallback) {
                return;
            }
            hasInAppCallback = true;
            getStore ().initListener (delegate(StoreTransaction st) {
                // Any state other than these three reaches no callback but is still finished.
                switch (st.state) {
                    case StoreTransaction.STATE_OK:
                        onInAppCallback (true, st.productId, false);
                        break;
                    case StoreTransaction.STATE_RESTORED:
                        onInAppCallback (true, st.productId, true);
                        break;
                    case StoreTransaction.STATE_ERROR:
                        onInAppCallback (false, st.productId, false);
                        break;
                }
                // Called after the hook returns.
                getStore ().finishTransaction (st);
            });
        }

        protected virtual void onInAppCallback(bool status, string id, bool restored)
        {

        }

        /// <summary>
        /// The base shows a plain alert naming the user; subclasses override it to replace the
        /// alert. onGSUserForcedSignOut follows the same pattern.
        /// </summary>
        protected virtual void onGSUserForcedSignIn(UserInfo user)
        {
            getMisc ().showAlert ("Signed In", user.name + " signed in.", "OK", null, delegate {
            });
        }

        protected virtual void onGSUserForcedSignOut(UserInfo user)
        {
            getMisc ().showAlert ("Signed Out", user.name + " signed out.", "OK", null, delegate {
            });
        }

        /// <summary>
        /// The base error alert is worded for Game Center on iOS and OSX and as a connection error
        /// elsewhere.
        /// </summary>
        protected virtual void onGSShowError()
        {
            string title, content;
            if (platform == NComm.Platform.iOS || platform == NComm.Platform.OSX) {
                title = "Game Center disabled";
                content = "Please open the Settings app, go to Game Center and login manually.";
            } else {
                title = "Connection error!";
                content = "Could not connect to game services. Check your internet connection.";
            }
            showAlert (title, content, "OK", null, delegate(bool ok) {
            });
        }

        /// <summary>
        /// Starts the native login and handles every login result the delegate receives. Each
        /// result updates lastLoginStatus, releases or arms the pending init callback, refreshes
        /// achievements, and replays or cancels any parked show request.
        /// </summary>
        private void initGameServices(int photoSize)
        {
            // Without game services, the error alert is shown and no login starts.
            if (!hGameServices) {
                onGSShowError ();
                return;
            }
            GameLib gLib = getGameLib ();
            gLib.initLogin (delegate(int lgst, bool forcedSign, UserInfo oldUser, bool userInitiated) {
                // Status codes other than these three leave lastLoginStatus unchanged, and the
                // rest of the handler still runs.
                switch (lgst) {
                    case 1:
                        lastLoginStatus = LoginStatus.Signed;
                        break;
                    case GameLib.LOGIN_NO:
                        lastLoginStatus = LoginStatus.NotSigned;
                        // When the first result finds no user, the flag is stored and a login is
                        // started. Returning here skips the rest, so the init callback and the
                        // listeners wait for that login's result.
                        if (doInitialGamesServicesLogin && !getMiscStorage ().get (PREF_INITIAL_GAMES_LOGIN, false)) {
                            getMiscStorage ().set (PREF_INITIAL_GAMES_LOGIN, true).commit ();
                            gamesServicesLogin ();
                            return;
                        }
                        break;
                    case 2:
                        lastLoginStatus = LoginStatus.Error;
                        break;
                }
                // Example: a signed-in user and three cached storages return 3, so initCore's
                // callback waits for three first loads. No user or no storages return 0, and the
                // callback runs now.
                int initialStorageLoadNum = setCloudStorageUserInfo (gLib.getUserInfo ());
                if (!coreInitCallbackCalled) {
                    if (initialStorageLoadNum > 0) {
                        checkInitialStorageLoadNum = initialStorageLoadNum;
                    } else {
                        callCoreInitCallback (coreInitCallback);
                    }
                }
                if (lastLoginStatus == LoginStatus.Signed) {
                    if (forcedSign) {
                        onGSUserForcedSignIn (gLib.getUserInfo ());
                    }

                    // Achievements reload when none are cached or the user id changed. The cache
                    // is cleared first, so reportAchievement skips the old entries, and the Signed
                    // status is reported from the load reply.
                    bool loadAchievements = false;
                    if(achievements == null || achievementsUserId != gLib.getUserInfo().id) {
                        loadAchievements = true;
                        achievements = null;
                        gLib.loadAchievements (delegate(List<Achievement> list) {
                            // A null list leaves achievements null, but the login is still
                            // reported as signed.
                            if(list != null) {
                                achievementsUserId = gLib.getUserInfo().id;
                                achievements = new Dictionary<string, Achievement>();
                                foreach(Achievement ach in list) {
                                    achievements[ach.id] = ach;
                                }
                            }
                            onGSLoginStatus(LoginStatus.Signed);
                        });
                    }
                    // The parked request is copied and cleared before it is replayed, because
                    // showScores and showAchievements return early while either field is set.
                    string sLid = showLeaderboardId;
                    Action<bool> shAcCB = tryShowAchievementsCB;
                    showLeaderboardId = null;
                    tryShowAchievementsCB = null;
                    if (sLid != null) {
                        showScores (sLid);
                    } else if (shAcCB != null) {
                        showAchievements (shAcCB);
                    }
                    // Without a reload, the Signed status is reported now; with a reload, the load
                    // reply reports it.
                    if(!loadAchievements) {
                        onGSLoginStatus(LoginStatus.Signed);
                    }
                } else {
                    if (lastLoginStatus == LoginStatus.NotSigned) {
                        if (forcedSign && oldUser != null) {
                            onGSUserForcedSignOut (oldUser);
                        }
                        onGSLoginStatus(LoginStatus.NotSigned);
                    } else {
                        onGSLoginStatus(LoginStatus.Error);
                        if (userInitiated) {
                            onGSShowError ();
                        }
                    }
                    // Cached achievements are dropped on any result other than Signed, so the next
                    // sign-in reloads them.
                    achievements = null;
                    achievementsUserId = null;
                    // A parked leaderboard request is dropped silently; a parked achievements
                    // callback receives false.
                    if (showLeaderboardId != null || tryShowAchievementsCB != null) {
                        showLeaderboardId = null;
                        if (tryShowAchievementsCB != null) {
                            tryShowAchievementsCB (false);
                        }
                        tryShowAchievementsCB = null;
                    }
                }
            }, photoSize);
        }

        /// <summary>
        /// While a request is parked, new calls are ignored and cb is never called. When signed in,
        /// the achievements are shown directly. On NotSigned, or on Error where a retry is allowed,
        /// cb is parked and a login is started, and the login result replays or cancels it.
        /// Otherwise the error alert is shown.
        /// </summary>
        public virtual void showAchievements(Action<bool> cb)
        {
            if (tryShowAchievementsCB != null || showLeaderboardId != null) {
                return;
            }
            if (lastLoginStatus == LoginStatus.Signed) {
                getGameLib ().showAchievements (cb);
            } else if (lastLoginStatus == LoginStatus.NotSigned || (lastLoginStatus == LoginStatus.Error && canTryLoginOnLoginError ())) {
                tryShowAchievementsCB = cb;
                getGameLib ().authenticateUser ();
            } else {
                onGSShowError ();
            }
        }

        /// <summary>
        /// Uses the same gating and parking as showAchievements. On WSA and Other the host must
        /// supply the display through setShowScoresCallback, or this throws; other platforms use
        /// the native leaderboard UI.
        /// </summary>
        protected void showScores(string lbId)
        {
            if (tryShowAchievementsCB != null || showLeaderboardId != null) {
                return;
            }
            if (lastLoginStatus == LoginStatus.Signed) {
                switch (getPlatform ()) {
                    case NComm.Platform.WSA:
                    case NComm.Platform.Other:
                        if (showScoresCB != null) {
                            showScoresCB (lbId);
                        } else {
                            throw new Exception ("Core::setShowScoresCB() is not implemented");
                        }
                        break;
                    default:
                        getGameLib ().showScores (lbId);
                        break;
                }
            } else if (lastLoginStatus == LoginStatus.NotSigned || (lastLoginStatus == LoginStatus.Error && canTryLoginOnLoginError ())) {
                showLeaderboardId = lbId;
                getGameLib ().authenticateUser ();
            } else {
                onGSShowError ();
            }
        }

        /// <summary>
        /// Fetches the local player's score first, then the requested page. Any failure gives
        /// (false, false, null, null); success gives true, the page's hasMore flag, the local score
        /// and the list.
        /// </summary>
        public void getScores(string leaderboardId, bool friends, int skip, int limit, Action<bool, bool, Score, List<Score>> cb)
        {
            getGameLib ().getScoreForLocalPlayer (leaderboardId, friends, delegate(Score currentScore, bool s) {
                if (s) {
                    getGameLib ().getScores (leaderboardId, friends, skip, limit, delegate(bool status, bool hasMore, List<Score> scores) {
                        if (status) {
                            cb (true, hasMore, currentScore, scores);
                        } else {
                            cb (false, false, null, null);
                        }
                    });
                } else {
                    cb (false, false, null, null);
                }
            });
        }

        /// <summary>
        /// True only when game services exist and the platform is either Android with games variant
        /// 1 or WSA.
        /// </summary>
        public bool mustShowGamesServicesLoginLogoutButtons()
        {
            if (hasGameServices()) {
                switch (getPlatform ()) {
                    case NComm.Platform.Android:
                        if (getGamesVariant () == 1) {
                            return true;
                        }
                        break;
                    case NComm.Platform.WSA:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same retry rule as the show methods; does nothing when signed in or when an
        /// Error cannot be retried.
        /// </summary>
        protected void gamesServicesLogin()
        {
            if (lastLoginStatus == LoginStatus.NotSigned || (lastLoginStatus == LoginStatus.Error && canTryLoginOnLoginError ())) {
                getGameLib ().authenticateUser ();
            }
        }

        /// <summary>
        /// On iOS and OSX an Error is final and only the error alert follows; other platforms retry
        /// the login.
        /// </summary>
        protected bool canTryLoginOnLoginError()
        {
            switch (getPlatform ()) {
                case NComm.Platform.iOS:
                case NComm.Platform.OSX:
                    return false;
                default:
                    return true;
            }
        }

        protected void gamesServicesLogout()
        {
            if (isLoggedInGameServices()) {
                getGameLib ().logoutUser ();
            }
        }

        protected void submitScore(string leaderboardId, int score)
        {
            if (isLoggedInGameServices()) {
                getGameLib ().setScore (leaderboardId, score);
            }
        }

        protected virtual string getWSAAchievementsEventPrefix()
        {
            throw new Exception ("BaseCore::getWSAAchievementsEventPrefix() not implemented");
        }

        /// <summary>
        /// Reports only when signed in, the id is in the cached achievements and the progress
        /// differs. On WSA the id sent is prefixed by getWSAAchievementsEventPrefix, whose base
        /// version throws. The cached progress changes only after a successful reply. Returns true
        /// whenever signed in, even if nothing was sent, and in that case cb is not called.
        /// </summary>
        protected bool reportAchievement(string achievementId, int progress, Action<bool> cb)
        {
            if (isLoggedInGameServices ()) {
                if (achievements != null) {
                    Achievement achievement;
                    if (achievements.TryGetValue (achievementId, out achievement)) {
                        if (achievement.getProgress () != progress) {
                            if (getPlatform () == NComm.Platform.WSA) {
                                achievementId = getWSAAchievementsEventPrefix () + achievementId;
                            }
                            getGameLib ().reportAchievement (achievementId, progress, delegate(bool status) {
                                if (status) {
                                    achievement.setProgress (progress);
                                }
                                cb (status);
                            });
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null until the first successful load, and again after any result other than Signed.
        /// </summary>
        public Dictionary<string, Achievement> getAchievements()
        {
            return achievements;
        }

        public UserInfo getGameServicesUserProfile()
        {
            return getGameLib ().getUserInfo ();
        }

        public void setGamesServicesLoginStatusCB(Action<bool> cb)
        {
            gamesServicesLoginStatusCB = cb;
        }

        public void gamesServicesShowUserProfile(string id)
        {
            getGameLib ().showUserProfile (id);
        }

        public bool canShowGamesServicesUserProfile()
        {
            return hasGameServices () && getPlatform () == NComm.Platform.WSA;
        }

        /// <summary>
        /// Subclasses can override this to react to the status; the base only forwards it to the
        /// listener.
        /// </summary>
        protected virtual void onGSLoginStatus(LoginStatus status)
        {
            callGamesServicesLoginStatusCB (status);
        }

        /// <summary>
        /// The listener learns only signed or not signed; NotSigned and Error both become false.
        /// </summary>
        protected virtual void callGamesServicesLoginStatusCB(LoginStatus status)
        {
            if (gamesServicesLoginStatusCB != null) {
                gamesServicesLoginStatusCB (status == LoginStatus.Signed);
            }
        }

        public void showAlert(string title, string msg, string okBut, string cancelBut, Action<bool> cb)
        {
            getMisc ().showAlert (title, msg, okBut, cancelBut, cb);
        }

        /// <summary>
        /// Uses the same platform mapping as openStorePage, but without app schemas and with a
        /// single WSA id. Android variants other than 2 and 3 fall back to store number 2, and
        /// unmatched cases return null instead of throwing.
        /// </summary>
        protected MarketInfo getMarketInfo(string iOSId, string OSXId, string androidId, string w10, string fbId)
        {
            switch (platform) {
                case NComm.Platform.iOS:
                    return new MarketInfo (1, iOSId);
                case NComm.Platform.OSX:
                    return new MarketInfo (1, OSXId);
                case NComm.Platform.Android:
                    int storeNum;
                    if (storeVariant == 2) {
                        storeNum = 3;
                    } else if (storeVariant == 3) {
                        storeNum = 4;
                    } else {
                        storeNum = 2;
                    }
                    return new MarketInfo (storeNum, androidId);
                case NComm.Platform.WSA:
                    return new MarketInfo (5, w10);
                case NComm.Platform.ThirdParty:
                    if (storeVariant == 4) {
                        return new MarketInfo (6, fbId);
                    }
                    return null;
                default:
                    return null;
            }
        }
    }
}
