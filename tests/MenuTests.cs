/*
 * Checks the menus of scene "2" by clicking paths under Canvas and reading back which panels are
 * active, page anchors, money, prices and sprite names. The sprite names and prices come from the
 * Screen text dump. Unlock state is set straight on Data.I fields such as Money, LevelDone and
 * currentLevel, and each listing is read again after the change. Listeners reads a private
 * delegate by reflection to count its subscribers.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The menus of the main scene: home, difficulty pages, pack tiles, the mix and the level list.</summary>
public class MenuTests : GameTest
{
    const string Home = "Canvas/Menus/Home";
    const string Pages = "Canvas/Menus/PackSelector/Difficultys/";
    const string Levels = "Canvas/Menus/LevelSelector/Scroll/Container/";

    /// <summary>
    /// activeInHierarchy is used, so an object under a hidden panel counts as hidden.
    /// </summary>
    static bool Shown(string path) => Commands.Find(path).activeInHierarchy;

    static void OpenPackSelector()
    {
        Start.Scene("2");
        Run("click " + Home + "/Play");
    }

    /// <summary>
    /// The anchor is in screen widths: 0 is the page on screen and -1 is one page to the left.
    /// </summary>
    static float PagePosition(string page) => Find<RectTransform>(Pages + page).anchorMin.x;

    [Fact]
    public void PlayOpensThePackSelectorBackReturnsAndQuitAsksFirst()
    {
        OpenPackSelector();
        Assert.True(Shown("Canvas/Menus/PackSelector"));
        Assert.False(Shown(Home));
        Run("click Canvas/Menus/PackSelector/Back");
        Assert.True(Shown(Home));
        Assert.False(Shown("Canvas/Menus/PackSelector"));
        // The quit panel starts inactive, which Screen marks with the "(inactive)" prefix.
        Assert.StartsWith("(inactive) Canvas/Quit\n", Screen("Canvas/Quit"));
        Run("click " + Home + "/Quit");
        Assert.Contains("Do you really want to quit?", Screen("Canvas/Quit"));
        Assert.False(Shown(Home));
        Run("click Canvas/Quit/No");
        Assert.True(Shown(Home));
        Assert.False(Shown("Canvas/Quit"));
    }

    [Fact]
    public void DifficultyPagesSlideByTheirButtonsAndBySwipe()
    {
        OpenPackSelector();
        // Next moves to difficulty 1 and slides the first page out to -1. The wait lets the slide
        // finish.
        Run("click " + Pages + "Difficulty/Next");
        Run("wait 1");
        Assert.Equal(1, Data.I.currentDifficulty.val);
        Assert.Equal(-1f, PagePosition("Difficulty"));
        Assert.Equal(0f, PagePosition("Difficulty(Clone)[0]"));
        Run("click " + Pages + "Difficulty(Clone)[0]/Prev");
        Run("wait 1");
        Assert.Equal(0, Data.I.currentDifficulty.val);
        Assert.Equal(0f, PagePosition("Difficulty"));
        Run("swipe -700 0");
        Run("wait 1");
        Assert.Equal(0f, PagePosition("Difficulty(Clone)[0]"));
        Assert.Equal(1, Data.I.currentDifficulty.val);
        Run("swipe 700 0");
        Run("wait 1");
        Assert.Equal(0f, PagePosition("Difficulty"));
        // At the first page, a further backward swipe leaves the pages where they are.
        Run("swipe 700 0");
        Run("wait 1");
        Assert.Equal(0f, PagePosition("Difficulty"));
    }

    [Fact]
    public void PackTilesOpenAreBoughtRefusedWithoutMoneyOrLocked()
    {
        OpenPackSelector();
        // Clone k of the difficulty page is difficulty k + 1. Clone 2 is Expert, as the check of
        // currentDifficulty 3 confirms, and clone 3 holds the mix.
        string mix = Pages + "Difficulty(Clone)[3]/Scroll/Container/Pack", expert = Pages + "Difficulty(Clone)[2]/Scroll/Container/Pack";
        Run("click " + mix);
        Assert.True(Shown("Canvas/Locked"));
        Run("click Canvas/Locked/OK");
        Data.I.Money.val = 5;
        // With 5 coins, a pack that costs 10 shows the "cannot" sprite.
        Assert.Contains("sprite=world_tobuy_cannot_3", Screen(expert));
        Run("click " + expert);
        Assert.True(Shown("Canvas/NoMoney"));
        Run("click Canvas/NoMoney/OK");
        Data.I.Money.val = 20;
        Assert.Contains("Price \"10\"", Screen(expert));
        // The first click buys the pack, 20 - 10 = 10, and does not open the level list.
        Run("click " + expert);
        Assert.Equal(10, Data.I.Money.val);
        Assert.Contains("sprite=world_3 [button]\n  Title \"1\"", Screen(expert));
        Assert.False(Shown("Canvas/Menus/LevelSelector"));
        Run("click " + expert);
        Assert.Contains("Title \"Expert - 1\"", Screen("Canvas/Menus/LevelSelector"));
        Assert.Equal(3, Data.I.currentDifficulty.val);
    }

    [Fact]
    public void TheWheelAndTheEasyPageShowEasysThreePacksAndTheOtherPagesTheirTwo()
    {
        OpenPackSelector();
        // Each pack tile shows one Title, so counting them counts the tiles.
        Assert.Equal(3, Screen(Pages + "Difficulty/Scroll/Container").Split("Title").Length - 1);
        Assert.Equal(2, Screen(Pages + "Difficulty(Clone)[0]/Scroll/Container").Split("Title").Length - 1);
        string third = "Canvas/Menus/PackSelector/PacksWheel/PackPrefab(Clone)[2]";
        Data.I.Money.val = 60;
        Assert.Contains("Price \"50\"", Screen(third));
        // The first click buys this tile, 60 - 50 = 10. The second click opens it.
        Run("click " + third);
        Run("click " + third);
        Assert.Equal(10, Data.I.Money.val);
        Assert.Contains("Title \"Easy - 3\"", Screen("Canvas/Menus/LevelSelector"));
        Run("click " + Levels + "Level1");
        // Level 1 of Easy's third pack, with Easy's coins.
        Assert.Equal(200, Data.I.indexLevel(0, Data.I.currentPack[0], 0));
        // Every coin in the tray must be coin1, coin2 or coin5, each with its Text child.
        Assert.Matches(@"^Canvas/InGame/Coins\n(  coin[125]\n    coin[125] .*\n      Text .*\n)+$", Screen("Canvas/InGame/Coins"));
    }

    /// <summary>
    /// Reads the private onchange delegate of CountLevelDone and counts its handlers.
    /// </summary>
    static int Listeners() => ((System.Delegate)typeof(PlayerPreferenceArray2DIntPackaged)
        .GetField("onchange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Data.I.CountLevelDone)).GetInvocationList().Length;

    [Fact]
    public void BuyingAMixUnlocksItsPackAndRaisesTheNextPrice()
    {
        OpenPackSelector();
        string page = Pages + "Difficulty(Clone)[3]/";
        Assert.Contains("Price \"10\"", Screen(page + "Mix"));
        var listeners = Listeners();
        Run("click " + page + "Mix/MixButton");
        // Buying the mix leaves the handler count of CountLevelDone unchanged.
        Assert.Equal(listeners, Listeners());
        Assert.Equal(10, Data.I.Money.val);
        Assert.Contains("Title \"Mix - 1\"", Screen(page));
        // The next mix costs 30, and its button turns off.
        Assert.Contains("Price \"30\"", Screen(page + "Mix"));
        Assert.Contains("MixButton [button off]", Screen(page + "Mix"));
        Run("click " + page + "Scroll/Container/Pack");
        Assert.Contains("Title \"Mix - 1\"", Screen("Canvas/Menus/LevelSelector"));
    }

    [Fact]
    public void LevelListShowsDoneCurrentAndLockedLevelsAndRunsTheClickedOne()
    {
        OpenPackSelector();
        Run("click " + Pages + "Difficulty/Scroll/Container/Pack");
        Assert.Contains("Level2 sprite=level_b_locked_0", Screen(Levels + "Level2"));
        Run("click " + Levels + "Level2");
        Assert.True(Shown("Canvas/Locked"));
        Run("click Canvas/Locked/OK");
        Data.I.LevelDone[0, 0, 0] = true;
        // Once level 1 is done, level 2 shows its number "02".
        Assert.Contains("\"02\"", Screen(Levels + "Level2"));
        Data.I.currentLevel[0, 0] = 1;
        Assert.Contains("Level1 sprite=level_a_done_0 [button]\n  Text \"01\"", Screen(Levels + "Level1"));
        Assert.Contains("sprite=level_b_current_0", Screen(Levels + "Level2"));
        // The entry after Level2 still shows no number, because only level 1 is marked done.
        Assert.DoesNotContain("\"03\"", Screen(Levels + "Level1(Clone)[0]"));
        Run("click " + Levels + "Level2");
        Assert.True(Shown("Canvas/InGame/GameArea"));
        Assert.False(Shown("Canvas/Menus/LevelSelector"));
        // Opening level 2 leaves currentLevel at 1.
        Assert.Equal(1, Data.I.currentLevel[0, 0]);
    }
}
