/*
 * Plays Easy's first level in scene "2" the way a player reaches it: Home, the pack page, then the
 * level list. From there the tests use only clicks, drags, waits, pinches and application pauses.
 * The assertions read the Screen dump of sprite names and texts, the Time text, the Game component
 * and Data.I. Finish solves the level with the deduction button and waits for the good-job screen.
 * The hint test sets the static VideoReward.ready to false and restores it in finally.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing a level of the main scene: coins, keys, info, saving, time, hints, solution, good job, zoom.</summary>
public class PlayTests : GameTest
{
    const string Grid = "Canvas/InGame/GameArea/Movable/Grid";
    const string Coin5 = "Canvas/InGame/Coins/coin5/coin5", Coin2 = "Canvas/InGame/Coins/coin2/coin2";
    const string Levels = "Canvas/Menus/LevelSelector/Scroll/Container/";
    const string Pause = "Canvas/InGame/Pause", GoodJob = "Canvas/Menus/GoodJob/";
    const string HintButton = "Canvas/InGame/HintButton", Popup = "Canvas/InGame/SolutionPopup";

    static bool Shown(string path) => Commands.Find(path).activeInHierarchy;
    static string Cell(int i) => Grid + "/cell[" + i + "]";
    /// <summary>
    /// Each placed coin is a "(Clone)" in the grid dump, so counting them counts the coins.
    /// </summary>
    static int Placed() => Screen(Grid).Split("(Clone)").Length - 1;
    static Game Game => Find<Game>(Grid);
    static string Time => Find<Text>("Canvas/InGame/Time").text;

    // Level 1 of Easy (cells 14, 15, 16 and 21 take a 5, cell 27 a 2; key cells 8, 9, 10, 13, 20, 26).
    static void OpenLevel1()
    {
        Start.Scene("2");
        Run("click Canvas/Menus/Home/Play");
        Run("click Canvas/Menus/PackSelector/Difficultys/Difficulty/Scroll/Container/Pack");
        Run("click " + Levels + "Level1");
    }

    // The deduction button solves level 1 whole; the good-job screen shows a second after, within the wait.
    static void Finish()
    {
        Run("click Canvas/InGame/Deduce");
        Run("wait 2");
    }

    [Fact]
    public void CoinsAreDraggedClickedSwappedAndRemovedAndKeysTellRightFromWrongUntilTheLevelIsDone()
    {
        OpenLevel1();
        // Filling cell 14 completes key 8's run, which turns to its top_right sprite.
        Run("drag " + Coin5 + " " + Cell(14));
        Assert.Contains("coin5(Clone) sprite=coin_2", Screen(Cell(14)));
        Assert.Contains("spriteX sprite=bgSum_top_right", Screen(Cell(8)));
        Run("click " + Coin5);
        Run("click " + Cell(27));
        // A 5 on cell 27 makes key 26's run wrong.
        Assert.Contains("spriteY sprite=bgSum_left_wrong", Screen(Cell(26)));
        Run("click " + Coin2);
        Run("click " + Cell(15));
        // Dragging the 2 onto cell 27's 5 swaps them, and key 26 turns right.
        Run("drag " + Cell(15) + "/coin2(Clone) " + Cell(27));
        Assert.Contains("coin2(Clone)", Screen(Cell(27)));
        Assert.Contains("coin5(Clone)", Screen(Cell(15)));
        Assert.Contains("spriteY sprite=bgSum_left_right", Screen(Cell(26)));
        // Two clicks on a placed coin select it, then remove it.
        Run("click " + Cell(15) + "/coin5(Clone)");
        Run("click " + Cell(15) + "/coin5(Clone)");
        Run("drag " + Cell(14) + "/coin5(Clone) Canvas/InGame/Trash");
        Assert.Equal(1, Placed());
        // With cell 14 emptied, key 8 goes back to its plain sprite, and only cell 27's coin is
        // left.
        Assert.Contains("spriteX sprite=bgSum_top\n", Screen(Cell(8)));
        foreach (int i in new[] { 14, 15, 16, 21 })
            Run("drag " + Coin5 + " " + Cell(i));
        Assert.Equal(5, Placed());
        // The fifth coin solves the level: the game disables itself and the save is cleared.
        Assert.False(Game.enabled);
        Assert.Equal("", Data.I.savedGame.val);
    }

    [Fact]
    public void ClickingAKeyCellListsTheCoinSetsOfItsRun()
    {
        OpenLevel1();
        Run("click " + Cell(9));
        Assert.StartsWith("12=5+5+2\n", Find<Text>("Canvas/InGame/Info").text);
    }

    [Fact]
    public void PlacedCoinsAndTimeComeBackAfterLeavingByPauseAndAfterARestart()
    {
        OpenLevel1();
        Run("wait 3");
        Run("drag " + Coin5 + " " + Cell(14));
        Run("click Canvas/InGame/PauseButton");
        Run("click " + Pause + "/Levels");
        Assert.True(Shown("Canvas/Menus/LevelSelector"));
        Assert.False(Shown("Canvas/InGame"));
        // The saved coins come back on a hidden game screen, and placing them keeps the saved time.
        Assert.Equal("clicked " + Levels + "Level1\n", Run("click " + Levels + "Level1"));
        Assert.True(Shown("Canvas/InGame"));
        Assert.Contains("coin5(Clone) sprite=coin_2\n    Text \"5\"", Screen(Cell(14)));
        Assert.Equal(1, Placed());
        // About 3 s of the 150 s have gone, so the clock shows 02:26.
        Assert.Equal("02:26", Time);
        // Restarting the scene resumes the same coins and time from the save.
        OpenLevel1();
        Assert.Contains("coin5(Clone)", Screen(Cell(14)));
        Assert.Equal(1, Placed());
        Assert.Equal("02:26", Time);
    }

    [Fact]
    public void TheTimeStopsWhilePausedAndAnApplicationPauseShowsThePausePanel()
    {
        OpenLevel1();
        Run("wait 2");
        // About 2 s have gone, so the clock shows 02:27.
        Assert.Equal("02:27", Time);
        Run("click Canvas/InGame/PauseButton");
        Assert.True(Shown(Pause));
        Run("wait 3");
        Assert.Equal("02:27", Time);
        // An application pause while paused keeps the pause's start.
        Run("pause");
        Run("wait 2");
        Run("click " + Pause + "/Resume");
        Run("wait 1");
        Assert.False(Shown(Pause));
        // Only the second after Resume counts, so the clock moves to 02:26.
        Assert.Equal("02:26", Time);
        Run("pause");
        Assert.True(Shown(Pause));
        Run("wait 2");
        Run("click " + Pause + "/Resume");
        // The application pause showed the pause panel and stopped the clock.
        Assert.Equal("02:26", Time);
        // Once the game screen is left, an application pause no longer reaches it.
        Run("click Canvas/InGame/PauseButton");
        Run("click " + Pause + "/Levels");
        Run("pause");
        Assert.False(Commands.Find(Pause).activeSelf);
    }

    [Fact]
    public void AFreeHintThenAVideoHintRevealCellsWithoutAVideoAPanelShowsAndDeductionFillsTheRest()
    {
        OpenLevel1();
        try
        {
            Run("click " + HintButton);
            Assert.Equal(1, Placed());
            // After the free hint, the button asks for a video.
            Assert.Contains("sprite=hint_video", Screen(HintButton));
            Run("click " + HintButton);
            Assert.Equal(2, Placed());
            VideoReward.ready = false;
            // Without a ready video, the button waits, a panel shows and nothing is revealed.
            Run("click " + HintButton);
            Assert.Contains("sprite=hint_please_wait", Screen(HintButton));
            Assert.True(Shown("Canvas/NoVideo"));
            Assert.Equal(2, Placed());
            // Only the two hints that revealed a cell are counted.
            Assert.Equal(2, Game.stats.hintUsed);
            Run("click Canvas/InGame/Deduce");
            Assert.Equal(5, Placed());
        }
        finally
        {
            VideoReward.ready = true;
        }
    }

    [Fact]
    public void ThreeWatchedVideosGiveTheSolution()
    {
        OpenLevel1();
        Run("click Canvas/InGame/PauseButton");
        Run("click " + Pause + "/Solution");
        Assert.Contains("Count \"3\"", Screen(Popup));
        Assert.Contains("Watch 3 videos", Screen(Popup));
        Run("click " + Popup + "/Watch");
        // Each watched video lowers the count by one.
        Assert.Contains("Count \"2\"", Screen(Popup));
        Run("click " + Popup + "/Watch");
        Run("click " + Popup + "/Watch");
        Assert.False(Shown(Popup));
        Assert.False(Shown(Pause));
        Assert.Equal(0, Placed());
        // The coins appear a second after the popup closes.
        Run("wait 1");
        Assert.Equal(5, Placed());
        Assert.True(Game.stats.solutionUsed);
    }

    [Fact]
    public void GoodJobPaysCountsMarksTheLevelDoneAndOffersBackRetryAndNext()
    {
        OpenLevel1();
        Data.I.achi_count_total_games.val = 12;
        Finish();
        // Finishing pays one coin, 20 + 1 = 21, and counts the game and the level.
        Assert.Contains("MoneyIncr \"+1\"", Screen(GoodJob));
        Assert.Equal(21, Data.I.Money.val);
        Assert.Equal(13, Data.I.achi_count_total_games.val);
        Assert.Equal(1, Data.I.CountLevelDone[0, 0]);
        Run("wait 2");
        Assert.Contains("mesh=", Screen(GoodJob + "Particles"));
        Assert.False(Shown("Canvas/Rate"));
        // The rate panel shows only after the longer wait.
        Run("wait 3");
        Assert.True(Shown("Canvas/Rate"));
        Run("click Canvas/Rate/Later");
        Run("click " + GoodJob + "Back");
        Assert.Equal(new Color(1f, 0.84f, 0f, 1), Find<Text>(Levels + "Level1/Text").color);
        Run("click " + Levels + "Level1");
        Finish();
        Game.stats.hintUsed = 5;
        // Retry empties the grid, enables the game again and resets the hint count and the clock.
        Run("click " + GoodJob + "Retry");
        Assert.True(Game.enabled);
        Assert.Equal(0, Placed());
        Assert.Equal((0, "02:29"), (Game.stats.hintUsed, Time));
        Finish();
        // Each later finish pays one more coin, but the same level is counted once.
        Assert.Equal(23, Data.I.Money.val);
        Assert.Equal(1, Data.I.CountLevelDone[0, 0]);
        Run("click " + GoodJob + "Next");
        // Next loads the following level's grid, here of 42 children.
        Assert.Equal(42, Find<Transform>(Grid).childCount);
        Assert.Contains("sprite=level_a_done_0", Screen(Levels + "Level1"));
        Assert.Contains("sprite=level_b_current_0", Screen(Levels + "Level2"));
    }

    [Fact]
    public void TheGridOpensFittedPinchZoomsAndDraggingPansItWithTheParallaxLayer()
    {
        OpenLevel1();
        Run("click Canvas/InGame/PauseButton");
        Run("click " + Pause + "/Levels");
        Data.I.LevelDone[0, 0, 1] = true;
        // Marking level index 1 done opens the entry after Level2, whose grid is 7 × 6 cells.
        Run("click " + Levels + "Level1(Clone)[0]");
        var movable = Find<RectTransform>("Canvas/InGame/GameArea/Movable");
        var paralax = Find<RectTransform>("Canvas/InGame/GameArea/ParalaxBG");
        Assert.Equal(180f, Game.sizeCell);
        // Movable is sized to the whole grid at the fitted cell size.
        Assert.Equal(new Vector2(7 * 180, 6 * 180), movable.sizeDelta);
        Run("pinch 200");
        Assert.Equal(216f, Game.sizeCell);
        float x = movable.offsetMin.x, px = paralax.offsetMin.x;
        // Grid cells share one position (no layout), so the drag goes towards a wheel tile to the right.
        Run("drag " + Cell(20) + " Canvas/Menus/PackSelector/PacksWheel/PackPrefab(Clone)[1]");
        Assert.True(movable.offsetMin.x > x);
        Assert.True(paralax.offsetMin.x > px);
        // The grid cannot zoom out past its fitted size of 180.
        Run("pinch -3000");
        Assert.Equal(180f, Game.sizeCell);
    }
}
