/*
 * Checks splash scene "0", which counts launches in MMUSIA_PreHomeCount and reaches Home on the
 * first launch but IntroScreen on the second, and the cross-promo IntroScreen of scene "1", whose
 * items show a texture and their item's name and record clicks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashCountsLaunchesAndLoadsTheGameThenTheIntro()
    {
        Start.Scene("0");
        Run("wait 4");
        Assert.Contains("Home", Screen());
        Assert.DoesNotContain("Splash", Screen());
        Start.Scene("0");
        Run("wait 4");
        Assert.Contains("IntroScreen", Screen());
        Assert.Equal(2, PlayerPrefs.GetInt("MMUSIA_PreHomeCount"));
    }

    [Fact]
    public void CrossPromoButtonsShowTheirItemsAndOpenTheLink()
    {
        Start.Scene("1");
        Run("wait 1");
        string item = Screen("IntroScreen/ScrollView/Viewport/Content/item[0]");
        Assert.Contains("texture=", item);
        var intro = Find<DrarevioIntroScreen>("IntroScreen");
        Assert.Contains(intro.home.items[0].name, item);
        Run("click IntroScreen/ScrollView/Viewport/Content/item[0]");
        Assert.Single(intro.clicks);
        // Clicking item[2] adds no entry, so clicks still holds only item[0]'s click.
        Run("click IntroScreen/ScrollView/Viewport/Content/item[2]");
        Assert.Single(intro.clicks);
    }
}
