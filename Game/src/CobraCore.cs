using System;
using System.Collections.Generic;
using System.Linq;
using NativeComm.components;
using NativeComm.components.gamelib;
using NativeComm.components.store;
using NativeComm.core;
using NativeComm.storage;

namespace CobraCore {
    /// <summary>
    /// The game's core. Progress (apples, best score, skins, ads removed) is kept in a storage
    /// that is encrypted and synced as a saved game; device settings (sound, rate reminder) in the
    /// misc storage. Created once by getInstance, which starts initCore with the game services
    /// login and registers the in-app listener.
    /// </summary>
    public class CobraCore : BaseCore {
        public enum COREAchievementID {
            APPLE_1000,
            APPLE_5000,
            APPLE_10000,
            COLLISION_15,
            SCORE_100
        }

        // ---- settings: store, game services and app ids are placeholders ----
        public const string LEADERBOARD_ID = "leaderboard.best_score";
        public static readonly Dictionary<COREAchievementID, string> ACHIEVEMENT_IDS = new Dictionary<COREAchievementID, string> {
            { COREAchievementID.APPLE_1000, "achievement.apple_1000" },
            { COREAchievementID.APPLE_5000, "achievement.apple_5000" },
            { COREAchievementID.APPLE_10000, "achievement.apple_10000" },
            { COREAchievementID.COLLISION_15, "achievement.collision_15" },
            { COREAchievementID.SCORE_100, "achievement.score_100" }
        };
        public const string PRODUCT_REMOVE_ADS = "product.remove_ads";
        /// <summary>The apple packs and how many apples each gives.</summary>
        public static readonly Dictionary<string, int> PRODUCT_APPLES = new Dictionary<string, int> {
            { "product.apples_small", 100 },
            { "product.apples_medium", 500 },
            { "product.apples_large", 1200 }
        };
        /// <summary>Store page ids, in openStorePage's order: app schema, iOS, OSX, Android, Windows
        /// package family name, Windows name, Windows Phone, third-party store.</summary>
        private static readonly string[] THIS_GAME_IDS = { "game://", "000000001", "000000001", "com.example.game", "Example.Game", "Game", "00000000-0000-0000-0000-000000000001", "100000001" };
        private static readonly string[] OTHER_GAME_IDS = { "othergame://", "000000002", "000000002", "com.example.othergame", "Example.OtherGame", "Other Game", "00000000-0000-0000-0000-000000000002", "100000002" };
        private const string SHARE_TEXT = "Can you climb higher than me?";
        private const string SHARE_URL = "https://example.com/game";
        private const string PROGRESS_STORAGE = "progress";
        private const string PROGRESS_PASSWORD = "progress-password";
        private const string EVENT_TUTORIAL_FINISHED = "tutorial_finished";
        /// <summary>An interstitial is shown at most once in this many ended games.</summary>
        private const int INTERSTITIAL_INTERVAL = 3;
        /// <summary>The rate reminder waits for this many ended games and is shown once.</summary>
        private const int RATE_AFTER_GAMES = 5;

        private const string KEY_APPLES = "apples";
        private const string KEY_BEST_SCORE = "best";
        private const string KEY_SKIN = "skin";
        private const string KEY_SKINS = "skins";
        private const string KEY_ADS_REMOVED = "noads";
        private const string KEY_SOUND = "sound";
        private const string KEY_GAMES = "games";
        private const string KEY_RATE_ASKED = "rated";

        private static CobraCore instance;

        private readonly CloudEncryptedStorage progress;
        private bool inited;
        private readonly List<Action<bool>> tvCallbacks = new List<Action<bool>>();
        private Action<bool> removeAdsCallback;
        private Action<bool> applesCallback;
        private int gamesSinceInterstitial;

        public static CobraCore getInstance() {
            if (instance == null) {
                instance = new CobraCore();
            }
            return instance;
        }

        private CobraCore() {
            setShouldInitGameServices(GameLib.PHOTO_SIZE_NONE);
            progress = getCloudEncryptedStorage(PROGRESS_STORAGE, PROGRESS_PASSWORD, false);
            initInAppCallback();
            initCore(delegate {
                inited = true;
                foreach (Action<bool> cb in tvCallbacks) {
                    cb(isPlatformTV());
                }
                tvCallbacks.Clear();
            });
        }

        /// <summary>
        /// Answered at once after init, otherwise when init finishes.
        /// </summary>
        public void isPlatformTV(Action<bool> cb) {
            if (inited) {
                cb(isPlatformTV());
            } else {
                tvCallbacks.Add(cb);
            }
        }

        // ---- ads ----

        public bool willShowAds() {
            return !progress.get(KEY_ADS_REMOVED, false);
        }

        public void initAds() {
            if (willShowAds()) {
                getAds().showAds();
                getAds().loadInterstitial();
            }
        }

        public void hideAds() {
            getAds().hideAds();
        }

        public void onGameStart() {
            if (willShowAds() && !getAds().hasIntAd()) {
                getAds().loadInterstitial();
            }
        }

        /// <summary>
        /// Whether the next onGameEnd shows an interstitial: ads not removed, one loaded, and
        /// enough games since the last one.
        /// </summary>
        public bool willShowInterstitial() {
            return willShowAds() && getAds().hasIntAd() && gamesSinceInterstitial + 1 >= INTERSTITIAL_INTERVAL;
        }

        public void onGameEnd() {
            bool show = willShowInterstitial();
            gamesSinceInterstitial++;
            if (show && getAds().showInterstitial()) {
                gamesSinceInterstitial = 0;
            }
            getMiscStorage().set(KEY_GAMES, getMiscStorage().get(KEY_GAMES, 0) + 1).commit();
        }

        // ---- scores and achievements ----

        public int getScore() {
            return progress.get(KEY_BEST_SCORE, 0);
        }

        /// <summary>
        /// Keeps the best score, and sends it to the leaderboard when signed in.
        /// </summary>
        public void setScore(int score) {
            if (score > getScore()) {
                progress.set(KEY_BEST_SCORE, score).commit();
            }
            submitScore(LEADERBOARD_ID, getScore());
        }

        /// <summary>
        /// The best score among friends; 0 and false when signed out or when there is none.
        /// </summary>
        public void getFriendsBestScore(Action<int, bool> cb) {
            if (!isLoggedInGameServices()) {
                cb(0, false);
                return;
            }
            getGameLib().getFriendsBestScore(LEADERBOARD_ID, delegate(Score score, bool status) {
                cb(status && score != null ? (int)score.score : 0, status);
            });
        }

        public void reportAchievement(COREAchievementID id) {
            reportAchievement(ACHIEVEMENT_IDS[id], 100, delegate(bool status) {
            });
        }

        public void showScores() {
            showScores(LEADERBOARD_ID);
        }

        public void tutorialFinished() {
            gamesServicesSendEvent(EVENT_TUTORIAL_FINISHED, null, null, 1);
        }

        // ---- sharing, rating, other games ----

        public void share() {
            getSocial().share(SHARE_TEXT, SHARE_URL);
        }

        /// <summary>
        /// Asks once, after enough games, whether the player will rate the game; yes opens its
        /// store page.
        /// </summary>
        public void rate() {
            if (getMiscStorage().get(KEY_RATE_ASKED, false) || getMiscStorage().get(KEY_GAMES, 0) < RATE_AFTER_GAMES) {
                return;
            }
            getMiscStorage().set(KEY_RATE_ASKED, true).commit();
            showAlert("Enjoying the game?", "Please take a moment to rate it.", "Rate", "Later", delegate(bool ok) {
                if (ok) {
                    openStorePage(THIS_GAME_IDS);
                }
            });
        }

        public void openCosmoRun() {
            openStorePage(OTHER_GAME_IDS);
        }

        private void openStorePage(string[] ids) {
            openStorePage(ids[0], ids[1], ids[2], ids[3], ids[4], ids[5], ids[6], ids[7]);
        }

        // ---- sound ----

        public bool soundEnabled() {
            return getMiscStorage().get(KEY_SOUND, true);
        }

        public void setSoundEnabled(bool enabled) {
            getMiscStorage().set(KEY_SOUND, enabled).commit();
        }

        // ---- apples and skins ----

        public int getApples() {
            return progress.get(KEY_APPLES, 0);
        }

        public void incrApples(int apples) {
            progress.set(KEY_APPLES, getApples() + apples).commit();
        }

        /// <summary>
        /// False, and nothing spent, when there are not enough apples.
        /// </summary>
        public bool spendApples(int apples) {
            if (apples > getApples()) {
                return false;
            }
            progress.set(KEY_APPLES, getApples() - apples).commit();
            return true;
        }

        /// <summary>
        /// The stored skin while it is among the purchased ones, otherwise the default.
        /// </summary>
        public string getCurrentSkin(string defaultSkin) {
            string skin = progress.get(KEY_SKIN, defaultSkin);
            return getPurchasedSkins(defaultSkin).ContainsKey(skin) ? skin : defaultSkin;
        }

        public void setCurrentSkin(string skin) {
            progress.set(KEY_SKIN, skin).commit();
        }

        /// <summary>
        /// True when the skin is owned, already or now for its price in apples.
        /// </summary>
        public bool purchaseSkin(string skin, int price) {
            Dictionary<string, object> purchased = storedSkins();
            if (purchased.ContainsKey(skin)) {
                return true;
            }
            if (!spendApples(price)) {
                return false;
            }
            purchased[skin] = true;
            progress.set(KEY_SKINS, purchased).commit();
            return true;
        }

        /// <summary>
        /// Purchased skins by id, the default one always among them.
        /// </summary>
        public Dictionary<string, object> getPurchasedSkins(string defaultSkin) {
            Dictionary<string, object> skins = new Dictionary<string, object>(storedSkins());
            skins[defaultSkin] = true;
            return skins;
        }

        private Dictionary<string, object> storedSkins() {
            return progress.get<Dictionary<string, object>>(KEY_SKINS, null) ?? new Dictionary<string, object>();
        }

        // ---- in-app purchases ----

        private static StoreProductRequestInfo removeAdsRequest() {
            return new StoreProductRequestInfo(StoreProductRequestInfo.TYPE_NON_CONSUMABLE, PRODUCT_REMOVE_ADS);
        }

        private static StoreProductRequestInfo[] applesRequests() {
            return PRODUCT_APPLES.Select(p => new StoreProductRequestInfo(StoreProductRequestInfo.TYPE_CONSUMABLE, p.Key, p.Value)).ToArray();
        }

        public void canMakePurchase(Action<bool> cb) {
            if (!isStoreAPIAvailable()) {
                cb(false);
                return;
            }
            getStore().getStoreAvailability(cb);
        }

        /// <summary>
        /// The remove-ads price, or null when it can't be had.
        /// </summary>
        public void getPurchasePrice(Action<string> cb) {
            getProductData(removeAdsRequest(), delegate(StoreProduct product, string error) {
                cb(product != null ? product.price : null);
            });
        }

        public void makePurchase() {
            getProductData(removeAdsRequest(), delegate(StoreProduct product, string error) {
                if (product != null) {
                    buyProduct(product);
                } else if (removeAdsCallback != null) {
                    removeAdsCallback(false);
                }
            });
        }

        public void restorePurchase() {
            restorePurchases(applesRequests().Concat(new[] { removeAdsRequest() }).ToArray());
        }

        /// <summary>
        /// The apple packs by product id, or null when they can't be had.
        /// </summary>
        public void getApplesPrices(Action<Dictionary<string, StoreProduct>> cb) {
            getProductsData(applesRequests(), delegate(Dictionary<string, StoreProduct> products, string error) {
                cb(products);
            });
        }

        public void buyApples(StoreProduct product) {
            buyProduct(product);
        }

        /// <summary>
        /// removeAds hears the remove-ads purchase or restore; apples hears the apple packs.
        /// </summary>
        public void setPurchaseCallback(Action<bool> removeAds, Action<bool> apples) {
            removeAdsCallback = removeAds;
            applesCallback = apples;
        }

        protected override void onInAppCallback(bool status, string id, bool restored) {
            if (id == PRODUCT_REMOVE_ADS) {
                if (status) {
                    progress.set(KEY_ADS_REMOVED, true).commit();
                    hideAds();
                }
                if (removeAdsCallback != null) {
                    removeAdsCallback(status);
                }
                return;
            }
            int apples;
            if (status && id != null && PRODUCT_APPLES.TryGetValue(id, out apples)) {
                incrApples(apples);
            }
            if (applesCallback != null) {
                applesCallback(status);
            }
        }
    }
}
