// Stand-in for the maker's Android plugin and its sign-in/achievement service (PluginScript, PluginUtils,
// AndroidPlugin.Core/GameServices/CollectionEventManager): a plain in-process service that signs in, keeps the
// achievements (steps and unlocks) submitted while signed in, and reports them back on Achievements.load.
// The service's achievements (id=maximum steps) come from data/achievements.txt. Settings: GAME_SIGNIN=
// succeeded|failed|canceled (what signIn answers, default succeeded). Sign-in is remembered on the device
// (PlayerPrefs key "AndroidPlugin.signedIn"), so later launches are signed in silently.
global using CollectionEventManager = AndroidPlugin.CollectionEventManager;

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PluginScript {
    public class Achievment {
        public string id;
        public int maximum = 1;
        public int steps;
        public bool unlocked;

        public override string ToString() { return id + " " + steps + "/" + maximum + (unlocked ? " unlocked" : ""); }
    }

    static PluginScript i;
    public static PluginScript Instance { get { return i ?? (i = new PluginScript()); } }

    public readonly Dictionary<string, Achievment> achievments = new Dictionary<string, Achievment>();
    public readonly List<string> tracked = new List<string>();

    PluginScript() {
        string path = EngineHost.DataFile("achievements.txt");
        if (path == null || !File.Exists(path))
            return;
        foreach (string line in File.ReadAllLines(path)) {
            string l = line.Trim();
            int eq = l.IndexOf('=');
            if (l.Length == 0 || l.StartsWith("#") || eq < 0)
                continue;
            int max;
            GetAchievment(l.Substring(0, eq).Trim()).maximum = int.TryParse(l.Substring(eq + 1).Trim(), out max) ? max : 1;
        }
    }

    public void track(string s) {
        tracked.Add(s);
        Debug.Log("PluginScript track " + s);
    }

    public Achievment GetAchievment(string id) {
        Achievment a;
        if (!achievments.TryGetValue(id, out a))
            achievments[id] = a = new Achievment { id = id };
        return a;
    }

    bool SignedIn(string what, string id) {
        if (AndroidPlugin.GameServices.isSignedIn())
            return true;
        Debug.Log("PluginScript " + what + " " + id + " ignored: not signed in");
        return false;
    }

    public void submitAchievement(string id) {
        if (string.IsNullOrEmpty(id) || !SignedIn("submitAchievement", id))
            return;
        Achievment a = GetAchievment(id);
        a.unlocked = true;
        a.steps = a.maximum;
        Debug.Log("PluginScript submitAchievement " + a);
    }

    public void submitAchievementIncrement(string id, int steps) {
        if (string.IsNullOrEmpty(id) || !SignedIn("submitAchievementIncrement", id))
            return;
        Achievment a = GetAchievment(id);
        a.steps = Math.Min(a.maximum, a.steps + Math.Max(0, steps));
        a.unlocked |= a.steps >= a.maximum;
        Debug.Log("PluginScript submitAchievementIncrement +" + steps + " " + a);
    }
}

public class PluginUtils {
    static PluginUtils i;
    public static PluginUtils shared { get { return i ?? (i = new PluginUtils()); } }

    // "Never ask again" answers of the rate and share prompts.
    public PlayerPreferenceBool ask4Rate_never = new PlayerPreferenceBool { key = "PluginUtils.ask4Rate_never" };
    public PlayerPreferenceBool ask4Share_never = new PlayerPreferenceBool { key = "PluginUtils.ask4Share_never" };
}

namespace AndroidPlugin {
    public static class Core {
        public static bool IsAmazon() { return false; }
    }

    public static class CollectionEventManager {
        public static event Action eventGameServices_onSignInSucceeded;
        public static event Action eventGameServices_onSignInFailed;
        public static event Action eventGameServices_onSignInCanceled;
        public static event Action onAchievmentsSync;

        // Steps of each achievement as last loaded from the service.
        public static Dictionary<string, int> achievments_step = new Dictionary<string, int>();

        internal static void Raise(Action a) { if (a != null) a(); }
        internal static void SignInSucceeded() { Raise(eventGameServices_onSignInSucceeded); }
        internal static void SignInFailed() { Raise(eventGameServices_onSignInFailed); }
        internal static void SignInCanceled() { Raise(eventGameServices_onSignInCanceled); }
        internal static void AchievmentsSync() { Raise(onAchievmentsSync); }
    }

    public static class GameServices {
        const string Key = "AndroidPlugin.signedIn";
        public static string signInAnswer = Environment.GetEnvironmentVariable("GAME_SIGNIN") ?? "succeeded";

        public static bool isSignedIn() { return PlayerPrefs.GetInt(Key, 0) == 1; }

        public static void signIn() {
            string a = signInAnswer.ToLowerInvariant();
            Debug.Log("GameServices signIn: " + a);
            if (a == "failed" || a == "canceled") {
                PlayerPrefs.SetInt(Key, 0);
                PlayerPrefs.Save();
                if (a == "failed") CollectionEventManager.SignInFailed(); else CollectionEventManager.SignInCanceled();
                return;
            }
            PlayerPrefs.SetInt(Key, 1);
            PlayerPrefs.Save();
            CollectionEventManager.SignInSucceeded();
        }

        public static class Achievements {
            /// <summary>Fills achievments_step with the service's steps of every achievement, then raises onAchievmentsSync.</summary>
            public static void load() {
                if (!isSignedIn()) {
                    Debug.Log("GameServices Achievements.load ignored: not signed in");
                    return;
                }
                foreach (PluginScript.Achievment a in PluginScript.Instance.achievments.Values)
                    CollectionEventManager.achievments_step[a.id] = a.steps;
                Debug.Log("GameServices Achievements.load: " + CollectionEventManager.achievments_step.Count + " achievements");
                CollectionEventManager.AchievmentsSync();
            }
        }
    }
}
