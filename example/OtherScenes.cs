// The start: scenes 0 (splash), 1 (cross-promo intro) and the "generator_croises" tool scene, built in C#
// as their scene files hold them (objects, components, field values, button targets, blank assets).
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class OtherScenes
{
    const int PromoButtons = 3;

    // A root canvas filling the screen.
    static GameObject Canvas(string name)
    {
        var c = Go(name, (Transform)null);
        var cs = Add<CanvasScaler>(c);
        cs.referenceResolution = new Vector2(1080, 1920);
        cs.matchWidthOrHeight = 0.5f;
        return c;
    }

    // Scene 0: background and logo fade in, the launch is counted, scene 1 or 2 loads additively, then
    // the splash fades out and destroys itself.
    public static void Splash()
    {
        var canvas = Canvas("Splash");
        var loading = Add<DrarevioLoading>(canvas);
        var back = Add<RawImage>(Go("background", canvas));
        Stretch(back.gameObject);
        back.color = Color.white;
        var logo = Image("logo", canvas, "logo");
        Size(logo.gameObject, 600, 600);
        logo.color = new Color(1f, 1f, 1f, 0f);
        loading.back = back;
        loading.mainLogo = logo;
        // The intro shows from the second launch on; the first launch goes straight to the game.
        loading.displayIntroSceneAfterXLaunch = 1;
    }

    // Scene 1: the cross-promo: a scroll view of promo buttons (label and image) filled from the promo
    // list, and a button on to the game.
    public static void Intro()
    {
        var canvas = Canvas("Intro");
        Add<IntroScreenImageCacheManager>(Go("ImageCacheManager", canvas));
        var screen = Add<DrarevioIntroScreen>(Go("IntroScreen", canvas));
        Stretch(screen.gameObject);
        Stretch(Image("background", screen.gameObject, "intro_background").gameObject);

        var title = Text("title", screen.gameObject, "");
        Size(title.gameObject, 1000, 200, 0, 850);
        Translated(title, "res_more_games");

        var scroll = Go("ScrollView", screen.gameObject);
        Size(scroll, 1000, 1400, 0, 100);
        Add<IntroScreenPositionScrollView>(scroll);
        var content = Go("Content", Go("Viewport", scroll));
        var buttons = new IntroScreenButton[PromoButtons];
        for (int i = 0; i < PromoButtons; i++)
        {
            var b = Button("item", content, null, null);
            Size(b.gameObject, 900, 300, 0, 450 - 300 * i);
            var item = Add<IntroScreenButton>(b.gameObject);
            On(b, item, "Clicked");
            var img = Add<RawImage>(Go("image", b.gameObject));
            Size(img.gameObject, 250, 250, -300, 0);
            img.color = new Color(1f, 1f, 1f, 0f);
            var label = Text("label", b.gameObject, "");
            Size(label.gameObject, 550, 250, 125, 0);
            label.font = Font("Arial");
            item.label = label;
            item._text = img;
            buttons[i] = item;
        }
        screen.buttons = buttons;

        var play = Button("play", screen.gameObject, screen, "Continue", "");
        Size(play.gameObject, 600, 200, 0, -800);
        Translated(play.GetComponentInChildren<Text>(), "res_play");
    }

    // A label filled from the translations.
    static void Translated(Text t, string key)
    {
        Add<TextTranslation>(t.gameObject, tt => { tt.key = key; tt.lbl = t; });
    }

    // Tool scene: Game in generator mode writes 500 random levels to Assets/Scripts/Editor/.
    public static void Generator()
    {
        Directory.CreateDirectory(Application.dataPath + "/Scripts/Editor/");
        var canvas = Canvas("Canvas");
        MainScene.BuildGame(canvas.transform);
    }
}
