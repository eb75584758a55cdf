/*
 * Drives scene "2" through path-based commands and checks several game behaviours: game-service
 * sign-in and achievement sync, cloud save and restore, sound and music settings, the jingle,
 * translation and fonts, the money indicator, the banner and the A/B group. FirstLevel holds the
 * click and drag sequence that opens level 1 and plays it to its end, and other tests reuse it.
 * Tests that change class-wide state, such as the sign-in answer, the language, the random seed or
 * achievement steps, reset it or reseed it afterwards so the next test starts from the same point.
 */
using System.IO;
using System.Linq;
using AndroidPlugin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 1 of the easy pack, opened from the home screen and filled to its end.</summary>
static class FirstLevel
{
    /// <summary>
    /// Goes from the home screen through the pack selector to the level selector, clicking one
    /// button per menu in turn, so the caller must already be on the Home menu of scene "2".
    /// </summary>
    public static void Open()
    {
        Commands.Run("click Canvas/Menus/Home/Play");
        Commands.Run("click Canvas/Menus/PackSelector/Difficultys/Difficulty/Scroll/Container/Pack");
        Commands.Run("click Canvas/Menus/LevelSelector/Scroll/Container/Level1");
    }

    /// <summary>
    /// Each pair is a coin index and a target cell index; for example (2, 27) drags coin2 onto
    /// cell[27]. The tests that follow rely on the level being finished after the last drag.
    /// </summary>
    public static void Finish()
    {
        Open();
        foreach (var (coin, cell) in new[] { (5, 14), (5, 15), (5, 16), (5, 21), (2, 27) })
            Commands.Run($"drag Canvas/InGame/Coins/coin{coin}/coin{coin} Canvas/InGame/GameArea/Movable/Grid/cell[{cell}]");
    }
}

public class ServiceTests : GameTest
{
    /// <summary>
    /// Uses activeInHierarchy, so an element under an inactive parent counts as hidden even when
    /// its own active flag is set.
    /// </summary>
    static bool Shown(string path) => Commands.Find(path).activeInHierarchy;

    /// <summary>
    /// True while any entry in the sound manager's playing list has a clip with exactly this name.
    /// </summary>
    static bool Heard(string clip) => SoundEventManager.I.playing.Any(p => p.clip.name == clip);

    /// <summary>
    /// Zeroes steps and clears the unlocked flag of every achievement the plugin holds, and empties
    /// achievments_step, so one test's submissions cannot carry into the next.
    /// </summary>
    static void ClearService()
    {
        foreach (var a in PluginScript.Instance.achievments.Values)
            (a.steps, a.unlocked) = (0, false);
        CollectionEventManager.achievments_step.Clear();
    }

    /// <summary>
    /// With a successful sign-in, both achi_games_10 and achi_games_100 receive the 3 stored games
    /// as steps and Home shows SignedIn; with a failed one nothing is submitted and SignedOut is
    /// shown.
    /// </summary>
    [Theory]
    [InlineData("succeeded", 3, "SignedIn")]
    [InlineData("failed", 0, "SignedOut")]
    public void AchievementProgressIsSubmittedAfterSignInAndSync(string answer, int steps, string label)
    {
        // Saved so the finally block can put the class-wide answer back for later tests.
        string before = GameServices.signInAnswer;
        ClearService();
        GameServices.signInAnswer = answer;
        try
        {
            // Three games are stored before launch, and this is the count the sync must submit.
            PlayerPrefs.SetInt("achi_count_total_games", 3);
            PlayerPrefs.Save();
            Start.Scene("2");
            Assert.True(Shown("Canvas/Menus/Home/" + label));
            // Steps must still be 0 at 7 seconds and present at 11, so submission is pinned to
            // that window after launch.
            Run("wait 7");
            Assert.Equal(0, PluginScript.Instance.GetAchievment("achi_games_10").steps);
            Run("wait 4");
            Assert.Equal(steps, PluginScript.Instance.GetAchievment("achi_games_10").steps);
            Assert.Equal(steps, PluginScript.Instance.GetAchievment("achi_games_100").steps);
            // Three steps of a ten-game achievement must not unlock it.
            Assert.False(PluginScript.Instance.GetAchievment("achi_games_10").unlocked);
        }
        finally
        {
            GameServices.signInAnswer = before;
            ClearService();
        }
    }

    [Fact]
    public void FinishedGameIsSavedToTheCloudAndRestoresALowerLocalSave()
    {
        Start.Scene("2");
        FirstLevel.Finish();
        // Lets the save after the finished game run before the local prefs file is removed.
        Run("wait 4");
        // With the local file gone, only the cloud copy can supply the count of 1 game, the money
        // and level 2's state on the next launch.
        File.Delete(Path.Combine(dir, "playerprefs.txt"));
        Start.Scene("2");
        Assert.Equal(1, Data.I.achi_count_total_games.val);
        Assert.Equal(21, Data.I.Money.val);
        Run("click Canvas/Menus/Home/Play");
        Run("click Canvas/Menus/PackSelector/Difficultys/Difficulty/Scroll/Container/Pack");
        Assert.Contains("sprite=level_b_todo_0", Screen("Canvas/Menus/LevelSelector/Scroll/Container/Level2"));
    }

    [Fact]
    public void SoundAndMusicButtonsMuteTheirClipsShowTheOffIconAndAreKept()
    {
        Start.Scene("2");
        Assert.True(Heard("musique_menu"));
        // Music only stops the menu music and swaps its icon, while Sound sets the stored volume
        // to 0, so the later clicks play no sfx_click.
        Run("click Canvas/Menus/Home/Music");
        Assert.False(Heard("musique_menu"));
        Assert.Contains("sprite=music_off", Screen("Canvas/Menus/Home/Music"));
        Run("click Canvas/Menus/Home/Sound");
        Assert.Equal(0f, Data.I.soundVolume.val);
        Run("click Canvas/Menus/Home/Play");
        Run("click Canvas/Menus/PackSelector/Difficultys/Difficulty/Scroll/Container/Pack");
        Assert.False(Heard("sfx_click"));
        // After relaunch both settings come back from storage; the sound icon stays off, and a
        // second Music click turns the music and its icon back on.
        Start.Scene("2");
        Assert.Contains("sprite=sound_off", Screen("Canvas/Menus/Home/Sound"));
        Run("click Canvas/Menus/Home/Music");
        Assert.True(Heard("musique_menu"));
        Assert.DoesNotContain("sprite=music_off", Screen("Canvas/Menus/Home/Music"));
    }

    [Fact]
    public void GoodJobJingleStopsTheMenuMusicWhichComesBackAfterIt()
    {
        Start.Scene("2");
        FirstLevel.Finish();
        Assert.True(Heard("sfx_goodJob"));
        Assert.False(Heard("musique_menu"));
        // Within 2 seconds the jingle has ended and the menu music must be playing again.
        Run("wait 2");
        Assert.False(Heard("sfx_goodJob"));
        Assert.True(Heard("musique_menu"));
    }

    [Fact]
    public void FrenchTranslatesTheLabelsAndRussianTakesTheCustomFont()
    {
        // Saved so the finally block restores the language that was detected at start.
        var before = TextManager.translate.systemLanguage;
        Start.Scene("2");
        Run("load 2");
        try
        {
            TextManager.SetLanguage(SystemLanguage.French);
            // Opens the achievements panel so that its first item's label can be read.
            Run("click Canvas/Menus/Home/Achievements");
            Assert.Contains("\"Jouer\"", Screen("Canvas/Menus/Home/Play"));
            Assert.Contains("\"Finir 2 niveaux\"", Screen("Canvas/Achievements/Panel/Items/Item"));
            Assert.Equal("font_standard", Find<Text>("Canvas/Menus/Home/Play/Text").font.name);
            TextManager.SetLanguage(SystemLanguage.Russian);
            // Switching to Russian moves the Play label to font_custom, while French kept
            // font_standard.
            Assert.Equal("font_custom", Find<Text>("Canvas/Menus/Home/Play/Text").font.name);
            Assert.False(CallsDestroyed(typeof(TextManager), "OnLanguageChanged"));
        }
        finally
        {
            TextManager.SetLanguage(before);
        }
    }

    [Fact]
    public void MoneyIndicatorShowsOnEachChangeAndHidesThreeSecondsAfterTheLast()
    {
        PlayerPrefs.SetInt("achi_count_total_games", 7);
        PlayerPrefs.Save();
        Start.Scene("2");
        Assert.False(Shown("Canvas/MoneyIndicator"));
        Run("click Canvas/Menus/Home/Achievements");
        Run("click Canvas/Achievements/Panel/Items/Item/Claim");
        Assert.True(Shown("Canvas/MoneyIndicator"));
        // The second claim at 2 seconds restarts the timer: at 4 seconds, 2 after it, the
        // indicator is still shown, and at 5 seconds, 3 after it, it is hidden, so the delay
        // counts from the last change.
        Run("wait 2");
        Run("click Canvas/Achievements/Panel/Items/Item/Claim");
        Run("wait 2");
        Assert.True(Shown("Canvas/MoneyIndicator"));
        Run("wait 1");
        Assert.False(Shown("Canvas/MoneyIndicator"));
    }

    [Fact]
    public void BannerHidesWhileNoMenuIsShownAndComesBackWithTheMenus()
    {
        Start.Scene("2");
        Assert.True(Shown("Canvas/Banner"));
        FirstLevel.Open();
        // The short wait gives the banner time to react before it is checked.
        Run("wait 0.3");
        Assert.False(Shown("Canvas/Banner"));
        Run("click Canvas/InGame/PauseButton");
        // Pause then Levels returns to the level selector, a menu, so the banner must show again.
        Run("click Canvas/InGame/Pause/Levels");
        Run("wait 0.3");
        Assert.True(Shown("Canvas/Banner"));
    }

    // Seed 0 places the player in group 1, seed 1 in group 0.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ABGroupIsStoredAndKeptAtTheNextLaunches(int seed)
    {
        // Fixes the random draw that picks the group on the first launch.
        Random.InitState(seed);
        Start.Scene("2");
        // The group stored by the first launch must be the one tracked last on each of the next
        // three launches.
        int group = PlayerPrefs.GetInt("abtesting_group");
        for (int launch = 0; launch < 3; launch++)
        {
            Start.Scene("2");
            Assert.Equal("ABTesting/group" + group + "/version1", PluginScript.Instance.tracked.Last());
        }
        // Reseeds from the tick count so that later tests do not run with this fixed seed.
        Random.InitState(System.Environment.TickCount);
    }
}
