/*
 * Tests the scene's drawn effects and layouts. Each test starts scene "2" and drives it with Run
 * commands such as click, drag and wait. It then reads meshes from the Screen dump as vertex and
 * triangle counts, or reads transforms and component fields found by path. Some tests call
 * component methods directly, or reach protected members through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EffectTests : GameTest
{
    const string Home = "Canvas/Menus/Home/";
    const string Packs = "Canvas/Menus/PackSelector/";
    const string Levels = "Canvas/Menus/LevelSelector/Scroll/Container/";

    static RectTransform Rect(string path) => Find<RectTransform>(path);

    [Fact]
    public void HomeRouletteSilhouetteAndWavesBuildTheirMeshesAndTheWavesDrift()
    {
        Start.Scene("2");
        string home = Screen(Home.TrimEnd('/'));
        // Screen writes each mesh as its vertex and triangle counts, so Roulette has 308 vertices
        // and 132 triangles.
        Assert.Contains("Roulette mesh=308v132t", home);
        Assert.Contains("Logo mesh=8v6t", home);
        // The pattern accepts seven vertex counts, from 48 to 72 in steps of 4, with any triangle
        // count.
        Assert.Matches(@"Waves mesh=(48|52|56|60|64|68|72)v\d+t", home);
        // This keeps the first strip's pts collection itself, so reading wave[0] after the wait
        // sees a point moved in place.
        var wave = Find<vaguelette>(Home + "Waves").vagues[0].pts;
        float x = wave[0].x;
        Run("wait 0.5");
        Assert.NotEqual(x, wave[0].x);
        // The strips drift right and the last one wraps round to the left.
        var waves = Find<vaguelette>(Home + "Waves").vagues;
        // After ten more seconds the first strip's first point is between 0.15 and 0.3, and the
        // sixth strip's first point is below 0.5.
        Run("wait 10");
        Assert.InRange(waves[0].pts[0].x, 0.15f, 0.3f);
        Assert.True(waves[5].pts[0].x < 0.5f);
    }

    [Fact]
    public void EffectsWithoutASpriteDrawOverTheirRectAndTheDotsUseTheirSprite()
    {
        Start.Scene("2");
        var dots = Find<pointillés>(Packs + "PacksWheel/Dots");
        Assert.Equal("dot", dots.mainTexture.name);
        dots.from.Add(Rect(Home + "Play"));
        dots.to.Add(Rect(Home + "Logo"));
        var wave = Find<vaguelette>(Home + "Waves");
        var logo = Find<silhouette2D>(Home + "Logo");
        // Clearing s on all three graphics makes each build its mesh without a sprite. The dots
        // also get one link, from Play to Logo, so they have something to draw.
        wave.s = logo.s = dots.s = null;
        foreach (Graphic g in new Graphic[] { wave, logo, dots })
        {
            var mesh = new VertexHelper();
            // OnPopulateMesh is protected, so it is called through reflection, and the
            // VertexHelper's private positions list is read the same way. g.name labels any
            // failing point with its graphic's name.
            g.GetType().GetMethod("OnPopulateMesh", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g, new object[] { mesh });
            var points = (List<Vector3>)typeof(VertexHelper).GetField("positions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mesh);
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.False(float.IsNaN(p.x) || float.IsNaN(p.y), g.name));
        }
    }

    [Fact]
    public void PlayArrowJumpsAndHelpPagesSnapToTheNearestPage()
    {
        Start.Scene("2");
        // Twelve samples taken 0.1 s apart cover 1.2 s of the jump. One sample must be exactly 0,
        // and the highest must lie between 60 and 80.
        var heights = Enumerable.Range(0, 12).Select(_ => { Run("wait 0.1"); return Rect(Home + "Play/Arrow").anchoredPosition.y; }).ToList();
        Assert.Contains(0f, heights);
        Assert.InRange(heights.Max(), 60f, 80f);
        // The bar spans the screen's width: the pointer goes to 0.4 of it.
        var pointer = SceneKit.Go("Pointer", Commands.Find(Home + "Play"));
        pointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-108, 0);
        Run("drag " + Home + "HelpPages " + Home + "Play/Pointer");
        // The \d? allows one more digit after 0.4.
        Assert.Matches(@"HelpPages \[button\] value=0\.4\d?\n", Screen(Home + "HelpPages"));
        // A finger that holds the bar again keeps it there until it lets go.
        var trigger = Find<EventTrigger>(Home + "HelpPages");
        // OnBeginDrag with an empty PointerEventData holds the bar, so 0.3 s later its value has
        // not changed. After OnEndDrag it snaps from 0.4 to 0.5.
        trigger.OnBeginDrag(new PointerEventData());
        string held = Screen(Home + "HelpPages");
        Run("wait 0.3");
        Assert.Equal(held, Screen(Home + "HelpPages"));
        trigger.OnEndDrag(new PointerEventData());
        Run("wait 0.3");
        Assert.Equal("Canvas/Menus/Home/HelpPages [button] value=0.5\n", Screen(Home + "HelpPages"));
    }

    [Fact]
    public void LevelListScrollShrinksLevelsLeavingTheBandAndScrollsTheBackground()
    {
        Start.Scene("2");
        Run("click " + Home + "Play");
        Run("click " + Packs + "Difficultys/Difficulty/Scroll/Container/Pack");
        // Half a second after the pack opens, Level1 is at full scale and the fifth level,
        // Level2(Clone)[4], is at zero. Dragging the list to Bottom swaps the two scales and moves
        // the background's uvRect.y past 0.3.
        Run("wait 0.5");
        Assert.Equal(Vector3.one, Rect(Levels + "Level1").localScale);
        Assert.Equal(Vector3.zero, Rect(Levels + "Level2(Clone)[4]").localScale);
        Run("drag Canvas/Menus/LevelSelector/Scroll Canvas/Menus/LevelSelector/Bottom");
        Run("wait 0.5");
        Assert.Equal(Vector3.zero, Rect(Levels + "Level1").localScale);
        Assert.Equal(Vector3.one, Rect(Levels + "Level2(Clone)[4]").localScale);
        Assert.True(Find<RawImage>("Canvas/Background").uvRect.y > 0.3f);
        // The band reaches the list items through their images' material.
        Assert.Same(Find<LevelList>("Canvas/Menus/LevelSelector").materiaux[0], Find<Image>(Levels + "Level2(Clone)[4]").material);
        Assert.Same(Find<Difficulty>(Packs + "Difficultys/Difficulty").materiaux[0], Find<Image>(Packs + "Difficultys/Difficulty/Scroll/Container/Pack").material);
    }

    [Fact]
    public void PlayTakesTheScreenSnapshotThePageTurnFolds()
    {
        Start.Scene("2");
        var turn = Find<PageTransition>("Canvas/PageTransition");
        // There is no snapshot until Play is clicked. The click makes a 1080 by 1920
        // RenderTexture, and a 58-vertex, 82-triangle mesh appears in the full Screen dump.
        Assert.Null(turn.mainTexture);
        Run("click " + Home + "Play");
        var snapshot = Assert.IsType<RenderTexture>(turn.mainTexture);
        Assert.Equal((1080, 1920), (snapshot.width, snapshot.height));
        Assert.Contains("PageTransition mesh=58v82t", Screen());
    }

    [Fact]
    public void PackWheelDragMovesItsDottedLinkedPacksAndSpinsOn()
    {
        Start.Scene("2");
        Run("click " + Home + "Play");
        Assert.Contains("Dots mesh=24v12t", Screen(Packs + "PacksWheel"));
        // A link ends at the tile's offsetMin from the lower left corner of the wheel: by the tile.
        var area = Rect(Packs + "PacksWheel/Dots").rect;
        // The loop checks the first three tiles, PackPrefab(Clone)[0] to [2], and allows the link
        // end up to 250 units from each one.
        for (int i = 0; i < 3; i++)
        {
            var tile = Rect(Packs + "PacksWheel/PackPrefab(Clone)[" + i + "]");
            Assert.InRange((new Vector2(area.x, area.y) + tile.offsetMin - (Vector2)tile.localPosition).magnitude, 0f, 250f);
        }
        var first = Rect(Packs + "PacksWheel/PackPrefab(Clone)[0]");
        Assert.Equal(0.75f, first.localScale.x);
        // Dragging the wheel to Bottom moves the first tile below -504 and shrinks it under its
        // 0.75 scale. Half a second later it has moved lower still, with no drag.
        Run("drag " + Packs + "PacksWheel " + Packs + "Difficultys/Difficulty/Bottom");
        float y = first.localPosition.y;
        Assert.True(y < -504f);
        Assert.True(first.localScale.x < 0.75f);
        Run("wait 0.5");
        Assert.True(first.localPosition.y < y);
    }

    [Fact]
    public void MixCoinSitsRightOfThePriceAndPaletteCellsFillTheBar()
    {
        Start.Scene("2");
        Assert.Equal(new Vector2(200, 200), Find<GridLayoutGroup>("Canvas/InGame/Coins").cellSize);
        Run("click " + Home + "Play");
        string mix = Packs + "Difficultys/Difficulty(Clone)[3]/Mix/";
        // The coin's left edge must equal the price's right edge exactly.
        Assert.Equal(Rect(mix + "Price").offsetMax.x, Rect(mix + "Coin").offsetMin.x);
        Assert.Equal(new Vector2(60, 60), Rect(mix + "Coin").rect.size);
    }

    [Fact]
    public void AnImageExplodesIntoShardsThatFade()
    {
        Start.Scene("2");
        Data.I.goodjob.SetActive(true);
        var particles = Find<Particule>("Canvas/Menus/GoodJob/Particles");
        // The arrow image bursts into 32 shards, and the mesh has 3 vertices per shard (32 × 3 =
        // 96). By 2.5 s after the burst, none are left.
        Data.I.particules.Explosion(Find<Image>("Canvas/Menus/GoodJob/Next/Arrow"));
        Run("wait 1");
        Assert.Equal(32, particles.count);
        Assert.Contains("mesh=96v32t", Screen("Canvas/Menus/GoodJob/Particles"));
        Run("wait 1.5");
        Assert.Equal(0, particles.count);
    }

    [Fact]
    public void GoodJobExplodesParticlesThatFadeAndSwaysTheNextArrow()
    {
        Start.Scene("2");
        // Finishing the first level and waiting 4.2 s gives 60 particles, which make 180 vertices
        // (60 × 3).
        FirstLevel.Finish();
        Run("wait 4.2");
        var particles = Find<Particule>("Canvas/Menus/GoodJob/Particles");
        Assert.Equal(60, particles.count);
        Assert.Contains("mesh=180v60t", Screen("Canvas/Menus/GoodJob/Particles"));
        float x = Rect("Canvas/Menus/GoodJob/Next/Arrow").anchoredPosition.x;
        // Two seconds later all the particles have faded, and the Particles line shows no mesh at
        // all.
        Run("wait 2");
        Assert.Equal(0, particles.count);
        Assert.DoesNotContain("mesh=", Screen("Canvas/Menus/GoodJob/Particles"));
        float x2 = Rect("Canvas/Menus/GoodJob/Next/Arrow").anchoredPosition.x;
        Assert.NotEqual(x, x2);
        // Over those 2 s the Next arrow's x changes, and it stays between -80 and 0.
        Assert.InRange(x2, -80f, 0f);
    }
}
