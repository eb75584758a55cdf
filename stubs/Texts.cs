// Stand-in for the maker's translation library (TranslatedString, TextManager, ConfText, TextTranslation):
// translations are read from data/texts.txt ("key=text" lines under a "[Language]" header, SystemLanguage names;
// lines before any header and the first header are English, the default; "\n" in a text is a new line).
// Setting: GAME_LANGUAGE = the device's language (a SystemLanguage name, default English);
// TextManager.SetLanguage changes it at run time, as the device's settings would.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A translation key; str is its text in the current language.</summary>
[Serializable]
public class TranslatedString {
    public string key;
    public string str { get { return TextManager.translate[key]; } }
}

public static class TextManager {
    public const SystemLanguage defaultLanguage = SystemLanguage.English;

    public class Translator {
        readonly Dictionary<SystemLanguage, Dictionary<string, string>> texts = new Dictionary<SystemLanguage, Dictionary<string, string>>();
        public SystemLanguage systemLanguage { get; internal set; }

        /// <summary>The texts shown are the default language's: the language is English or has no texts.</summary>
        public bool isDefaultLanguage { get { return systemLanguage == defaultLanguage || !texts.ContainsKey(systemLanguage); } }

        /// <summary>The key's text in the current language, else in English, else the key itself.</summary>
        public string this[string key] {
            get {
                string s;
                Dictionary<string, string> d;
                if (key == null) return string.Empty;
                if (texts.TryGetValue(systemLanguage, out d) && d.TryGetValue(key, out s)) return s;
                if (texts.TryGetValue(defaultLanguage, out d) && d.TryGetValue(key, out s)) return s;
                return key;
            }
        }

        internal Translator(string path, SystemLanguage language) {
            systemLanguage = language;
            if (path == null || !File.Exists(path)) {
                Debug.LogError("TextManager: no texts file " + path);
                return;
            }
            var current = defaultLanguage;
            bool skip = false;
            foreach (string raw in File.ReadAllLines(path)) {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) {
                    SystemLanguage l;
                    skip = !Enum.TryParse(line.Substring(1, line.Length - 2).Trim(), out l);
                    if (skip) Debug.LogError("TextManager: unknown language " + line);
                    else current = l;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0 || skip) continue;
                if (!texts.ContainsKey(current)) texts[current] = new Dictionary<string, string>();
                texts[current][line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    static Translator t;
    public static Translator translate {
        get {
            if (t == null) {
                SystemLanguage l;
                if (!Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE") ?? "", true, out l))
                    l = defaultLanguage;
                t = new Translator(EngineHost.DataFile("texts.txt"), l);
            }
            return t;
        }
    }

    public static event Action OnLanguageChanged;

    static readonly List<KeyValuePair<Text, Func<string>>> affected = new List<KeyValuePair<Text, Func<string>>>();

    /// <summary>Fills text with f() now, and again after each language change (one f per text: the last one).</summary>
    public static void Affect(Text text, Func<string> f) {
        if (!text) return;
        affected.RemoveAll(p => !p.Key || p.Key == text);
        affected.Add(new KeyValuePair<Text, Func<string>>(text, f));
        text.text = f();
    }

    /// <summary>Changes the language (as the device's settings would), refills the affected texts, raises OnLanguageChanged.</summary>
    public static void SetLanguage(SystemLanguage language) {
        translate.systemLanguage = language;
        Debug.Log("TextManager language " + language + (translate.isDefaultLanguage ? " (default texts)" : ""));
        affected.RemoveAll(p => !p.Key);
        foreach (var p in affected.ToArray())
            p.Key.text = p.Value();
        if (OnLanguageChanged != null)
            OnLanguageChanged();
    }
}

/// <summary>The fonts by language (a project asset: fields set by the scene builder).</summary>
[Serializable]
public class ConfText {
    static readonly ConfText i = new ConfText();
    public static ConfText I { get { return i; } }

    public List<SystemLanguage> StandardsLanguages = new List<SystemLanguage> {
        SystemLanguage.English, SystemLanguage.French, SystemLanguage.German, SystemLanguage.Spanish,
        SystemLanguage.Italian, SystemLanguage.Portuguese, SystemLanguage.Dutch };
    public List<SystemLanguage> CustomLanguages = new List<SystemLanguage> {
        SystemLanguage.Russian, SystemLanguage.Japanese, SystemLanguage.Chinese, SystemLanguage.Korean };
    public Font fntStandard;
    public Font fntCustom;
    public Font fntDefault;
}

/// <summary>Fills lbl (default: the Text on this object) with key's translation, and again on each language change.</summary>
public class TextTranslation : MonoBehaviour {
    public enum Mode { Normal, Upper, Lower, FirstUpper }

    public string key;
    public Mode mode;
    public Text lbl;

    void Awake() {
        if (!lbl) lbl = GetComponent<Text>();
    }

    void Start() {
        translate();
        TextManager.OnLanguageChanged += translate;
    }

    void OnDestroy() {
        TextManager.OnLanguageChanged -= translate;
    }

    public virtual void translate() {
        if (lbl) lbl.text = ApplyMode(mode, TextManager.translate[key]);
    }

    public static string ApplyMode(Mode mode, string s) {
        if (string.IsNullOrEmpty(s)) return s ?? string.Empty;
        switch (mode) {
            case Mode.Upper: return s.ToUpperInvariant();
            case Mode.Lower: return s.ToLowerInvariant();
            case Mode.FirstUpper: return char.ToUpperInvariant(s[0]) + s.Substring(1);
            default: return s;
        }
    }
}
