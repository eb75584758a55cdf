/*
 * Checks the board rules of the game screen in scene "2". Each test loads a level through
 * Data.I.LoadLevel, then sets cell values directly or sends clicks, drags and pinches through the
 * command runner. Level1 must run before C or P, because they look cells up in the loaded grid.
 * The assertions cover key sums, the info list, hints, the save string, the countdown, zoom limits
 * and coin moves.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class GameRuleTests : GameTest
{
    const string Grid = "Canvas/InGame/GameArea/Movable/Grid/";

    static Cell C(int i) => Find<Cell>(Grid + "cell[" + i + "]");

    // The cell, or the coin placed on it.
    static string P(int i) => Grid + "cell[" + i + "]" + (C(i).last ? "/" + C(i).last.name : "");

    // Level 1: coins 5 in cells 14, 15, 16, 21 and 2 in 27; keys 8, 9, 10 (down) and 13, 20, 26 (across).
    static Game Level1()
    {
        Start.Scene("2");
        Data.I.LoadLevel(0, 0, 0);
        return Data.I.game;
    }

    [Fact]
    public void RemoveZerosTrimsEveryZeroBorderThenAddsOneBack()
    {
        // The non-zero values sit in rows 1-2 and columns 1-2. One zero row or column is kept on
        // each side of them, so the second zero row at the bottom is dropped, leaving four rows of
        // four.
        var l = new List<List<int>> { new() { 0, 0, 0, 0 }, new() { 0, 0, 3, 0 }, new() { 0, 1, 0, 0 }, new() { 0, 0, 0, 0 }, new() { 0, 0, 0, 0 } };
        Game.removezeros(l);
        Assert.Equal("0000|0030|0100|0000", string.Join("|", l.Select(r => string.Concat(r))));
    }

    [Fact]
    public void KeysCarryTheirRunTotalsHiddenKeysStayBlankAndInfoListsEachCoinSetOnce()
    {
        Level1();
        // Cell 9's down run is cells 15, 21 and 27, so 5 + 5 + 2 = 12. Cell 13's across run is
        // cells 14, 15 and 16, so 5 + 5 + 5 = 15.
        Assert.Equal(new[] { 5, 12, 5, 15, 5, 2 }, new[] { C(8).sumX, C(9).sumX, C(10).sumX, C(13).sumY, C(20).sumY, C(26).sumY });
        Assert.Equal(0, C(14).sumX + C(14).sumY + C(9).sumY);
        Data.I.LoadLevel(9, 0, 0); // "H" level: its mask hides the keys of cells 8 and 10
        Run("wait 0.1");
        Assert.Equal(new[] { 0, 11, 0, 3 }, new[] { C(8).sumX, C(9).sumX, C(10).sumX, C(13).sumY });
        Data.I.LoadLevel(44, 0, 1); // rows 5 5 2|5 0 2|5 10 1: a run ends at its first gap
        Run("wait 0.1");
        Assert.Equal((5, 10), (C(9).sumX, C(21).sumX));
        Data.I.game.ShowInfo(2, 1);
        // Screen quotes the text and escapes its newlines, so the expected tail contains literal
        // backslash-n pairs.
        Assert.EndsWith("\\n12=10+1+1\\n12=5+5+2\\n\"", Screen("Canvas/InGame/Info").Trim());
    }

    [Fact]
    public void RevealFillsAnEmptyCellFirstThenAWrongOneAndWrongCoinsNeverFinish()
    {
        var g = Level1();
        C(14).value = 2;
        foreach (int i in new[] { 15, 16, 21 })
            C(i).value = 5;
        // The empty cell 27 is filled before the wrong cell 14. The game stays enabled, and the
        // save still starts with the level header.
        g.HintEldavan();
        Assert.Equal((2, 2), (C(27).value, C(14).value));
        Assert.True(g.enabled);
        Assert.StartsWith("0;0;0;", Data.I.savedGame.val);
        // Correcting cell 14 solves the level: the game disables itself and clears the save.
        g.HintEldavan();
        Assert.Equal(5, C(14).value);
        Assert.False(g.enabled);
        Assert.Equal("", Data.I.savedGame.val);
        g.HintEldavan(); // solved: nothing to reveal
        Assert.Equal(5, C(14).value);
    }

    [Fact]
    public void DeductionFillsOnlyEmptyCellsAndKeepsAWrongCoin()
    {
        var g = Level1();
        C(14).value = 2;
        // Assert.Same needs the coin object itself, to show it was kept and not replaced by
        // another 2.
        var wrong = C(14).last;
        g.HintIntelligent();
        Assert.Same(wrong, C(14).last);
        Assert.Equal(new[] { 2, 5, 5, 2 }, new[] { 14, 16, 21, 27 }.Select(i => C(i).value));
    }

    [Fact]
    public void SaveHoldsLevelTimeAndRowsAndResumesOnlyItsOwnLevel()
    {
        var g = Level1();
        Run("wait 0.5");
        C(14).value = 5;
        var save = Data.I.savedGame.val.Split('|');
        // The header is three level indices, then the time in hundredths of a second, truncated to
        // int.
        Assert.Equal("0;0;0;" + (int)(g.stats.time * 100), save[0]);
        // The rows follow the '|', one per line, with each value ended by ';'. Cell 14 sits in row
        // 2, column 2.
        Assert.Equal("0;0;5;0;0;0;", save[1].Split('\n')[2]);
        Data.I.savedGame.val = "0;0;0;1234|" + save[1];
        Start.Scene("2");
        Data.I.LoadLevel(1, 0, 0);
        // Loading another level must not take the level-0 save, so no coin clones appear in its
        // grid.
        Assert.DoesNotContain("(Clone)", Screen(Grid));
        Data.I.LoadLevel(0, 0, 0);
        Assert.Equal(12.34, Data.I.game.stats.time, 3);
        Run("wait 0.1");
        Assert.Equal(5, C(14).value);
    }

    [Fact]
    public void CountdownGivesThirtySecondsPerCoinFreezesInPauseAndBlanksWhenOver()
    {
        var g = Level1();
        Assert.Equal(150, g.expectedTime);
        g.stats.time = 10;
        Run("click Canvas/InGame/PauseButton");
        // Two seconds in pause leave 150 - 10 = 140 s, shown as 02:20.
        Run("wait 2");
        Assert.Contains("\"02:20\"", Screen("Canvas/InGame/Time"));
        Run("click Canvas/InGame/Pause/Resume");
        Run("wait 1");
        // 150 - 11.2 leaves 138.8 s, which is shown truncated as 02:18.
        Assert.Equal("02:18", g.stats.strTime); // 11.2 s
        g.stats.time = 151;
        Assert.Equal("", g.stats.strTime);
    }

    [Fact]
    public void PinchZoomStaysBetweenTheWholeGridAndAFifthOfTheScreen()
    {
        Start.Scene("2");
        Data.I.LoadLevel(11, 0, 3); // 5 x 6 coins: the whole grid fits at 135, under 1080 / 5
        var g = Data.I.game;
        // A large pinch stops at 216, a fifth of 1080. A large negative pinch stops at the fitted
        // 135, which is also minSizeCell.
        Run("pinch 3000");
        Assert.Equal(216, g.sizeCell, 3);
        Run("pinch -190");
        Assert.Equal(135, g.sizeCell, 3);
        Assert.Equal(135, g.minSizeCell, 3);
    }

    [Fact]
    public void DroppingPlacedCoinsSwapsMovesRemovesOnKeysAndIgnoresItsOwnCellAndADisabledGame()
    {
        var g = Level1();
        C(14).value = 5;
        C(15).value = 2;
        // P(14) starts the drag from the coin itself. Dropping it on another coin swaps the two
        // values.
        Run("drag " + P(14) + " " + Grid + "cell[15]");
        Assert.Equal((2, 5), (C(14).value, C(15).value));
        Run("drag " + P(15) + " " + Grid + "cell[15]");
        Assert.Equal(5, C(15).value);
        Run("drag " + P(15) + " " + Grid + "cell[16]");
        Assert.Equal((0, 5), (C(15).value, C(16).value));
        // Dropping a coin on key cell 9 removes it.
        Run("drag " + P(16) + " " + Grid + "cell[9]");
        Assert.Equal(0, C(16).value);
        g.enabled = false;
        // The disabled game ignores this value. Only the 2 moved to cell 14 is left as a placed
        // clone.
        C(16).value = 5;
        Assert.Equal(0, C(16).value);
        Assert.Single(Screen(Grid).Split('\n'), l => l.Contains("(Clone)"));
    }

    [Fact]
    public void CoinClicksSelectThenPlaceRemoveTheSameCoinOrPassToTheOtherCoinsCell()
    {
        Level1();
        try
        {
            Run("click Canvas/InGame/Coins/coin5/coin5");
            Assert.Contains("alpha=0.5", Screen("Canvas/InGame/Coins/coin5/coin5"));
            Run("click " + P(14));
            Assert.Equal(5, C(14).value);
            Assert.DoesNotContain("alpha", Screen("Canvas/InGame/Coins/coin5/coin5"));
            Run("click " + P(14));
            Run("click " + P(14));
            Assert.Equal(0, C(14).value);
            C(14).value = 5;
            Run("click Canvas/InGame/Coins/coin2/coin2");
            Run("click " + P(14));
            Assert.Equal(2, C(14).value);
        }
        finally
        {
            // lastClicked is static, so it is cleared even when an assertion fails, and no
            // selection reaches later tests.
            Coin.lastClicked = null;
        }
    }
}
