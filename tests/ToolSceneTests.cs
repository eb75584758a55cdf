/*
 * Runs two tool scenes inside the test folder. The level generator's 500 output lines are checked
 * for format and the first one is loaded as level 1. The capture scene must write one screen file
 * per level. The data path variable, the random seed and the working directory are redirected and
 * then restored in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class ToolSceneTests : GameTest
{
    /// <summary>
    /// The coin values a generated grid may hold; a level fails if any token in its coin part is
    /// outside this set.
    /// </summary>
    static readonly string[] CoinValues = { "0", "1", "2", "5", "10", "20", "50" };

    [Fact]
    public void GeneratorWritesFiveHundredLevelsTheGameCanLoad()
    {
        string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dir, "Assets"));
        UnityEngine.Random.InitState(7);
        try
        {
            Start.Scene("generator_croises");
            var levels = File.ReadAllLines(Path.Combine(dir, "Assets/Scripts/Editor/coinkuro_levels_crossed_NOWAY.txt"));
            Assert.Equal(500, levels.Length);
            foreach (string level in levels)
            {
                // Each line is H, then a mask of 0, 1, spaces and | row breaks, then L, then the
                // coin rows of digits.
                Assert.Matches("^H[01 |]+L[0-9 |]+$", level);
                // Splitting on L gives the mask and the coins, each split into rows on | and
                // tokens on spaces; "H0 1|1 0L5" gives mask [[0,1],[1,0]] and coins [[5]].
                var parts = level.Substring(1).Split('L').Select(p => p.Split('|').Select(r => r.Split(' ')).ToArray()).ToArray();
                // The hidden-key mask has one row and one column more than the grid of coins.
                Assert.Equal(parts[1].Length + 1, parts[0].Length);
                Assert.All(parts[0], r => Assert.Equal(parts[1][0].Length + 1, r.Length));
                Assert.All(parts[1], r => Assert.Subset(CoinValues.ToHashSet(), r.ToHashSet()));
            }
            Start.Scene("2");
            Data.I.strlevels[0] = levels[0];
            FirstLevel.Open();
            // Level 1 becomes the first generated level: one cell per place of its hidden-key mask.
            var mask = levels[0].Substring(1).Split('L')[0].Split('|');
            // Splitting on "cell[" yields one piece more than the number of cells, hence the +1; a
            // 2 by 2 mask expects 4 cells and 5 pieces.
            Assert.Equal(mask.Length * mask[0].Split(' ').Length + 1, Screen("Canvas/InGame/GameArea/Movable/Grid").Split("cell[").Length);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            UnityEngine.Random.InitState(Environment.TickCount);
        }
    }

    [Fact]
    public void CaptureWritesTheScreenOfEveryLevel()
    {
        // Saved so finally can restore it, since the working directory is process-wide and would
        // otherwise carry over into later tests.
        string cwd = Directory.GetCurrentDirectory();
        // The tool also makes a "screenslevel" folder in the working directory: keep it in the test's folder.
        Directory.SetCurrentDirectory(dir);
        try
        {
            Start.Scene("capture");
            // Leaves the tool enough game time to step through every level before the files are
            // counted.
            Run("wait 91");
            var shots = Directory.GetFiles(Path.Combine(dir, "screenslevel")).Select(Path.GetFileName).ToList();
            Assert.Equal(Data.I.countLevels, shots.Count);
            Assert.Contains("level_0899.png", shots);
            // The file is read as text because the test expects level_0000.png to hold the
            // screen's text form, including the sum x "5" label.
            string first = File.ReadAllText(Path.Combine(dir, "screenslevel", "level_0000.png"));
            Assert.Contains("sum x \"5\"", first);
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
        }
    }
}
