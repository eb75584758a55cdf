/*
 * Tests the achievements screen of scene "2". Each test writes saved preferences with Saved before
 * the scene starts, then opens the list from the home menu. It claims tiers or quests with clicks,
 * then checks Data.I.Money and the row text read back through Screen. The first row is addressed
 * as Item and the later ones as Item(Clone)[n].
 */
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
    const string Items = "Canvas/Achievements/Panel/Items/";

    /// <summary>
    /// activeInHierarchy is used, so an object under an inactive parent counts as hidden.
    /// </summary>
    static bool Shown(string path) => Commands.Find(path).activeInHierarchy;

    // A saved game: preferences written before the scene starts.
    static void Saved(params (string key, object value)[] prefs)
    {
        foreach (var (key, value) in prefs)
        {
            // Any value that is not an int is cast to string, so passing another type throws
            // InvalidCastException.
            if (value is int i)
                PlayerPrefs.SetInt(key, i);
            else
                PlayerPrefs.SetString(key, (string)value);
        }
        // Every test calls Saved before Start.Scene, so the scene reads these values as it loads.
        PlayerPrefs.Save();
    }

    [Fact]
    public void ClaimingATierPaysItsRewardAndShowsTheNextGoal()
    {
        // Seven games reach the 2 and 6 tiers, so the row reads 7/2 and the pastille counts 2
        // tiers to claim. Money starts at 20: the first claim pays 15, giving 35, and the second
        // pays 25, giving 60.
        Saved(("achi_count_total_games", 7));
        Start.Scene("2");
        Assert.True(Shown("Canvas/Menus/Home/Achievements/Pastille"));
        Run("click Canvas/Menus/Home/Achievements");
        string row = Screen(Items + "Item");
        Assert.Contains("\"7/2\"", row);
        Assert.Contains("Pastille sprite=pastille\n    Text \"2\"", row);
        Run("click " + Items + "Item/Claim");
        Assert.Equal(35, Data.I.Money.val);
        Assert.Contains("\"Finish 6 levels\"", Screen(Items + "Item"));
        Run("click " + Items + "Item/Claim");
        Assert.Equal(60, Data.I.Money.val);
        // After both claims the next goal, 10, is out of reach, so the row's Claim button,
        // ClaimAll and the home pastille are all hidden.
        Assert.Contains("\"7/10\"", Screen(Items + "Item"));
        Assert.False(Shown(Items + "Item/Claim"));
        Assert.False(Shown("Canvas/Achievements/Panel/ClaimAll"));
        Assert.False(Shown("Canvas/Menus/Home/Achievements/Pastille"));
        // After the scene reloads, CallsDestroyed checks that UpdateMe of PastilleAchievments is
        // not called on a destroyed object.
        Run("load 2");
        Assert.False(CallsDestroyed(typeof(PastilleAchievments), "UpdateMe"));
    }

    [Fact]
    public void ClaimAllClaimsEveryReachedTierOfEveryRow()
    {
        // Twenty games reach three tiers (15 + 25 + 35) and seven hints reach two (15 + 25), all
        // added to the starting 20. Afterwards the games row shows its next goal, 40, and the
        // second row shows 10.
        Saved(("achi_count_total_games", 20), ("achi_count_total_hint", 7));
        Start.Scene("2");
        Run("click Canvas/Menus/Home/Achievements");
        Run("click Canvas/Achievements/Panel/ClaimAll");
        Assert.Equal(20 + 15 + 25 + 35 + 15 + 25, Data.I.Money.val);
        Assert.Contains("\"20/40\"", Screen(Items + "Item"));
        Assert.Contains("\"7/10\"", Screen(Items + "Item(Clone)[1]"));
        Assert.False(Shown("Canvas/Achievements/Panel/ClaimAll"));
    }

    [Fact]
    public void QuestPaysItsGoalAndIsReplacedByAnotherQuest()
    {
        Saved(("achievment_Rang", "3,3,0,0,0"), ("achi_count_total_games", 20), ("achi_count_total_coins", 300),
            ("achievment_quest_index", 0), ("achievment_quest_start", 10), ("achievment_quest_goal", 1));
        Start.Scene("2");
        Run("click Canvas/Menus/Home/Achievements");
        string quest = Items + "Item(Clone)[4]";
        // Claiming the quest in the fifth row pays 25 (20 to 45). Its replacement, quest 1, takes
        // the current coin total of 300 as its start, so it reads 0/60.
        Assert.Contains("\"10/6\"", Screen(quest));
        Run("click " + quest + "/Claim");
        Assert.Equal(45, Data.I.Money.val);
        Assert.Contains("\"Place 60 coins\"", Screen(quest));
        Assert.Contains("\"0/60\"", Screen(quest));
        Assert.Equal(1, Data.I.achievment_quest_index.val);
        Assert.Equal(300, Data.I.achievment_quest_start.val);
    }

    [Fact]
    public void ClaimAllRemovesAQuestWithNoReplacementAndTheRowsAreMadeOnce()
    {
        // Here ClaimAll adds only 25 to the starting 20. Because Run returns just the click line,
        // the click logged nothing else.
        Saved(("achievment_Rang", "3,0,0,0,0"), ("achi_count_total_games", 20),
            ("achievment_quest_index", 0), ("achievment_quest_start", 10), ("achievment_quest_goal", 1));
        Start.Scene("2");
        Run("click Canvas/Menus/Home/Achievements");
        Assert.Equal("clicked Canvas/Achievements/Panel/ClaimAll\n", Run("click Canvas/Achievements/Panel/ClaimAll"));
        Assert.Equal(20 + 25, Data.I.Money.val);
        // Items still has five children after the claim, and again after the list is turned off
        // and on, so enabling it again adds no rows.
        Assert.Equal(5, Commands.Find(Items + "Item").transform.parent.childCount);
        Assert.False(Shown("Canvas/Achievements/Panel/ClaimAll"));
        var list = Commands.Find("Canvas/Achievements");
        list.SetActive(false);
        list.SetActive(true);
        Assert.Equal(5, Commands.Find(Items + "Item").transform.parent.childCount);
    }
}
