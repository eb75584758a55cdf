// The start: scene 2, the main game, built in C# as its scene file holds it: the objects, their components
// and field values, the button targets (persistent calls) and blank placeholder assets.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Builds the main game scene from code through SceneKit's helpers, giving every screen the same
/// Data component. Build creates all the panels first and fills them afterwards, because each
/// screen builder takes as parameters the objects it wires to, such as the quit panel or the
/// achievements panel. BuildGame builds only the board, with a Data of its own.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Face values of the palette coins. GameArea makes one Coin per entry. In PaletteCoin the
    /// index picks the sprite and (int)Mathf.Log(value) picks the colour: 1→0, 2→0 (0.69), 5→1
    /// (1.61), 10→2 (2.30), 20→2 (2.996), 50→3 (3.91). Any value must keep that natural log below
    /// 4, so no higher than 54, to stay inside the four coins_colors.
    /// </summary>
    static readonly int[] CoinValues = { 1, 2, 5, 10, 20, 50 };

    /// <summary>
    /// The order of steps matters. Data exists before any screen, because buttons are wired to it.
    /// Every panel exists before the builders run, because Home needs the quit and achievements
    /// panels. InGame must run before data.pause reads game.pauseGO. captureAll opens on the game
    /// instead of home.
    /// </summary>
    public static void Build(bool captureAll)
    {
        // The three fonts are assigned first, ahead of every label built below.
        ConfText.I.fntStandard = Font("font_standard");
        ConfText.I.fntCustom = Font("font_custom");
        ConfText.I.fntDefault = Font("font_default");

        var cam = MainCamera();
        var canvas = Canvas();
        var ui = canvas.GetComponent<UI>();
        // Passing a null parent puts Data at the root. Its ui and game fields are filled here;
        // BuildGame leaves them unset.
        var data = BuildData(null);
        data.ui = ui;
        // The observers point at Data's counters by field name, so Data has to exist first.
        Observers(data);

        // The returned BGScroll is handed on to the pack selector and the level selector.
        var bgs = Background(canvas);
        // The game screen starts active (its coins find their texts) with Game disabled, under the menus.
        var ingame = Panel("InGame", canvas);
        // Menus and Achievements are stretched holders. Their child panels come later in sibling
        // order than InGame, so uGUI draws them on top.
        var menus = Go("Menus", canvas);
        Stretch(menus);
        var home = Panel("Home", menus);
        var packSelector = Panel("PackSelector", menus);
        var levelSelector = Panel("LevelSelector", menus);
        var goodjob = Panel("GoodJob", menus);
        var achievements = Go("Achievements", canvas);
        Stretch(achievements);
        // The banner, the money indicator and the popup panels come last under the canvas, so they
        // draw over the game and the menus.
        var banner = Image("Banner", canvas, "banner");
        var money = Image("MoneyIndicator", canvas, "money");
        var quit = Panel("Quit", canvas);
        var locked = Panel("Locked", canvas);
        var noMoney = Panel("NoMoney", canvas);
        var noVideo = Panel("NoVideo", canvas);
        var rate = Panel("Rate", canvas);
        var share = Panel("Share", canvas);

        // The achievements panel is built first because Home's toggle opens it. PackSelector
        // returns the Difficulty page, which LevelSelector then reads.
        var achievementsPanel = Achievements(achievements, data);
        var play = Home(home, data, quit, achievementsPanel);
        var page = PackSelector(packSelector, data, cam, bgs, ui);
        LevelSelector(levelSelector, data, page, cam, bgs);
        var game = InGame(ingame, data, cam, canvas.GetComponent<CanvasScaler>());
        // Stored on the game before Build decides which screen opens.
        game.captureAll = captureAll;
        data.game = game;
        GoodJob(goodjob, data);
        // Message skips its OK toggle only for a panel named "Quit". The No button added here is
        // therefore the quit panel's only way out, and it calls Data.QuitToHome.
        Message(quit, "res_quit_ask");
        Label("Text", Button("No", quit, data, "QuitToHome", null).gameObject, "res_no");
        Message(locked, "res_locked");
        Message(noMoney, "res_no_money");
        Message(noVideo, "res_no_video");
        // The rate and share prompts get a composed text and two closing buttons instead of a
        // plain message.
        Prompt(rate, "res_rate", "res_rate_now");
        Prompt(share, "res_share", "res_share_now");

        var pt = Child<PageTransition>("PageTransition", canvas);
        Stretch(pt.gameObject);
        pt.c = cam;
        // The shadow colour is black at half opacity.
        pt.speed = 1;
        pt.color_shadow = new Color(0, 0, 0, 0.5f);
        // The page turns when the player leaves the home screen.
        On(play, pt, "StartAnimate");

        // The ads control sits on the menus holder and is given an AdsSprite on the banner image.
        Add<AdsControl>(menus).ads = Add<AdsSprite>(banner.gameObject);
        Add<EnableOnMoneyChange>(data.gameObject).g = money.gameObject;
        // The money indicator starts hidden.
        money.gameObject.SetActive(false);
        Add<MusiqueAmbiances>(data.gameObject, m =>
        {
            // The menu music clip is marked as music, 60 long, next to a 2-long good-job effect.
            m.musique_menu = new RefAudioClip { name = "musique_menu", length = 60, music = true };
            m.sfx_goodJob = Clip("sfx_goodJob", 2);
        });
        // Two test groups weighted 1:1, so each gets half.
        Add<ABTesting>(data.gameObject, a => { a.ngroups = 2; a.repartitions = new[] { 1, 1 }; a.version = "1"; });
        Add<MyCloud>(data.gameObject);

        // Home is assigned to both the home and Home fields.
        data.home = data.Home = home;
        data.packSelector = packSelector;
        data.levelSelector = levelSelector;
        data.ingame = ingame;
        data.goodjob = goodjob;
        // Read from the game, because InGame created the pause panel and set it there.
        data.pause = game.pauseGO;
        data.Quit = quit;
        data.Locked = locked;
        data.Pan_noMoney = noMoney;
        data.Pan_noVideo = noVideo;
        data.ask4Rate = rate;
        data.ask4Share = share;

        // Every popup and secondary screen starts hidden. InGame, the menus and achievements
        // holders, the banner and the money holder's parent are not in this list.
        foreach (var p in new[] { packSelector, levelSelector, goodjob, quit, locked, noMoney, noVideo, rate, share })
            p.SetActive(false);
        // The capture tool opens on the game screen.
        home.SetActive(!captureAll);
        // In normal play the Game component starts disabled while its screen object stays active.
        game.enabled = captureAll;
    }

    // The Game object with its board, coin palette and texts, under parent; Data is built too (as a root).
    // Used by the generator tool scene.
    public static Game BuildGame(Transform canvas)
    {
        // Unlike Build, this leaves Data's ui, game and observers unset. It also makes a new root
        // camera on every call.
        var data = BuildData(null);
        return GameArea(canvas.gameObject, data, MainCamera(), canvas.GetComponent<CanvasScaler>());
    }

    /// <summary>
    /// Creates Data under parent and gives every preference its storage key and default. The field
    /// names set here are the strings that Ref calls elsewhere pass (soundVolume, soundMusic,
    /// lastHint, Money, achievment_Rang and the achi_ counters), so renaming a field means changing
    /// those strings too.
    /// </summary>
    public static Data BuildData(Transform parent)
    {
        var d = Add<Data>(Go("Data", parent));
        d.coins_sprites = Sprites("coin", 6);
        // Exactly four colours. PaletteCoin indexes them by the log of a coin value, and the
        // roulette uses them with four matching weights.
        d.coins_colors = new[] { new Color(0.72f, 0.45f, 0.2f, 1), new Color(0.8f, 0.6f, 0.3f, 1), new Color(0.75f, 0.75f, 0.78f, 1), new Color(1f, 0.84f, 0f, 1) };

        // Pref makes an int preference with the given default.
        d.currentDifficulty = Pref("currentDifficulty", 0);
        // Size 5 matches the five difficulty titles and ds.nbr_difficulties. The 100 in
        // currentLevel matches LevelList.nbr.
        d.currentPack = new PlayerPreferenceArrayIntPackaged { key = "currentPack", size = 5 };
        d.currentLevel = new PlayerPreferenceArray2DIntPackaged { key = "currentLevel", size1 = 5, size2 = 100 };
        d.CountLevelDone = new PlayerPreferenceArray2DIntPackaged { key = "CountLevelDone", size1 = 5, size2 = 30 };
        d.CountLevelDoneDifficulty = new PlayerPreferenceArrayIntPackaged { key = "CountLevelDoneDifficulty", size = 5 };
        // Three dimensions of 5, 30 and 100. The 30 is above every nbr_packs entry (at most 3).
        d.LevelDone = new PlayerPreferenceArray3DBoolPackaged { key = "LevelDone", size1 = 5, size2 = 30, size3 = 100 };
        d.PackBought = new PlayerPreferenceArray2DBool { key = "PackBought" };
        d.savedGame = new PlayerPreferenceString { key = "savedGame", defaultValue = "" };
        // A new player's money starts at 20.
        d.Money = new PlayerPreferenceTransaction { key = "Money", defaultValue = 20 };
        d.numberMix = Pref("numberMix", 0);
        d.seedMix = Pref("seedMix", 0);
        // The quest index defaults to -1, outside any valid index; the quest goal defaults to 1.
        d.achievment_quest_index = Pref("achievment_quest_index", -1);
        d.achievment_quest_start = Pref("achievment_quest_start", 0);
        d.achievment_quest_goal = Pref("achievment_quest_goal", 1);
        d.achievment_Rang = new PlayerPreferenceArrayIntPackaged { key = "achievment_Rang", size = 5 };
        d.achi_count_total_games = Pref("achi_count_total_games", 0);
        d.achi_count_total_hint = Pref("achi_count_total_hint", 0);
        d.achi_count_total_coins = Pref("achi_count_total_coins", 0);
        d.achi_count_total_levels_without_hint = Pref("achi_count_total_levels_without_hint", 0);
        d.achi_count_total_levels_time = Pref("achi_count_total_levels_time", 0);
        d.fst = new PlayerPreferenceBool { key = "fst" };
        d.soundVolume = new PlayerPreferenceFloat { key = "soundVolume", defaultValue = 1 };
        d.soundMusic = new PlayerPreferenceFloat { key = "soundMusic", defaultValue = 1 };
        d.lastHint = new PlayerPreferenceDateTime { key = "lastHint" };

        // Empty until Home fills them. BuildGame keeps them empty.
        d.signin_ = new GameObject[0];
        d.signout_ = new GameObject[0];
        d.sfx_money = Clip("sfx_money", 0.5f);
        // Reads levels.txt and drops lines that are empty or only whitespace ("  " trims to "").
        // The kept lines are not trimmed. ReadAllLines throws if the file is missing.
        d.strlevels = File.ReadAllLines(EngineHost.DataFile("levels.txt")).Where(l => l.Trim() != "").ToArray();
        // Five entries, one per difficulty page: 3 for the first and 2 for each of the rest, 11 in
        // all.
        d.nbr_packs = new[] { 3, 2, 2, 2, 2 };
        d.achi_finish_pack = "achi_finish_pack";
        // Empty here; GoodJob replaces it with three centres.
        d.centers_particules = new Vector2[0];
        return d;
    }

    static Camera MainCamera()
    {
        // The camera is created at the root with no tag or settings applied here.
        return new GameObject("Main Camera").AddComponent<Camera>();
    }

    static GameObject Canvas()
    {
        // The cast picks the Transform overload for a root object.
        var c = Go("Canvas", (Transform)null);
        var cs = Add<CanvasScaler>(c);
        // Portrait reference of 1080×1920. A match of 0.5 weighs width and height equally when the
        // screen's aspect differs.
        cs.referenceResolution = new Vector2(1080, 1920);
        cs.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        cs.matchWidthOrHeight = 0.5f;
        // Build takes this UI back through GetComponent on the canvas.
        Add<UI>(c);
        return c;
    }

    static BGScroll Background(GameObject canvas)
    {
        var img = Add<RawImage>(Go("Background", canvas));
        Stretch(img.gameObject);
        // A blank 2048×2048 placeholder texture named "background".
        img.texture = new Texture2D(2048, 2048) { name = "background" };
        var b = Add<BGScroll>(img.gameObject);
        b.bg = img;
        return b;
    }

    // Home: title, logo silhouette, roulette, waves, play, achievements (with its badge), sound, music, quit,
    // sign-in state and the help pages.
    static Button Home(GameObject home, Data data, GameObject quit, GameObject achievementsPanel)
    {
        Label("Title", home, "app_name");
        var logo = Go("Logo", home);
        var col = Add<PolygonCollider2D>(logo);
        // The logo collider is an octagon inscribed in the unit square: point i sits at angle
        // i×45° on a circle of radius 0.5 around (0.5, 0.5). i=0 gives (1, 0.5), i=2 gives (0.5,
        // 1), i=4 gives (0, 0.5).
        var pts = new Vector2[8];
        for (int i = 0; i < 8; i++)
            pts[i] = new Vector2(0.5f + 0.5f * Mathf.Cos(i * Mathf.PI / 4), 0.5f + 0.5f * Mathf.Sin(i * Mathf.PI / 4));
        col.SetPath(0, pts);
        Add<silhouette2D>(logo, s => { s.col = col; s.s = Sprite("logo"); });
        Child<RouletteGFX>("Roulette", home, r =>
        {
            r.colors = data.coins_colors;
            // One weight per coin colour, all equal.
            r.weights = new[] { 1, 1, 1, 1 };
            r.s = Sprite("roulette");
        });
        Child<vaguelette>("Waves", home, w => { w.n = 6; w.s = Sprite("wave"); });

        // Calls Data.Home2PackSelector when clicked.
        var play = Button("Play", home, data, "Home2PackSelector", null);
        Label("Text", play.gameObject, "res_play");
        Add<animJump>(Image("Arrow", play.gameObject, "arrow").gameObject);

        // The toggle targets the achievements panel. It passes true where the close buttons
        // elsewhere pass false.
        var ach = Toggle("Achievements", home, achievementsPanel, true);
        Label("Text", ach.gameObject, "res_achievements");
        Add<PastilleAchievments>(Image("Pastille", ach.gameObject, "pastille").gameObject);

        VolumeButton("Sound", home, data, "soundVolume");
        VolumeButton("Music", home, data, "soundMusic");

        // The quit toggle shows the quit panel and also hides home; the quit panel's No button
        // later calls QuitToHome.
        var q = Toggle("Quit", home, quit, true);
        On(q, home, "SetActive", false);
        Label("Text", q.gameObject, "res_quit");

        // Each sign-in state is one label object. They replace the empty arrays that BuildData
        // set.
        data.signin_ = new[] { Label("SignedIn", home, "res_sign_out").gameObject };
        data.signout_ = new[] { Label("SignedOut", home, "res_sign_in").gameObject };

        // The help pages' bar runs along the bottom of the screen; its drag start and end reach PagedScrollBar.SetDrag.
        var bar = Add<Scrollbar>(Go("HelpPages", home));
        // Anchored across the full bottom edge, 40 high, 150 above the bottom.
        var barRect = Rect(bar.gameObject);
        barRect.anchorMin = Vector2.zero;
        barRect.anchorMax = new Vector2(1, 0);
        barRect.sizeDelta = new Vector2(0, 40);
        barRect.anchoredPosition = new Vector2(0, 150);
        // Three help pages.
        var paged = Add<PagedScrollBar>(bar.gameObject, p => { p.number = 3; p.s = bar; });
        var trigger = Add<EventTrigger>(bar.gameObject);
        // Two persistent entries: BeginDrag calls SetDrag(true) and EndDrag calls SetDrag(false),
        // so a drag is bracketed by the two calls.
        foreach (var (id, drag) in new[] { (EventTriggerType.BeginDrag, true), (EventTriggerType.EndDrag, false) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddPersistentCall(paged, "SetDrag", drag);
            trigger.triggers.Add(entry);
        }
        return play;
    }

    /// <summary>
    /// The button's name drives its keys. "Sound" gives the text key "res_sound" and the image
    /// "sound_off"; "Music" gives "res_music" and "music_off".
    /// </summary>
    static void VolumeButton(string name, GameObject parent, Data data, string pref)
    {
        // The button has no target of its own. The click reaches ChangeControlVolume.OnClick
        // through On.
        var b = Button(name, parent, null, null);
        Label("Text", b.gameObject, "res_" + name.ToLower());
        var c = Add<ChangeControlVolume>(b.gameObject);
        // Each Ref call makes a separate field object pointing at the same Data field named by
        // pref.
        c.volume = Ref<ScriptFieldPlayerPreferenceFloat>(data, pref);
        On(b, c, "OnClick");
        var off = Image("Off", b.gameObject, name.ToLower() + "_off");
        Add<ControlVolumeImage>(b.gameObject, v =>
        {
            v.volume = Ref<ScriptFieldPlayerPreferenceFloat>(data, pref);
            v.toEnable = off;
            // The off image's state is tied to the value false.
            v.valueToEnable = false;
        });
    }

    // Pack selector: the difficulty pages (one page, cloned to nbr_difficulties by Difficultys), back, and the
    // packs wheel with its dotted links.
    static Difficulty PackSelector(GameObject panel, Data data, Camera cam, BGScroll bgs, UI ui)
    {
        var ds = Add<Difficultys>(Go("Difficultys", panel));
        Stretch(ds.gameObject);
        // Five difficulties, matching the sizes used in BuildData.
        ds.nbr_difficulties = 5;
        ds.bgs = bgs;
        ds.ui = ui;
        // The single page is kept as ds.difficulty, returned to Build and passed on to the level
        // selector.
        var page = DifficultyPage(ds.gameObject, data, cam, bgs);
        ds.difficulty = page;
        Label("Text", Button("Back", panel, data, "PackSelector2Home", null).gameObject, "res_back");

        var wheel = Go("PacksWheel", panel);
        Size(wheel, 1080, 600, 0, -600);
        var packs = Add<Packs>(wheel);
        // Three packs on the wheel, the same as nbr_packs' first entry.
        packs.nPacks = 3;
        packs.pts = Child<pointillés>("Dots", wheel, p =>
        {
            p.from = new List<RectTransform>();
            p.to = new List<RectTransform>();
            p.s = Sprite("dot");
        });
        Stretch(packs.pts.gameObject);
        // The wheel's tile is a prefab: kept under an inactive root, out of the screens.
        var prefabs = Go("Prefabs", (Transform)null);
        // The wheel tile points at the page but gets no band material.
        packs.packPrefab = PackTile("PackPrefab", prefabs, page);
        // The dotted links read a tile's offsetMin as its place from the wheel's lower left corner.
        Rect(packs.packPrefab.gameObject).anchorMin = Rect(packs.packPrefab.gameObject).anchorMax = Vector2.zero;
        // The root is hidden only after the tile is built under it.
        prefabs.SetActive(false);
        return page;
    }

    /// <summary>
    /// Builds the one difficulty page. Every sprite set has five entries, one per difficulty; the
    /// fifth title is the mix.
    /// </summary>
    static Difficulty DifficultyPage(GameObject parent, Data data, Camera cam, BGScroll bgs)
    {
        var go = Go("Difficulty", parent);
        Stretch(go);
        var d = Add<Difficulty>(go);
        d.difficulties_sprites = Sprites("difficulty", 5);
        d.titles = new[] { "easy", "medium", "hard", "expert", "mix" }
            .Select(k => new TranslatedString { key = "res_difficulty_" + k }).ToArray();
        d.worlds_sprites = Sprites("world", 5);
        d.worlds_tobuy_sprites = Sprites("world_tobuy", 5);
        d.worlds_tobuy_cannot_sprites = Sprites("world_tobuy_cannot", 5);
        d.worlds_sprites_locked = Sprites("world_locked", 5);
        d.worlds_current_sprites = Sprites("world_current", 5);
        d.worlds_complete_sprites = Sprites("world_complete", 5);
        // Three shades of the same five colours, at intensities 0.3, 0.6 and 1.
        d.colors1 = Colors(0.3f);
        d.colors2 = Colors(0.6f);
        d.titresColor = Colors(1f);

        d.titleBG1 = Image("TitleBG1", go);
        d.titleBG2 = Image("TitleBG2", go);
        d.title = Add<CustomText>(Go("Title", go));
        d.icon = new List<Image> { Image("Icon", go) };
        d.boule_prev = Image("BoulePrev", go, "boule");
        d.imgPrev = Image("ImgPrev", go);
        d.boule_next = Image("BouleNext", go, "boule");
        d.imgNext = Image("ImgNext", go);
        // Prev and Next call OnPrev and OnNext on this Difficulty itself, labelled "<" and ">".
        d.btnPrev = Button("Prev", go, d, "OnPrev", "<").gameObject;
        d.btnNext = Button("Next", go, d, "OnNext", ">").gameObject;
        // Band runs before the pack tiles so that both tiles share its material.
        var band = Band(d, go, cam);

        var scroll = Scroll(go);
        d.scroll = scroll;
        d.container = scroll.content;
        // bg and bgs are the same BGScroll.
        d.bg = d.bgs = bgs;
        // The page holds the first two packs; Difficulty clones them for the others.
        d.packs = new List<pack> { PackTile("Pack", scroll.content.gameObject, d, band), PackTile("Pack2", scroll.content.gameObject, d, band) };

        var mix = Go("Mix", go);
        d.mixMeButton = mix;
        // The mix button calls Data.Mix.
        d.mixButton = Button<AdvancedButton>("MixButton", mix, data, "Mix");
        Label("Text", d.mixButton.gameObject, "res_buy_mix");
        d.mixMePrice = Text("Price", mix, "");
        var coin = Image("Coin", mix, "coin");
        Size(coin.gameObject, 60, 60);
        // The coin's size is kept by a hidden reference rect, since agauche moves the coin's own rect.
        var coinSize = Size(Go("CoinSize", mix), 60, 60);
        coinSize.gameObject.SetActive(false);
        Add<agauche>(coin.gameObject, a => { a.de = d.mixMePrice.rectTransform; a.baseSize = coinSize; });
        return d;
    }

    /// <summary>
    /// The band is optional; the wheel's prefab tile keeps a null material. Tiles are 400×200.
    /// </summary>
    static pack PackTile(string name, GameObject parent, Difficulty page, Material band = null)
    {
        var go = Go(name, parent);
        Size(go, 400, 200);
        var p = Add<pack>(go);
        p.imgBG = Add<Image>(go);
        p.imgBG.material = band;
        p.button = Add<AdvancedButton>(go);
        p.title = Text("Title", go, "");
        p.priceTxt = Text("Price", go, "");
        p.difficulty = page;
        p.buySound = Clip("sfx_buy", 1);
        p.clickSound = Clip("sfx_click", 0.2f);
        return p;
    }

    // ControlScroll's band: the list shows between its top and bottom titles, through the material of its items' images.
    static Material Band(ControlScroll c, GameObject go, Camera cam)
    {
        // Top is a zero-height line across the full width, 300 below the top edge; Bottom is the
        // same 300 above the bottom edge. These match the 300 insets in Scroll, so the band edges
        // line up with the list's viewport.
        var top = Rect(Go("Top", go));
        top.anchorMin = new Vector2(0, 1);
        top.anchorMax = new Vector2(1, 1);
        top.sizeDelta = Vector2.zero;
        top.anchoredPosition = new Vector2(0, -300);
        var bottom = Rect(Go("Bottom", go));
        bottom.anchorMin = Vector2.zero;
        bottom.anchorMax = new Vector2(1, 0);
        bottom.sizeDelta = Vector2.zero;
        bottom.anchoredPosition = new Vector2(0, 300);
        c.TopTitle = top;
        c.BottomTitle = bottom;
        c.cam = cam;
        // A single new material named band, returned so that every item image uses that same
        // instance.
        c.materiaux = new[] { new Material { name = "band" } };
        return c.materiaux[0];
    }

    /// <summary>
    /// Fills the parent minus 300 at the top and the bottom. The scroll's own rect serves as the
    /// viewport, and only vertical scrolling is on.
    /// </summary>
    static ScrollRect Scroll(GameObject parent)
    {
        var s = Add<ScrollRect>(Go("Scroll", parent));
        var r = Stretch(s.gameObject);
        r.offsetMin = new Vector2(0, 300);
        r.offsetMax = new Vector2(0, -300);
        s.viewport = r;
        s.content = Rect(Go("Container", s.gameObject));
        s.horizontal = false;
        return s;
    }

    // Level selector: LevelList with its two Level prototypes (the other 98 are their clones).
    static void LevelSelector(GameObject panel, Data data, Difficulty page, Camera cam, BGScroll bgs)
    {
        var l = Add<LevelList>(panel);
        l.difficulty = page;
        l.titleBG1 = Image("TitleBG1", panel);
        l.titleBG2 = Image("TitleBG2", panel);
        l.title = Add<CustomText>(Go("Title", panel));
        l.difficultyImage = new List<Image> { Image("DifficultyIcon", panel) };
        var band = Band(l, panel, cam);
        var scroll = Scroll(panel);
        l.scroll = scroll;
        l.container = scroll.content;
        l.bg = bgs;
        // A hundred levels, matching currentLevel's second size. Rows are 150 high for buttons 140
        // high.
        l.nbr = 100;
        l.height = 150;
        // Both prototypes get the band material; they differ in their sprite prefixes, level_a and
        // level_b.
        l.prefabLevel1 = LevelButton("Level1", scroll.content.gameObject, "level_a", band);
        l.prefabLevel2 = LevelButton("Level2", scroll.content.gameObject, "level_b", band);
        Label("Text", Button("Back", panel, data, "LevelSelector2PackSelector", null).gameObject, "res_back");
    }

    /// <summary>
    /// Makes a level button whose click calls Level.Run through a persistent call.
    /// </summary>
    static Level LevelButton(string name, GameObject parent, string sprites, Material band)
    {
        var go = Go(name, parent);
        Size(go, 200, 140);
        var l = Add<Level>(go);
        l.bg = Add<Image>(go);
        l.bg.material = band;
        Add<Button>(go).onClick.AddPersistentCall(l, "Run");
        l.txt = Text("Text", go, "");
        // Each set has five sprites, for example level_a_todo_0 to level_a_todo_4.
        l.Todo = Sprites(sprites + "_todo", 5);
        l.Done = Sprites(sprites + "_done", 5);
        l.Locked = Sprites(sprites + "_locked", 5);
        l.Current = Sprites(sprites + "_current", 5);
        l.txtColorTodo = Color.white;
        // Done levels use the gold that is also the fourth coin colour.
        l.txtColorDone = new Color(1f, 0.84f, 0f, 1);
        return l;
    }

    // The board (Game with its GridLayoutGroup and AspectRatioFitter, moved by MoveMe, with a parallax
    // layer), the coin palette, the trash, the time and info texts and the drag layer.
    static Game GameArea(GameObject parent, Data data, Camera cam, CanvasScaler cs)
    {
        var area = Go("GameArea", parent);
        var ar = Stretch(area);
        // The board area fills its parent minus 400 at the bottom and 250 at the top.
        ar.offsetMin = new Vector2(0, 400);
        ar.offsetMax = new Vector2(0, -250);
        var paralax = Image("ParalaxBG", area, "paralax");
        var pr = Rect(paralax.gameObject);
        // A centred column the full height of the area, 1600 wide, more than the 1080 reference
        // width.
        pr.anchorMin = new Vector2(0.5f, 0);
        pr.anchorMax = new Vector2(0.5f, 1);
        pr.sizeDelta = new Vector2(1600, 0);
        var movable = Rect(Go("Movable", area));
        var grid = Go("Grid", movable);
        Stretch(grid);
        Add<GridLayoutGroup>(grid);
        Add<AspectRatioFitter>(grid);
        // Game sits on the grid, next to the GridLayoutGroup and the AspectRatioFitter. Movable,
        // the grid's parent, is what MoveMe and Paralax are given.
        var g = Add<Game>(grid);
        Add<Paralax>(paralax.gameObject, p => { p.g = g; p.r_parent = ar; p.r = pr; p.r_orig = movable; });
        var moveme = Add<MoveMe>(area, m => { m.cam = cam; m.r = movable; m.g = g; m.cs = cs; });

        g.sfx_piece_posee = Clip("sfx_piece_posee", 0.2f);
        g.sfx_piece_enlevee = Clip("sfx_piece_enlevee", 0.2f);
        g.sfx_piece_delete = Clip("sfx_piece_delete", 0.2f);
        g.colorSelected = new Color(1, 1, 1, 0.5f);
        g.bgEmptyCell = Sprite("bgEmptyCell");
        g.bgSum_left = Sprite("bgSum_left");
        g.bgSum_top = Sprite("bgSum_top");
        g.bgSum_left_off = Sprite("bgSum_left_off");
        g.bgSum_top_off = Sprite("bgSum_top_off");
        g.bgSum_left_right = Sprite("bgSum_left_right");
        g.bgSum_top_right = Sprite("bgSum_top_right");
        g.bgSum_left_wrong = Sprite("bgSum_left_wrong");
        g.bgSum_top_wrong = Sprite("bgSum_top_wrong");
        g.bgCadreLeft = Sprite("bgCadreLeft");
        g.bgCadreBottomLeft = Sprite("bgCadreBottomLeft");
        g.bgCadreCornerBottomLeft = Sprite("bgCadreCornerBottomLeft");
        g.bgCadre = Sprite("bgCadre");
        g.bgCadreU = Sprite("bgCadreU");
        g.cellKeyfont = Font("cellKeyfont");
        // The grid's parent is stored under two fields, and the stretched area as its parent.
        g.recttransform_parent = movable;
        g.movableParent = movable;
        g.movableParentParent = ar;
        g.moveme = moveme;

        // The palette: one slot per coin, squares as high as the bar (gridsize).
        var palette = Go("Coins", parent);
        var pal = Rect(palette);
        pal.anchorMin = Vector2.zero;
        pal.anchorMax = new Vector2(1, 0);
        pal.sizeDelta = new Vector2(0, 200);
        pal.anchoredPosition = new Vector2(0, 250);
        // The palette is a bottom-anchored bar across the full width, 200 high, raised 250.
        Add<GridLayoutGroup>(palette).constraintCount = 1;
        Add<gridsize>(palette);
        // Created after the board and the palette, so it comes later in sibling order and draws
        // above both. Every coin receives it.
        var space = Go("spaceForDrag", parent);
        Stretch(space);
        g.all_coins = new List<Coin>();
        // One coin per CoinValues entry, passing its index.
        for (int i = 0; i < CoinValues.Length; i++)
            g.all_coins.Add(PaletteCoin(palette, space.transform, g, data, i));

        // The trash gets the game, and the time and info texts start empty.
        Add<Trash>(Image("Trash", parent, "trash").gameObject).g = g;
        g.textTime = Text("Time", parent, "");
        g.text_info = Text("Info", parent, "");
        return g;
    }

    // A palette coin, wired as Coin's edit-mode pass leaves it in the scene: names, text, sprite, colour.
    static Coin PaletteCoin(GameObject palette, Transform space, Game g, Data data, int i)
    {
        int v = CoinValues[i];
        // The slot and the coin share a name, for example coin5 inside coin5. The slot becomes the
        // coin's origPieceTransform.
        var slot = Go("coin" + v, palette);
        var go = Go("coin" + v, slot);
        Stretch(go);
        var img = Add<Image>(go);
        // With six coin values, i % 6 equals i. The modulo keeps a seventh value on sprite 0.
        img.sprite = data.coins_sprites[i % 6];
        // Worked examples: v=10 gives Log 2.30, so colour 2; v=50 gives 3.91, so colour 3.
        img.color = data.coins_colors[(int)Mathf.Log(v)];
        // The text is the value itself, for example "20".
        Stretch(Text("Text", go, "" + v).gameObject);
        var c = Add<Coin>(go);
        c.value = v;
        c.me = Rect(go);
        c.g = g;
        c.img = img;
        c.indice = i;
        c.spaceForDrag = space;
        c.origPieceTransform = slot.transform;
        c.configs = new List<bool>();
        return c;
    }

    // In game: the board, hints, pause (resume, levels, solution), the solution popup and the good-job banner.
    static Game InGame(GameObject panel, Data data, Camera cam, CanvasScaler cs)
    {
        var g = GameArea(panel, data, cam, cs);

        // The button has no target. Clicks go through On to HintButton.Clicked, whose OnClick then
        // calls Game.HintEldavan.
        var hb = Button("HintButton", panel, null, null);
        var h = Add<HintButton>(hb.gameObject);
        On(hb, h, "Clicked");
        h.lastHint = Ref<ScriptFieldPlayerPreferenceDateTime>(data, "lastHint");
        h.base_ok = Sprite("hint_ok");
        h.base_video = Sprite("hint_video");
        h.base_please_wait = Sprite("hint_please_wait");
        h.icn_ampoule_off = Image("BulbOff", hb.gameObject, "bulb_off");
        h.icn_amoule_on = Image("BulbOn", hb.gameObject, "bulb_on");
        h.bg = hb.GetComponent<Image>();
        h.maxdt = 1;
        // The fill amount is kept between 0.1 and 0.9.
        h.fillAmountMin = 0.1f;
        h.fillAmountMax = 0.9f;
        h.OnClick.AddPersistentCall(g, "HintEldavan");
        g.HintButton = hb.gameObject;
        // The Deduce button calls Game.HintIntelligent.
        var deduce = Button("Deduce", panel, g, "HintIntelligent", null);
        Label("Text", deduce.gameObject, "res_hint");

        var banner = Label("GoodJobBanner", panel, "res_good_job").gameObject;
        data.Pan_ingameGoodJob = banner;

        var pause = Panel("Pause", panel);
        // Set here so that Build can copy it into data.pause.
        g.pauseGO = pause;
        // Two calls per click: Pause calls Game.Pause and shows the panel, Resume calls UnPause
        // and hides it.
        var pb = Button("PauseButton", panel, g, "Pause", null);
        On(pb, pause, "SetActive", true);
        Label("Text", pb.gameObject, "res_pause");
        Label("Title", pause, "res_pause");
        var resume = Button("Resume", pause, g, "UnPause", null);
        On(resume, pause, "SetActive", false);
        Label("Text", resume.gameObject, "res_resume");
        Label("Text", Button("Levels", pause, data, "inGame2LevelSelector", null).gameObject, "res_levels");

        var popup = Panel("SolutionPopup", panel);
        var sp = Add<SolutionPopup>(popup);
        sp.popupGO = popup;
        sp.pause = pause;
        sp.txt = Text("Count", popup, "");
        sp.txt2 = Add<CustomText>(Go("Label", popup));
        sp.translated = new TranslatedString { key = "res_ask_solution" };
        // The Watch button is added with no click target.
        sp.btn = Button<AdvancedButton>("Watch", popup, null, null);
        // The close toggle hides its own popup.
        Toggle("Close", popup, popup, false, "x");
        // Sits in the pause panel and opens the solution popup through
        // SolutionPopup.EnableSolutionPopup.
        Label("Text", Button("Solution", pause, sp, "EnableSolutionPopup", null).gameObject, "res_solution");

        // Hidden only after all of their children are built.
        banner.SetActive(false);
        pause.SetActive(false);
        popup.SetActive(false);
        return g;
    }

    // Good job: money won, next/retry/back, and the particles.
    static void GoodJob(GameObject panel, Data data)
    {
        Label("Title", panel, "res_good_job");
        data.goodJobMoneyIncr = Text("MoneyIncr", panel, "");
        // Next calls OnGoodJobLoadNext and is kept as data.nextButton; Retry and Back call
        // OnGoodJobRetry and OnGoodJobGoBack.
        var next = Button("Next", panel, data, "OnGoodJobLoadNext", null);
        Label("Text", next.gameObject, "res_next");
        Add<animLeftRight>(Image("Arrow", next.gameObject, "arrow").gameObject);
        data.nextButton = next.gameObject;
        Label("Text", Button("Retry", panel, data, "OnGoodJobRetry", null).gameObject, "res_retry");
        Label("Text", Button("Back", panel, data, "OnGoodJobGoBack", null).gameObject, "res_levels");

        var go = Go("Particles", panel);
        Stretch(go);
        var p = Add<Particule>(go);
        var e = Add<EmitParticles>(go);
        e.p = p;
        // A single emitter of 20 stars. Alpha falls from 1 to 0 and scale from 1 to 0.2 between
        // key times 0 and 2, under a downward gravity of 0.3.
        e.emiters = new[] { new EmitParticles.ParticulePart {
            s = Sprite("star"),
            pt1 = new Particule.PT(p, new Vector2(0, 0), Color.white, 0, 0.02f),
            pt2 = new Particule.PT(p, new Vector2(1, 0), Color.white, 2.1f, 0.02f),
            pt3 = new Particule.PT(p, new Vector2(0.5f, 1), Color.white, 4.2f, 0.02f),
            pivot = Vector2.zero,
            n = 20,
            RandomRotationSpeed = 3,
            RandomRotationSpeed2 = 1,
            RandomderivateRayon = 0.4f,
            alpha = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 0)),
            scale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 0.2f)),
            gravity = new Vector2(0, -0.3f),
            gscale = 1 } };
        // The explosion settings repeat the emitter's gravity, curves and rotation speeds.
        e.ExplosionGravity = new Vector2(0, -0.3f);
        e.Explosionalpha = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 0));
        e.Explosionscale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 0.2f));
        e.ExplosionRandomRotationSpeed = 3;
        e.ExplosionRandomRotationSpeed2 = 1;
        data.particules = e;
        // Three centres replace the empty array that BuildData set.
        data.centers_particules = new[] { new Vector2(0.25f, 0.7f), new Vector2(0.75f, 0.7f), new Vector2(0.5f, 0.5f) };
    }

    // Achievements: the list (always active, so it is found and lists at start) and its panel: one item per
    // counter plus a quest slot, claim all, the claim badge handler.
    static GameObject Achievements(GameObject holder, Data data)
    {
        // The list and the claim handler sit on the holder, which stays active while only its
        // panel is hidden.
        var al = Add<AchievmentsList>(holder);
        var handler = Add<AchievmentsAvailableHandler>(holder);
        var panel = Panel("Panel", holder);
        Label("Title", panel, "res_achievements");
        var items = Go("Items", panel);
        Stretch(items);
        // A single item serves as the list's prefab, with items 300 high.
        var item = AchievementItem(items, data);
        al.prefab = item.gameObject;
        al.itemsHeight = 300;
        // Five counter goals. Coins start at 20 with a step of 10; the others start at 2 with a
        // step of 1; all use 2 for times.
        al.items = new[] {
            Goal(data, "res_achi_games", "achi_count_total_games", 2, 1, 2),
            Goal(data, "res_achi_coins", "achi_count_total_coins", 20, 10, 2),
            Goal(data, "res_achi_hints", "achi_count_total_hint", 2, 1, 2),
            Goal(data, "res_achi_no_hint", "achi_count_total_levels_without_hint", 2, 1, 2),
            Goal(data, "res_achi_time", "achi_count_total_levels_time", 2, 1, 2) };
        al.achievment_Rang = Ref<ScriptFieldPlayerPreferenceArrayInt>(data, "achievment_Rang");
        // One quest slot, so each quest list holds a single entry pointing at Data's quest fields.
        al.achievment_quest_indexes = new List<ScriptFieldPlayerPreference> { Ref<ScriptFieldPlayerPreference>(data, "achievment_quest_index") };
        al.achievment_quest_start = new List<ScriptFieldPlayerPreference> { Ref<ScriptFieldPlayerPreference>(data, "achievment_quest_start") };
        al.achievment_quest_goal = new List<ScriptFieldPlayerPreference> { Ref<ScriptFieldPlayerPreference>(data, "achievment_quest_goal") };
        al.money = Ref<ScriptFieldPlayerPreferenceTransaction>(data, "Money");
        al.bg_claim = Sprite("achievement_claim");
        al.bg = Sprite("achievement");

        var claimAll = Button("ClaimAll", panel, al, "ClaimAll", null);
        Label("Text", claimAll.gameObject, "res_claim_all");
        // The Claim all button is the object the handler enables on the badge.
        handler.enableOnPastille = new[] { claimAll.gameObject };
        handler.botAnchor = Rect(Go("Bottom", panel));
        handler.rectitems = Rect(items);
        // The close toggle hides the panel. The panel starts hidden and is returned for Home's
        // toggle.
        Toggle("Close", panel, panel, false, "x");
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// The counter's Ref points at the Data field named by pref. pref_start is a fresh
    /// ScriptFieldPlayerPreference with no target set.
    /// </summary>
    static AchievmentsList.Item Goal(Data data, string descr, string pref, int v0, int incr, float times)
    {
        return new AchievmentsList.Item {
            descr = new TranslatedString { key = descr },
            values = new AchievmentsList.InfiniteList { v0 = v0, incr = incr, times = times },
            pref = Ref<ScriptFieldPlayerPreference>(data, pref),
            pref_start = new ScriptFieldPlayerPreference() };
    }

    /// <summary>
    /// Builds the one item prototype. It shares achievment_Rang with the list through another Ref
    /// to the same field.
    /// </summary>
    static AchievmentsItem AchievementItem(GameObject parent, Data data)
    {
        var go = Go("Item", parent);
        var it = Add<AchievmentsItem>(go);
        it.bg = Add<Image>(go);
        it.titre = Add<CustomText>(Go("Title", go));
        it.nombre = Text("Count", go, "");
        it.recompense = Text("Reward", go, "");
        it.btn = Button<AdvancedButton>("Claim", go, null, null);
        Label("Text", it.btn.gameObject, "res_claim");
        it.cheatCode = Button<AdvancedButton>("CheatCode", go, null, null);
        it.bg_prev1 = Image("Prev1", go).gameObject;
        it.bg_prev2 = Image("Prev2", go).gameObject;
        it.pastilleIMG = Image("Pastille", go, "pastille");
        it.pastilleText = Text("Text", it.pastilleIMG.gameObject, "");
        it.status_degrade = Add<Degrade>(Go("Status", go));
        it.togo = new List<float>();
        // The same achievment_Rang field the list reads.
        it.achievment_Rang = Ref<ScriptFieldPlayerPreferenceArrayInt>(data, "achievment_Rang");
        it.exclamation = true;
        return it;
    }

    // AchievmentPlayerPref: the service's achievements (data/achievements.txt) following Data's counters.
    static void Observers(Data data)
    {
        // The observers live on their own root object, apart from Data.
        var a = Add<AchievmentPlayerPref>(new GameObject("AchievmentPlayerPref"));
        // Six incremental observers on five counters. The games counter has two thresholds, 10 and
        // 100; coins has 1000, and the others 10.
        a.observers = new List<AchievmentPlayerPref.A> {
            Observer(data, "achi_games_10", "achi_count_total_games", 10),
            Observer(data, "achi_games_100", "achi_count_total_games", 100),
            Observer(data, "achi_coins_1000", "achi_count_total_coins", 1000),
            Observer(data, "achi_hints_10", "achi_count_total_hint", 10),
            Observer(data, "achi_no_hint_10", "achi_count_total_levels_without_hint", 10),
            Observer(data, "achi_time_10", "achi_count_total_levels_time", 10) };
        // The other observer kinds get empty lists.
        a.observersArrayInt = new List<AchievmentPlayerPref.B>();
        a.observersArray2DInt = new List<AchievmentPlayerPref.C>();
        a.observersBool = new List<AchievmentPlayerPref.D>();
    }

    /// <summary>
    /// Each observer is incremental, up to maximum, and follows a Data int field through a Ref
    /// named by pref.
    /// </summary>
    static AchievmentPlayerPref.A Observer(Data data, string id, string pref, int maximum)
    {
        return new AchievmentPlayerPref.A {
            achievment = id, incremental = true, maximum = maximum,
            preference = Ref<ScriptFieldIntObservable>(data, pref) };
    }

    // A message panel closed by its button (locked, no money, no video, quit).
    static void Message(GameObject panel, string key)
    {
        Add<Image>(panel);
        Label("Label", panel, key);
        // Only the quit panel goes without the OK toggle; Build gives it a No button instead.
        if (panel.name != "Quit")
            Toggle("OK", panel, panel, false, "OK");
    }

    // The rate and share prompts: a text naming the game (composedTranslation) and two buttons that close it.
    static void Prompt(GameObject panel, string key, string yes)
    {
        Add<Image>(panel);
        var lbl = Add<CustomText>(Go("Label", panel));
        // The text joins the prompt's key with the game's name taken from app_name.
        Add<composedTranslation>(lbl.gameObject, c =>
        {
            c.key = key;
            c.lbl = lbl;
            c.composant = new TranslatedString { key = "app_name" };
        });
        // Both buttons only hide the panel; nothing else is wired to them here.
        Label("Text", Toggle("Yes", panel, panel, false).gameObject, yes);
        Label("Text", Toggle("Later", panel, panel, false).gameObject, "res_later");
    }

    // --- small helpers --------------------------------------------------------------------------------------

    static GameObject Panel(string name, GameObject parent)
    {
        var go = Go(name, parent);
        Stretch(go);
        return go;
    }

    // A translated label: CustomText (font by language) filled by TextTranslation.
    static Text Label(string name, GameObject parent, string key)
    {
        var t = Add<CustomText>(Go(name, parent));
        Add<TextTranslation>(t.gameObject, tt => { tt.key = key; tt.lbl = t; });
        return t;
    }

    /// <summary>
    /// An int preference with the given key and default.
    /// </summary>
    static PlayerPreference Pref(string key, int value)
    {
        return new PlayerPreference { key = key, defaultValue = value };
    }

    /// <summary>
    /// A clip reference carries only its name and length.
    /// </summary>
    static RefAudioClip Clip(string name, float length)
    {
        return new RefAudioClip { name = name, length = length };
    }

    // A ScriptField* pointing at target's field.
    static S Ref<S>(Object target, string field) where S : new()
    {
        var s = new S();
        Set(s, "target", target);
        Set(s, "fieldName", field);
        return s;
    }

    /// <summary>
    /// Names run from prefix_0 to prefix_(n-1); for example, Sprites("coin", 6) gives coin_0 to
    /// coin_5.
    /// </summary>
    static Sprite[] Sprites(string prefix, int n)
    {
        return Enumerable.Range(0, n).Select(i => Sprite(prefix + "_" + i)).ToArray();
    }

    /// <summary>
    /// Five colours at intensity v, in the order green, blue, yellow, red and magenta. For example,
    /// v=0.6 makes the first one (0, 0.6, 0, 1).
    /// </summary>
    static Color[] Colors(float v)
    {
        return new[] { new Color(0, v, 0, 1), new Color(0, 0, v, 1), new Color(v, v, 0, 1), new Color(v, 0, 0, 1), new Color(v, 0, v, 1) };
    }
}
