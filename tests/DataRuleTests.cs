/*
 * Tests the level and pack rules held by Data.I after scene "2" starts: prices, locks and
 * purchases, the level index, the money paid for a finished level, and the cost and resets of Mix.
 * The tests set Data fields directly, call its methods and read the results. They use Run only to
 * let timed steps pass or to click a menu button.
 */
using Xunit;

public class DataRuleTests : GameTest
{
    [Fact]
    public void PackPricesLocksAndPurchasesFollowDifficultyAndPackParity()
    {
        Start.Scene("2");
        var d = Data.I;
        Assert.Equal(new[] { 10, 10, 50, 250000 }, new[] { d.prices(0), d.prices(1), d.prices(2), d.prices(24) });
        Assert.Equal(new[] { false, true, false, true }, new[] { d.packLocked(0, 0), d.packLocked(0, 1), d.packLocked(0, 2), d.packLocked(4, 0) });
        Assert.Equal(new[] { false, true, true, false, false }, new[] { d.packFstToBuy(0, 0), d.packFstToBuy(3, 0), d.packFstToBuy(0, 2), d.packFstToBuy(0, 3), d.packFstToBuy(4, 2) });
        Assert.True(d.packToBuy(3, 0));
        // A level opens when the one before is done; every level of a pack to buy is open.
        Assert.Equal(new[] { false, true, false }, new[] { d.levelLocked(0, 0, 0), d.levelLocked(0, 0, 1), d.levelLocked(3, 0, 7) });
        // Marking level 0 and the pack's last level, 99, as done, setting numberMix to 1 and
        // buying pack (3, 0) together turn all four checks below to false.
        d.LevelDone[0, 0, 0] = true;
        d.LevelDone[0, 0, 99] = true;
        d.numberMix.val = 1;
        d.packBuy(3, 0);
        Assert.Equal(new[] { false, false, false, false }, new[] { d.levelLocked(0, 0, 1), d.packLocked(0, 1), d.packLocked(4, 0), d.packToBuy(3, 0) });
    }

    [Fact]
    public void LevelIndexCountsPacksOfEasierDifficultiesAndMixesTheRandomOne()
    {
        Start.Scene("2");
        var d = Data.I;
        // Difficulty 0's first pack starts at index 0, so the index is the level itself. The 742
        // below is 7 packs of 100 levels plus 42.
        Assert.Equal(7, d.indexLevel(0, 0, 7));
        Assert.Equal(742, d.indexLevel(3, 0, 42)); // after 3 + 2 + 2 packs
        // Worked through: 250 × 331 = 82750, and 82750 − 91 × 900 = 850.
        Assert.Equal(850, d.indexLevel(4, 1, 2)); // ((1*11 + 2*7) * 10 + 0) * 331 % 900
        // numberMix 1 adds 1 where the first sum added 0, and seedMix 103 turns the multiplier 331
        // into 434. Then 251 × 434 = 108934, which leaves 34 after taking away 121 × 900.
        d.numberMix.val = 1;
        d.seedMix.val = 103;
        Assert.Equal(34, d.indexLevel(4, 1, 2)); // (250 + 1) * 434 % 900
    }

    [Fact]
    public void FinishedLevelPaysTheRoundedRootOfLevelPackAndDifficultyAndCountsOnce()
    {
        Start.Scene("2");
        var d = Data.I;
        // The three arguments count from 0, hence 7, 1 and 3 under the root, and 4.58 rounds to 5.
        // The label shows +5 at once, but Money goes from 20 to 25 only after the 3-second wait.
        d.LoadLevel(6, 0, 2); // sqrt(7 * 1 * 3) = 4.58
        d.game.GetSolution();
        Assert.Equal("+5", d.goodJobMoneyIncr.text);
        Assert.Equal(20, d.Money.val);
        Run("wait 3");
        Assert.Equal(25, d.Money.val);
        Assert.True(d.nextButton.activeSelf);
        // Solving again after Retry pays another 5 (to 30), yet CountLevelDone and
        // CountLevelDoneDifficulty stay at 1.
        Run("click Canvas/Menus/GoodJob/Retry");
        d.game.GetSolution();
        Run("wait 3");
        Assert.Equal(30, d.Money.val);
        Assert.Equal(1, d.CountLevelDone[2, 0]);
        Assert.Equal(1, d.CountLevelDoneDifficulty[2]);
        d.LoadLevel(99, 0, 0); // sqrt(100); the last level of a pack has no Next
        d.game.GetSolution();
        Assert.Equal("+10", d.goodJobMoneyIncr.text);
        Run("wait 3");
        Assert.False(d.nextButton.activeSelf);
    }

    [Fact]
    public void MixChargesItsPriceAndClearsMixProgressAndOnlyASavedMixGame()
    {
        Start.Scene("2");
        var d = Data.I;
        // The first Mix costs 10 (100 to 90) and raises mixPrice to 30, which the second Mix then
        // charges (90 to 60).
        d.Money.val = 100;
        d.LevelDone[4, 0, 5] = true;
        d.CountLevelDone[4, 0] = 1;
        d.CountLevelDoneDifficulty[4] = 1;
        // Mix clears the saved game only when its first field is 4, the difficulty whose progress
        // Mix resets. A saved game starting with 0 survives the second Mix.
        d.savedGame.val = "4;0;5;100|0;";
        d.Mix();
        Assert.Equal(90, d.Money.val);
        Assert.Equal("", d.savedGame.val);
        Assert.False(d.LevelDone[4, 0, 5]);
        Assert.Equal(0, d.CountLevelDone[4, 0] + d.CountLevelDoneDifficulty[4]);
        Assert.Equal(30, d.mixPrice);
        d.savedGame.val = "0;0;5;100|0;";
        d.Mix();
        Assert.Equal(60, d.Money.val);
        Assert.Equal("0;0;5;100|0;", d.savedGame.val);
        Assert.Equal(206, d.seedMix.val);
    }
}
