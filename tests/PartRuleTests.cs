/*
 * Checks the parts around the board: achievement tiers, claiming and the progress queue, the hint
 * cooldown, the cloud merge rule, the promo image cache, HSL colours, the particle pool and the
 * vertex counts of drawn effects. Most tests start scene "2" and read components through Find. The
 * cache test starts scene "1" and writes into the per-test data folder that GameTest creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartRuleTests : GameTest
{
    [Fact]
    public void AchievementTiersGrowWithDistinctGoalsAndRewardsRoundUpToFive()
    {
        Start.Scene("2");
        var al = Find<AchievmentsList>("Canvas/Achievements");
        // Raw goals 2, 6, 16, 40, 96 keep just enough digits to differ from their neighbours.
        Assert.Equal(new[] { 2, 6, 10, 40, 90 }, Enumerable.Range(0, 5).Select(i => al.items[0].values[i]));
        // Neither the second item's goals nor a free list growing by 5% from 1000 may repeat a
        // value after rounding, over the first 21 terms.
        foreach (var list in new[] { al.items[1].values, new AchievmentsList.InfiniteList { v0 = 1000, times = 1.05f } })
            for (int i = 0; i < 20; i++)
                Assert.True(list[i] < list[i + 1], i + ": " + list[i] + " " + list[i + 1]);
        // These are the rewards for goals 100, 50 and 2.
        Assert.Equal(new[] { 100, 75, 15 }, new[] { al.collect(100), al.collect(50), al.collect(2) });
    }

    [Fact]
    public void ClaimingEveryReachedTierRaisesRankAndPaysAndQuestsComeOnlyFromItemsPastRankOne()
    {
        Start.Scene("2");
        var d = Data.I;
        d.achi_count_total_games.val = 6; // tiers 2 and 6
        // Items 1 to 4 already have rank 1, so item 0 is the only one left at rank one.
        for (int i = 1; i < 5; i++)
            d.achievment_Rang[i] = 1;
        Find<AchievmentsList>("Canvas/Achievements").ClaimAll();
        Assert.Equal(2, d.achievment_Rang[0]);
        // The money is the starting 20 plus the rewards of the two tiers just claimed.
        Assert.Equal(20 + 15 + 25, d.Money.val);
        // No quest is chosen until the scene starts again. Then one is picked, and six items are
        // listed.
        Assert.Equal(-1, d.achievment_quest_index.val);
        Start.Scene("2");
        Assert.Equal(0, Data.I.achievment_quest_index.val);
        Assert.Equal(6, Commands.Find("Canvas/Achievements/Panel/Items").transform.childCount);
    }

    [Fact]
    public void ProgressQueueKeepsOnlyTheLastOfEachRunOfFillsOrResets()
    {
        Start.Scene("2");
        var it = Find<AchievmentsItem>("Canvas/Achievements/Panel/Items/Item");
        it.togo.Clear();
        foreach (var f in new[] { 0.3f, 0.5f, 0, 0, 1, 0.8f })
            it.ToGo(f);
        Assert.Equal(new[] { 0.5f, 0, 0.8f }, it.togo);
    }

    [Fact]
    public void HintIsFreeAfterTheCooldownAndShowsTheFractionLeftBefore()
    {
        Start.Scene("2");
        var h = Find<HintButton>("Canvas/InGame/HintButton");
        Assert.Equal(-1, h.timeToWait);
        Data.I.lastHint.val = DateTime.Now.AddMinutes(-15);
        // 15 of 60 minutes gone leaves 0.75 of the wait. After 61 minutes, timeToWait is -1,
        // meaning free.
        Assert.InRange(h.timeToWait, 0.74f, 0.76f);
        Data.I.lastHint.val = DateTime.Now.AddMinutes(-61);
        Assert.Equal(-1, h.timeToWait);
    }

    [Fact]
    public void CloudDataWinsOnlyWithStrictlyMoreGames()
    {
        Start.Scene("2");
        Data.I.achi_count_total_games.val = 5;
        var cloud = Find<MyCloud>("Data");
        var offsets = new Dictionary<string, int> { ["achi_count_total_games"] = 4 };
        bool Wins(int games)
        {
            var b = new byte[8];
            // The game count is written as an int at byte 4, the offset given for
            // achi_count_total_games.
            BitConverter.GetBytes(games).CopyTo(b, 4);
            return cloud.OverrideValues(b, offsets, null);
        }
        Assert.Equal(new[] { false, false, true }, new[] { Wins(4), Wins(5), Wins(6) });
    }

    [Fact]
    public void ImageCacheNamesFilesByUrlLettersDownloadsOnMissAndReadsTheFileOnHit()
    {
        Assert.Equal("httpsxcomab1png", IntroScreenImageCacheManager.getFilename(" HTTPS://X.com/a-b_1.png "));
        Start.Scene("1");
        string src = Path.Combine(dir, "img.png");
        File.Copy(EngineHost.DataFile("promo/item1.png"), src);
        string url = new Uri(src).AbsoluteUri;
        var b = Find<IntroScreenButton>("IntroScreen/ScrollView/Viewport/Content/item[2]");
        IntroScreenImageCacheManager.Instance.getImageCache(b, url, null, null, "A", "L");
        Run("wait 0.1");
        // The first request downloads the file into imgcache under the dir of this test.
        Assert.True(File.Exists(Path.Combine(dir, "imgcache", IntroScreenImageCacheManager.getFilename(url))));
        Assert.NotNull(b._text.texture);
        File.Delete(src);
        b.cleanImageAndLabelInList();
        // The source is deleted first, so this texture can only come from the cached file.
        IntroScreenImageCacheManager.Instance.getImageCache(b, url, null, null, "B", "L");
        Run("wait 0.1");
        Assert.Equal("B", b.label.text);
        Assert.NotNull(b._text.texture);
    }

    [Fact]
    public void HslConvertsBothWaysIncludingAWrappedHueAndGrey()
    {
        var pink = new ColorHsl(new Color(1, 0, 0.5f));
        Assert.Equal((330, 1f, 0.5f), (pink.h, pink.s, pink.l));
        var grey = new ColorHsl(new Color(0.4f, 0.4f, 0.4f, 0.3f));
        Assert.Equal((0, 0f, 0.4f, 0.3f), (grey.h, grey.s, grey.l, grey.a));
        Assert.Equal((120, 240), (new ColorHsl(new Color(0, 1, 0)).h, new ColorHsl(new Color(0, 0, 1)).h));
        // The colours are compared through ToString, which rounds the components. A hue of 360
        // converts back to the same red as 0.
        Assert.Equal(new Color(1, 0, 0.5f).ToString(), new ColorHsl(330, 1, 0.5f).getRGBColor().ToString());
        Assert.Equal(new Color(0, 0.5f, 0).ToString(), new ColorHsl(120, 1, 0.25f).getRGBColor().ToString());
        Assert.Equal(new Color(1, 0.5f, 0.5f).ToString(), new ColorHsl(0, 1, 0.75f).getRGBColor().ToString());
        Assert.Equal(new Color(1, 0, 0).ToString(), new ColorHsl(360, 1, 0.5f).getRGBColor().ToString());
    }

    [Fact]
    public void DeadParticlesLeaveThePoolAndTheirSlotsAreReused()
    {
        Start.Scene("2");
        Data.I.goodjob.SetActive(true);
        var p = Find<Particule>("Canvas/Menus/GoodJob/Particles");
        Data.I.particules.Emit(new Vector2(0.5f, 0.5f));
        // These are the 20 slot objects used by the first burst.
        var slots = p.particules.Take(20).ToList();
        Run("wait 1");
        // 60 vertices and 20 triangles: one triangle of three vertices for each particle.
        Assert.Contains("mesh=60v20t", Screen("Canvas/Menus/GoodJob/Particles"));
        Run("wait 1.5");
        Assert.Equal(0, p.count);
        Data.I.particules.Emit(new Vector2(0.5f, 0.5f));
        Assert.Equal(20, p.count);
        // The second burst reuses the same 20 slots, and the pool does not grow past them.
        Assert.Equal(slots.ToHashSet(), p.particules.Take(20).ToHashSet());
        Assert.Null(p.particules[20]);
        Assert.Single(Screen("Canvas/Menus/GoodJob/Particles").Split('\n'), l => l.Contains("render"));
        // Particles live as long as their curves: here five seconds.
        foreach (var part in Data.I.particules.emiters)
            part.alpha = part.scale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(5, 0.5f));
        Data.I.particules.Emit(new Vector2(0.5f, 0.5f));
        Run("wait 4");
        Assert.Equal(20, p.count);
    }

    [Fact]
    public void EffectMeshesHaveTheVertexCountsOfTheirShapes()
    {
        Start.Scene("2");
        var r = Find<RouletteGFX>("Canvas/Menus/Home/Roulette");
        // Four slices of PI/2 in steps of 0.15 (11 steps) or 0.5 (4 steps); 7 vertices, 3 triangles a step.
        Assert.Equal((308, 132), (r.meshVertexCount, r.meshTriangleCount));
        // The roulette has 4 slices × 11 steps × 7 vertices = 308 and × 3 triangles = 132. At 0.5
        // it has 4 × 4 steps: 112 and 48.
        r.precision = 0.5f;
        r.SetVerticesDirty();
        EngineHost.Frame();
        Assert.Equal((112, 48), (r.meshVertexCount, r.meshTriangleCount));
        var w = Find<vaguelette>("Canvas/Menus/Home/Waves");
        // Each wave has pts.Length / 2 - 1 quads, each of 4 vertices and 2 triangles.
        int quads = w.vagues.Sum(v => v.pts.Length / 2 - 1);
        Assert.Equal((quads * 4, quads * 2), (w.meshVertexCount, w.meshTriangleCount));
        var page = Find<PageTransition>("Canvas/PageTransition");
        // A grid of 6 × 9 points with 5 × 8 cells of two triangles each, plus one quad of 4
        // vertices and 2 triangles.
        Assert.Equal((6 * 9 + 4, 5 * 8 * 2 + 2), (page.meshVertexCount, page.meshTriangleCount));
        Run("click Canvas/Menus/Home/Play");
        var dots = Find<pointillés>("Canvas/Menus/PackSelector/PacksWheel/Dots");
        Assert.Equal((24, 12), (dots.meshVertexCount, dots.meshTriangleCount)); // 2 links of 3 dashes
    }
}
