// Stand-in for the Android native side (the Java class com.gallenia.anative.ANative on the
// device), which can't be had here. Android.send reaches onMessage through AndroidJavaClass; the
// answers go back through UnityPlayer.UnitySendMessage to the receiver object, in the reply layout
// the README gives. Every answer is worked out from what was sent before, kept in memory:
// billing (a small product catalog; pay answers unpaid unless a test switches payments on),
// game services (one local player, leaderboards, achievements, saved games, turn-based matches,
// friends), ads, alerts and toasts, sharing. What a device would show is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.unity3d.player;
using fastJSON;
using UnityEngine;

namespace com.gallenia.anative
{
    public static class ANative
    {
        private const string RECEIVER = "NativeCommReceiver";
        private const string RECEIVER_METHOD = "onNativeMessage";
        private const int GAME_LIB = 1, STORE = 2, SOCIAL = 3, MISC = 4, ADS = 5;
        private const int OK = 1, NO = 2, LOGIN_NO = 3;
        private const int NON_CONSUMABLE = 1, CONSUMABLE = 2;
        private const int TR_OK = 1, TR_ERROR = 2, TR_RESTORED = 3;
        private const string PLAYER_ID = "local-player", PLAYER_NAME = "Player";

        /// <summary>The products this store sells: id, type, title, price.</summary>
        private static readonly object[][] catalog =
        {
            new object[] { "product.remove_ads", NON_CONSUMABLE, "Remove ads", "$1.99" },
            new object[] { "product.apples_small", CONSUMABLE, "100 apples", "$0.99" },
            new object[] { "product.apples_medium", CONSUMABLE, "500 apples", "$2.99" },
            new object[] { "product.apples_large", CONSUMABLE, "1200 apples", "$4.99" }
        };

        /// <summary>The achievements this game has on the game services.</summary>
        private static readonly string[] achievementIds =
        {
            "achievement.apple_1000", "achievement.apple_5000", "achievement.apple_10000",
            "achievement.collision_15", "achievement.score_100"
        };

        /// <summary>Device settings: whether it is a TV or a tablet.</summary>
        public static bool tv, tablet;

        private static bool payments, signedIn, interstitialLoaded;
        private static int transactionCount, matchCount;
        private static readonly List<string> owned = new List<string>();
        private static readonly Dictionary<string, string> unfinished = new Dictionary<string, string>();
        private static readonly Dictionary<string, Dictionary<string, long>> leaderboards = new Dictionary<string, Dictionary<string, long>>();
        private static readonly Dictionary<string, int> achievements = new Dictionary<string, int>();
        private static readonly Dictionary<string, string> savedGames = new Dictionary<string, string>();
        private static readonly Dictionary<string, Dictionary<string, object>> matches = new Dictionary<string, Dictionary<string, object>>();
        private static readonly List<string> friends = new List<string>();

        /// <summary>A new device: nothing bought, nobody signed in, nothing saved.</summary>
        public static void reset()
        {
            tv = tablet = payments = signedIn = interstitialLoaded = false;
            transactionCount = matchCount = 0;
            owned.Clear();
            unfinished.Clear();
            leaderboards.Clear();
            achievements.Clear();
            savedGames.Clear();
            matches.Clear();
            friends.Clear();
        }

        /// <summary>Only for a test's own call: purchases go through instead of failing.</summary>
        public static void setPaymentsSucceed(bool succeed)
        {
            payments = succeed;
        }

        public static void onMessage(int component, int command, int reqId, int arg1, int arg2, string json)
        {
            var data = json == null ? new Dictionary<string, object>() : (Dictionary<string, object>)JSON.Instance.Parse(json);
            switch (component)
            {
                case GAME_LIB: gameLib(command, reqId, arg1, arg2, data); break;
                case STORE: store(command, reqId, arg1, data); break;
                case SOCIAL: log("share \"" + data["t"] + "\" " + str(data, "u")); break;
                case MISC: misc(command, reqId, data); break;
                case ADS: ads(command); break;
                default: log("unknown component " + component); break;
            }
        }

        private static void reply(int component, int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
        {
            var message = new Dictionary<string, object>
            {
                { "component", component }, { "command", command }, { "reqId", reqId },
                { "arg1", arg1 }, { "arg2", arg2 }, { "data", data }
            };
            UnityPlayer.UnitySendMessage(RECEIVER, RECEIVER_METHOD, JSON.Instance.ToJSON(message));
        }

        private static void log(string what)
        {
            Debug.Log("[device] " + what);
        }

        private static string str(Dictionary<string, object> data, string key)
        {
            object v;
            return data.TryGetValue(key, out v) ? v as string : null;
        }

        private static Dictionary<string, object> dict(params object[] keyValues)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < keyValues.Length; i += 2)
                d[(string)keyValues[i]] = keyValues[i + 1];
            return d;
        }

        private static void activity(bool on)
        {
            reply(MISC, 5, 0, on ? 1 : 0, 0, null);
        }

        // ---- Misc ----

        private static void misc(int command, int reqId, Dictionary<string, object> data)
        {
            switch (command)
            {
                case 1:
                    var version = (Assembly.GetEntryAssembly() ?? typeof(ANative).Assembly).GetName().Version;
                    reply(MISC, 1, reqId, OK, 0, dict("v", version.ToString()));
                    break;
                case 2:
                    log("toast: " + data["t"]);
                    break;
                case 3:
                    reply(MISC, 2, reqId, tv ? 1 : 0, tablet ? 1 : 0, null);
                    break;
                case 4:
                    reply(MISC, 3, reqId, 1, 1, null);
                    break;
                case 5:
                    activity(true);
                    log("alert \"" + data["t"] + "\": " + data["m"] + " [" + data["o"] + (str(data, "c") != null ? "] [" + data["c"] : "") + "] -> " + data["o"]);
                    reply(MISC, 4, reqId, OK, 0, null);
                    activity(false);
                    break;
            }
        }

        // ---- Ads ----

        private static void ads(int command)
        {
            switch (command)
            {
                case 1: log("banner shown"); break;
                case 2: log("banner hidden"); break;
                case 3:
                    interstitialLoaded = true;
                    reply(ADS, 1, 0, OK, 0, null);
                    break;
                case 4:
                    if (!interstitialLoaded)
                    {
                        reply(ADS, 2, 0, NO, 0, null);
                        break;
                    }
                    interstitialLoaded = false;
                    activity(true);
                    log("interstitial shown");
                    reply(ADS, 2, 0, OK, 0, null);
                    activity(false);
                    break;
            }
        }

        // ---- Store (billing) ----

        private static Dictionary<string, object> product(string id)
        {
            var p = catalog.FirstOrDefault(x => (string)x[0] == id);
            return p == null ? null : dict("i", p[0], "t", p[2], "p", p[3], "d", p[2]);
        }

        private static void transactions(params Dictionary<string, object>[] list)
        {
            reply(STORE, 2, 0, 0, 0, dict("a", list.Cast<object>().ToList()));
        }

        private static void store(int command, int reqId, int arg1, Dictionary<string, object> data)
        {
            switch (command)
            {
                case 1:
                    log("store page " + string.Join(" ", data.Select(p => p.Key + "=" + p.Value)));
                    break;
                case 2:
                    // Transactions the app had not finished are delivered again.
                    if (unfinished.Count > 0)
                        transactions(unfinished.Select(t => dict("s", TR_OK, "i", t.Value, "c", t.Key)).ToArray());
                    break;
                case 3:
                    if (str(data, "i") != null)
                        unfinished.Remove((string)data["i"]);
                    log("transaction finished: " + data["p"]);
                    break;
                case 4:
                    var one = product((string)data["p"]);
                    reply(STORE, 3, reqId, one != null ? OK : NO, 0, one);
                    break;
                case 5:
                    string id = (string)data["p"];
                    var row = catalog.FirstOrDefault(x => (string)x[0] == id);
                    if (!payments || row == null)
                    {
                        log("payment for " + id + " not made");
                        transactions(dict("s", TR_ERROR, "i", id));
                        break;
                    }
                    string container = "transaction-" + (++transactionCount);
                    unfinished[container] = id;
                    if ((int)row[1] == NON_CONSUMABLE && !owned.Contains(id))
                        owned.Add(id);
                    transactions(dict("s", TR_OK, "i", id, "c", container));
                    break;
                case 6:
                    // Bought non-consumables, and consumables asked for that were paid and not finished.
                    object asked;
                    var consumables = data.TryGetValue("l", out asked) ? ((List<object>)asked).Cast<string>().ToList() : new List<string>();
                    var restored = owned.Select(p => dict("s", TR_RESTORED, "i", p, "c", "restore-" + p))
                        .Concat(unfinished.Where(t => consumables.Contains(t.Value)).Select(t => dict("s", TR_RESTORED, "i", t.Value, "c", t.Key)));
                    transactions(restored.ToArray());
                    break;
                case 7:
                    reply(STORE, 4, reqId, 1, 0, null);
                    break;
                case 8:
                    reply(STORE, 5, reqId, 1, 0, null);
                    break;
                case 9:
                    var found = ((List<object>)data["l"]).Select(x => product(str((Dictionary<string, object>)x, "i"))).Where(p => p != null);
                    reply(STORE, 6, reqId, OK, 0, dict("l", found.Cast<object>().ToList()));
                    break;
            }
        }

        // ---- GameLib (game services) ----

        private static Dictionary<string, object> player(string id)
        {
            return dict("i", id, "n", id == PLAYER_ID ? PLAYER_NAME : id);
        }

        /// <summary>Scores of a leaderboard, best first, of everyone or of the player and friends.</summary>
        private static List<Dictionary<string, object>> ranking(string leaderboard, bool friendsOnly)
        {
            Dictionary<string, long> scores;
            if (!leaderboards.TryGetValue(leaderboard, out scores))
                return new List<Dictionary<string, object>>();
            var sorted = scores.Where(s => !friendsOnly || s.Key == PLAYER_ID || friends.Contains(s.Key)).OrderByDescending(s => s.Value).ToList();
            return sorted.Select((s, i) => dict("s", s.Value, "r", i + 1, "i", s.Key, "u", player(s.Key)["n"],
                "p", sorted.Count == 1 ? 100.0 : 100.0 * (sorted.Count - 1 - i) / (sorted.Count - 1))).ToList();
        }

        private static Dictionary<string, object> match(string id)
        {
            Dictionary<string, object> m;
            return id != null && matches.TryGetValue(id, out m) ? m : null;
        }

        private static Dictionary<string, object> newMatch(List<object> participants)
        {
            string id = "match-" + (++matchCount);
            matches[id] = dict("i", id, "p", participants, "t", PLAYER_ID, "s", "active");
            return matches[id];
        }

        private static void login(bool signed)
        {
            signedIn = signed;
            var me = player(PLAYER_ID);
            me["z"] = PLAYER_NAME;
            reply(GAME_LIB, 1, 0, signed ? OK : LOGIN_NO, 0, signed ? me : null);
        }

        private static void gameLib(int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
        {
            int yes = signedIn ? OK : NO;
            string lb = str(data, "l");
            var m = match(str(data, "g"));
            switch (command)
            {
                case 1: login(signedIn); break;
                case 2: login(true); break;
                case 23: login(false); break;
                case 24: reply(GAME_LIB, 23, reqId, OK, 0, null); break;
                case 29: reply(GAME_LIB, 28, reqId, OK, 0, null); break;
                case 16:
                    if (signedIn)
                    {
                        if (!leaderboards.ContainsKey(lb))
                            leaderboards[lb] = new Dictionary<string, long>();
                        long kept;
                        leaderboards[lb].TryGetValue(PLAYER_ID, out kept);
                        leaderboards[lb][PLAYER_ID] = Math.Max(kept, arg1);
                    }
                    break;
                case 17:
                    reply(GAME_LIB, 19, reqId, yes, 0, signedIn ? ranking(lb, arg1 == 1).FirstOrDefault(s => (string)s["i"] == PLAYER_ID) : null);
                    break;
                case 25:
                    var all = signedIn ? ranking(lb, str(data, "f") == "f") : new List<Dictionary<string, object>>();
                    reply(GAME_LIB, 24, reqId, yes, all.Count > arg1 + arg2 ? 1 : 0, dict("l", all.Skip(arg1).Take(arg2).Cast<object>().ToList()));
                    break;
                case 21:
                    var best = signedIn ? ranking(lb, true).FirstOrDefault(s => (string)s["i"] != PLAYER_ID) : null;
                    reply(GAME_LIB, 21, reqId, best != null ? OK : NO, 0, best);
                    break;
                case 18: log("leaderboard shown: " + lb); break;
                case 19:
                    reply(GAME_LIB, 20, reqId, yes, 0, dict("l", achievementIds.Select(a => (object)dict("i", a, "p", achievements.TryGetValue(a, out int p) ? p : 0)).ToList()));
                    break;
                case 20:
                    string a = (string)data["a"];
                    bool known = signedIn && achievementIds.Contains(a);
                    if (known)
                        achievements[a] = Math.Max(achievements.TryGetValue(a, out int had) ? had : 0, Convert.ToInt32(data["p"]));
                    reply(GAME_LIB, 22, reqId, known ? OK : NO, 0, null);
                    break;
                case 22:
                    if (signedIn)
                        log("achievements shown");
                    reply(GAME_LIB, 29, reqId, yes, 0, null);
                    break;
                case 26:
                    string name = (string)data["n"];
                    var saved = dict("n", name, "i", "save-" + name);
                    if (signedIn && savedGames.ContainsKey(name))
                        saved["s"] = savedGames[name];
                    reply(GAME_LIB, 25, 0, yes, 0, saved);
                    break;
                case 27:
                    if (signedIn)
                        savedGames[(string)data["n"]] = (string)data["s"];
                    reply(GAME_LIB, 27, reqId, yes, 0, null);
                    break;
                case 28: log("profile shown: " + data["u"]); break;
                case 30: log("event " + data["n"] + " +" + arg1); break;
                case 31: log("presence " + (arg1 == 1 ? "in game" : "away")); break;
                case 3:
                    var invited = data.TryGetValue("ids", out object ids) ? (List<object>)ids : new List<object>();
                    reply(GAME_LIB, 2, reqId, yes, 0, signedIn ? newMatch(new List<object> { PLAYER_ID }.Concat(invited).ToList()) : null);
                    break;
                case 4:
                    reply(GAME_LIB, 3, reqId, yes, 0, dict("m", matches.Values.Cast<object>().ToList()));
                    break;
                case 5:
                    var users = ((List<object>)data["i"]).Cast<string>().Where(u => u == PLAYER_ID || friends.Contains(u));
                    reply(GAME_LIB, 4, reqId, yes, 0, dict("u", users.Select(u => (object)player(u)).ToList()));
                    break;
                case 6:
                    m = match(str(data, "i"));
                    reply(GAME_LIB, 5, reqId, m != null ? OK : NO, 0, m == null ? null : dict("d", m.TryGetValue("d", out object d) ? d : null));
                    break;
                case 7:
                    if (m != null && (string)m["s"] == "active")
                    {
                        m["d"] = data["md"];
                        var next = (List<object>)data["n"];
                        var participants = (List<object>)m["p"];
                        m["t"] = next.Count > 0 && Convert.ToInt32(next[0]) < participants.Count ? participants[Convert.ToInt32(next[0])] : m["t"];
                    }
                    reply(GAME_LIB, 6, reqId, m != null && (string)m["s"] == "active" ? OK : NO, 0, m);
                    break;
                case 8:
                    if (m != null)
                    {
                        m["d"] = data["gd"];
                        m["s"] = "ended";
                    }
                    reply(GAME_LIB, 9, reqId, m != null ? OK : NO, 0, m);
                    break;
                case 9:
                    if (m != null)
                        log("nudge: " + data["m"]);
                    reply(GAME_LIB, 12, reqId, m != null ? OK : NO, 0, null);
                    break;
                case 10:
                    if (m != null && arg1 == 0)
                        matches.Remove((string)m["i"]);
                    reply(GAME_LIB, 13, reqId, m != null ? OK : NO, 0, arg1 == 1 ? m : null);
                    break;
                case 11:
                    var again = m != null && (string)m["s"] == "ended" ? newMatch((List<object>)m["p"]) : null;
                    reply(GAME_LIB, 14, reqId, again != null ? OK : NO, 0, again);
                    break;
                case 12:
                    reply(GAME_LIB, 15, reqId, m != null && matches.Remove((string)m["i"]) ? OK : NO, 0, null);
                    break;
                case 13:
                    if (m != null)
                        m["s"] = "quit";
                    reply(GAME_LIB, 16, reqId, m != null ? OK : NO, 0, null);
                    break;
                case 14:
                    reply(GAME_LIB, 17, reqId, yes, 0, dict("f", friends.Cast<object>().ToList()));
                    break;
                case 15:
                    foreach (string f in ((List<object>)data["f"]).Cast<string>())
                        if (!friends.Contains(f))
                            friends.Add(f);
                    reply(GAME_LIB, 18, reqId, OK, 0, null);
                    break;
            }
        }
    }
}
