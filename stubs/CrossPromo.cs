// Stand-in for the maker's cross-promotion service (DrarevioIntroScreen): instead of asking a server, the promo items
// (name|image|link per line) come from data/promo.txt; an image is a path under data/ (read through a file:// URL of
// this machine) or an http:// URL. IntroScreenImageCacheManager fills the scene's IntroScreenButtons with them.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DrarevioIntroScreen : MonoBehaviour {
    [Serializable]
    public class preHome {
        public List<preHomeItem> items = new List<preHomeItem>();

        [Serializable]
        public class preHomeItem {
            public string name;
            public string image; // the image's URL
            public string link;  // the store page opened on click
        }

        public static preHome Read(string path) {
            var h = new preHome();
            if (path == null || !File.Exists(path)) {
                Debug.LogError("DrarevioIntroScreen: no promo file " + path);
                return h;
            }
            foreach (string line in File.ReadAllLines(path)) {
                string[] f = line.Split('|');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || f.Length < 3)
                    continue;
                string img = f[1].Trim();
                if (!img.Contains("://"))
                    img = new Uri(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), img))).AbsoluteUri;
                h.items.Add(new preHomeItem { name = f[0].Trim(), image = img, link = f[2].Trim() });
            }
            return h;
        }
    }

    public static DrarevioIntroScreen Instance { get; private set; }

    // The scene's promo buttons, filled in order; those past the last item are cleared.
    public IntroScreenButton[] buttons;

    [NonSerialized] public preHome home;
    [NonSerialized] public List<preHome.preHomeItem> clicks = new List<preHome.preHomeItem>();

    void Awake() {
        Instance = this;
    }

    void Start() {
        home = preHome.Read(EngineHost.DataFile("promo.txt"));
        for (int i = 0; buttons != null && i < buttons.Length; i++) {
            if (!buttons[i])
                continue;
            if (i >= home.items.Count) {
                buttons[i].cleanImageAndLabelInList();
                continue;
            }
            preHome.preHomeItem item = home.items[i];
            buttons[i].itemFromApi = item;
            if (IntroScreenImageCacheManager.Instance != null)
                IntroScreenImageCacheManager.Instance.getImageCache(buttons[i], item.image, null, null, item.name, item.link);
            else
                buttons[i].setImageAndLabelInList(null, item.name, item.link);
        }
    }

    public void preHomeClick(preHome.preHomeItem item) {
        clicks.Add(item);
        Debug.Log("Promo click " + (item == null ? "-" : item.name + " " + item.link));
    }

    /// <summary>The intro's play button: leaves the intro for the main game (scene 2).</summary>
    public void Continue() {
        EngineHost.LoadScene("2");
    }
}
