/*
 * Exercises the UI mesh effects and effect components by building small RectTransform objects
 * under a fresh canvas, letting a frame pass and checking the vertices, colours and materials each
 * Graphic ends with. Most rects are 100 by 50, so their corners come out at ±50, ±25. Several
 * objects are built inactive and switched on only after their fields are set, so the components'
 * enable-time code sees the final settings. The last two tests drive LineEffect through a
 * LineRenderer with 0.25 s frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EffectTests : Scene
{
    /// <summary>
    /// Each test builds its UI under a canvas made fresh in the constructor.
    /// </summary>
    readonly Transform canvas;

    public EffectTests() { canvas = new GameObject("canvas", typeof(RectTransform)).AddComponent<Canvas>().transform; }

    /// <summary>
    /// Opaque colour from three channels.
    /// </summary>
    static Color C(float r, float g, float b) { return new Color(r, g, b, 1f); }

    [Fact]
    public void GradualColoursTheImageCornersAndANoDrawingRayCasterOverItStillTakesTheClick()
    {
        GameObject go = Ui("image", canvas, 0, 0, 100, 50);
        go.AddComponent<Image>();
        Gradual gradual = go.AddComponent<Gradual>();
        gradual.LeftUpColor = Color.red;
        gradual.RightUpColor = C(0, 1, 0);
        gradual.LeftDownColor = C(0, 0, 1);
        gradual.RightDownColor = Color.black;
        NoDrawingRayCaster catcher = Ui("catcher", canvas, 0, 0, 20, 20).AddComponent<NoDrawingRayCaster>();
        Frames(1);

        UIVertex[] v = go.GetComponent<Image>().vertices;
        // An Image draws its rect as two triangles, six vertices, so two corners appear twice.
        Assert.Equal(6, v.Length);
        Dictionary<Vector2, Color32> corners = new Dictionary<Vector2, Color32>
        {
            { new Vector2(-50, 25), Color.red }, { new Vector2(50, 25), C(0, 1, 0) },
            { new Vector2(-50, -25), C(0, 0, 1) }, { new Vector2(50, -25), Color.black },
        };
        // Each vertex takes the colour of the corner it sits on.
        foreach (UIVertex x in v) Assert.Equal(corners[x.position], x.color);
        gradual.enabled = false;
        Frames(1);
        // Disabled, the effect leaves the image's white vertices unchanged.
        Assert.All(go.GetComponent<Image>().vertices, x => Assert.Equal((Color32)Color.white, x.color));

        // The catcher adds no vertices, yet the raycast hits it ahead of the image.
        Assert.Empty(catcher.vertices);
        List<RaycastResult> hits = new List<RaycastResult>();
        new GameObject("events").AddComponent<EventSystem>().RaycastAll(new PointerEventData(null) { position = new Vector2(640, 360) }, hits);
        Assert.Equal(new[] { catcher.gameObject, go }, hits.Select(h => h.gameObject));
    }

    [Theory]
    [InlineData(EScrollDirection.Vertical, new[] { 0f, 0.25f, 1f }, new[] { 0f, 0.5f, 0.75f, 1f })]
    [InlineData(EScrollDirection.Horizontal, new[] { 0f, 0.25f, 0.5f, 1f }, new[] { 0f, 1f })]
    public void AdvancedGradualRebuildsTheRectAsAGridAtTheKeyTimes(EScrollDirection alphaDir, float[] columns, float[] rows)
    {
        GameObject go = Ui("image", canvas, 0, 0, 100, 50);
        AdvancedGradual effect = go.AddComponent<AdvancedGradual>();
        Gradient colour = new Gradient(), alpha = new Gradient();
        Set(colour, "m_colorKeys", new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(C(0, 1, 0), 0.25f), new GradientColorKey(C(0, 0, 1), 1) });
        Set(alpha, "m_alphaKeys", new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0.2f, 0.25f), new GradientAlphaKey(0.6f, 0.5f), new GradientAlphaKey(1, 1) });
        Set(effect, "colorGradient", colour);
        Set(effect, "alphaGradient", alpha);
        Set(effect, "alphaGradientDir", alphaDir);
        Set(effect, "colorGradientDir", EScrollDirection.Horizontal);
        Frames(1);

        UIVertex[] v = go.GetComponent<Image>().vertices;
        // Columns are the key times of the horizontal gradients and rows those of the vertical
        // ones, turned by 1 - t: vertical alpha keys 0, 0.25, 0.5, 1 give rows 1, 0.75, 0.5, 0, so
        // 2 columns by 3 rows make 36 vertices; horizontal alpha gives columns 0, 0.25, 0.5, 1 and
        // one row, so 18.
        Assert.Equal((columns.Length - 1) * (rows.Length - 1) * 6, v.Length);
        Assert.Equal(columns, v.Select(x => (x.position.x + 50) / 100).Distinct().OrderBy(x => x));
        Assert.Equal(rows, v.Select(x => (x.position.y + 25) / 50).Distinct().OrderBy(x => x));
        foreach (UIVertex x in v)
        {
            // uv0 carries the vertex's place in the rect from 0 to 1, x across and y up.
            float h = x.uv0.x, row = x.uv0.y;
            Assert.Equal(new Vector2(h * 100 - 50, row * 50 - 25), (Vector2)x.position);
            Color expected = colour.Evaluate(h);
            // A vertical gradient is read from the top down, so time 0 is the top row.
            expected.a = alpha.Evaluate(alphaDir == EScrollDirection.Horizontal ? h : 1 - row).a;
            Assert.Equal((Color32)expected, x.color);
        }
        // The 0.2 alpha key at 0.25 lands on a vertex as 0.2 × 255 = 51.
        Assert.Contains(v, x => (alphaDir == EScrollDirection.Horizontal ? x.uv0.x : 1 - x.uv0.y) == 0.25f && x.color.a == 51);
    }

    [Theory]
    [InlineData("HorFlip", new float[] { 50, 25 })]
    [InlineData("VerFlip HorMirror", new float[] { -50, -25, 150, -25 })]
    [InlineData("HorMirror VerMirror", new float[] { -50, 25, 150, 25, -50, -75, 150, -75 })]
    public void MirrorFlipsInPlaceAndAppendsMirroredCopies(string flags, float[] topLeftOfEachCopy)
    {
        GameObject go = Ui("image", canvas, 0, 0, 100, 50);
        Mirror mirror = go.AddComponent<Mirror>();
        foreach (string f in flags.Split(' ')) Set(mirror, f, true);
        Frames(1);

        UIVertex[] v = go.GetComponent<Image>().vertices;
        int copies = topLeftOfEachCopy.Length / 2;
        // Each copy is six vertices, the rect itself first.
        Assert.Equal(6 * copies, v.Length);
        for (int c = 0; c < copies; c++)
        {
            // The vertex with uv (0, 1) shows where each copy's top-left went: HorFlip moves it to
            // (50, 25), HorMirror reflects it across the right edge from -50 to 150, and VerMirror
            // across the bottom edge from 25 to -75.
            UIVertex topLeft = v.Skip(6 * c).Take(6).Single(x => x.uv0 == new Vector4(0, 1, 0, 0));
            Assert.Equal(new Vector2(topLeftOfEachCopy[2 * c], topLeftOfEachCopy[2 * c + 1]), (Vector2)topLeft.position);
        }
    }

    [Theory]
    [InlineData("ab<s>cd</s>e", VerticalWrapMode.Truncate, "abcde", new float[] { -10, 20, 20 }, 50, 60)]
    [InlineData("abcd<s>efgh</s>", VerticalWrapMode.Overflow, "abcdefgh", new float[] { 10, 20, 20, -30, 0, 20 }, 60, 40)]
    public void StrikeThroughTextStrikesEachSpanOnEachLine(string raw, VerticalWrapMode vertical, string shown, float[] strikes, float width, float height)
    {
        StrikeThroughText text = Ui("text", canvas, 0, 0, 60, 60).AddComponent<StrikeThroughText>();
        text.font = new Font();
        text.fontSize = 20;
        text.verticalOverflow = vertical;
        text.text = raw;
        Frames(1);

        Assert.Equal(shown, text.text);
        UIVertex[] v = text.vertices;
        // Tags are stripped from the shown text; each shown character gives four vertices, and
        // each struck span on each line adds one quad after them.
        Assert.Equal(shown.Length * 4 + strikes.Length / 3 * 4, v.Length);
        for (int i = 0; i < strikes.Length / 3; i++)
        {
            UIVertex[] quad = v.Skip(shown.Length * 4 + i * 4).Take(4).ToArray();
            float x = strikes[3 * i], y = strikes[3 * i + 1], w = strikes[3 * i + 2];
            // Font size 20 in a 60 wide rect gives 10 units a character and six characters a line,
            // from x = -30 and y = 30; in the second case the span wraps, striking e and f at x =
            // 10 and g and h at x = -30 on the next line, each a 5 high bar whose lower edge is
            // the line's middle.
            Assert.Equal(new[] { new Vector2(x, y + 5), new Vector2(x + w, y + 5), new Vector2(x + w, y), new Vector2(x, y) }, quad.Select(q => (Vector2)q.position));
            Assert.All(quad, q => Assert.Equal((Color32)Color.red, q.color));
        }
        Assert.Equal(width, text.preferredWidth);
        Assert.Equal(height, text.preferredHeight);

        text.text = "";
        Frames(1);
        Assert.Equal("", text.text);
        // Clearing the text leaves no vertices, strike bars included.
        Assert.Empty(text.vertices);
    }

    [Fact]
    public void ImageEffectGraysAPanelWithItsInactiveChildAndNormalGivesBackTheDefault()
    {
        GameObject panel = Ui("panel", canvas, 0, 0, 200, 200);
        // The third graphic sits on an inactive child, which the effect still reaches.
        Graphic[] graphics = { panel.AddComponent<Image>(), Ui("label", panel.transform, 0, 0, 50, 20).AddComponent<Text>(), Inactive(Ui("icon", panel.transform, 0, 0, 20, 20)).AddComponent<Image>() };
        ImageEffect effect = ImageEffect.Get(panel);

        effect.SetEffect((int)EImgEffect.Gray);
        Material gray = graphics[0].material;
        Assert.Equal("UI/MDefault", gray.shader.name);
        Assert.Equal(1f, gray.GetFloat("_Gray"));
        // Every graphic shares the one gray material.
        Assert.All(graphics, g => Assert.Same(gray, g.material));

        effect.SetEffect(42);
        // A value with no EImgEffect member falls back to Normal, and each graphic gets its
        // default material back.
        Assert.Equal(EImgEffect.Normal, effect.EffectType);
        Assert.All(graphics, g => Assert.Same(g.defaultMaterial, g.material));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UIGrayEffectGraysItsGraphicsAndRestoresThemOnDisable(bool includeChildren)
    {
        // The panel stays inactive until all settings are in, so the effect applies them on
        // enable.
        GameObject panel = Inactive(Ui("panel", canvas, 0, 0, 200, 200));
        Graphic[] graphics = { panel.AddComponent<Image>(), Ui("a", panel.transform, 0, 0, 20, 20).AddComponent<Image>(), Ui("b", panel.transform, 0, 0, 20, 20).AddComponent<Text>(), Ui("except", panel.transform, 0, 0, 20, 20).AddComponent<Image>() };
        graphics[2].raycastTarget = false;
        UIGrayEffect effect = panel.AddComponent<UIGrayEffect>();
        effect.IncludeChildren = includeChildren;
        effect.GreyFactor = 0.5f;
        effect.Excepts = new[] { graphics[3].transform };
        panel.SetActive(true);

        Material gray = graphics[0].material;
        Assert.Equal("FlowerCards/UiGrayEffect", gray.shader.name);
        Assert.Equal(0.5f, gray.GetFloat("_GrayFactor"));
        for (int i = 1; i < 4; i++)
            Assert.Equal(includeChildren && i < 3 ? gray : graphics[i].defaultMaterial, graphics[i].material);
        // Raycast targets go off on every graphic, the excepted one included, when children are
        // included, and only on the panel otherwise.
        Assert.All(graphics.Take(includeChildren ? 4 : 1), g => Assert.False(g.raycastTarget));
        Image late = Ui("late", panel.transform, 0, 0, 20, 20).AddComponent<Image>();
        effect.enabled = false;
        effect.enabled = true;
        // A child added while the effect is on is picked up only at the next enable.
        Assert.Equal(!includeChildren, late.raycastTarget);

        effect.enabled = false;
        Assert.True(late.raycastTarget);
        Assert.All(graphics, g => Assert.Same(g.defaultMaterial, g.material));
        // Disabling gives back each graphic's own raycastTarget, so b, off before, stays off.
        Assert.Equal(new[] { true, true, false, true }, graphics.Select(g => g.raycastTarget));
        UnityEngine.Object.Destroy(panel);
        Frames(1);
        // Destroying the panel destroys the gray material by the next frame.
        Assert.True(gray == null);
    }

    [Fact]
    public void EmojiControllerStepsItsSpritesAtItsFpsAndRaisesReachEndAtEachWrap()
    {
        EmojiController still = Ui("static", canvas, 0, 0, 40, 40, typeof(EmojiController)).GetComponent<EmojiController>();
        still.Stop();
        // Stop with no sprites set leaves the image without one.
        Assert.Null(still.GetComponent<Image>().sprite);
        GameObject go = Inactive(Ui("emoji", canvas, 0, 0, 40, 40));
        EmojiController emoji = go.AddComponent<EmojiController>();
        Sprite[] sprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(null, new Rect(0, 0, 8, 8), Vector2.zero)).ToArray();
        Set(emoji, "spirtes", sprites.ToList());
        Set(emoji, "FPS", 5);
        int ends = 0;
        emoji.onDynamicReachEnd = () => ends++;
        go.SetActive(true);
        Image image = go.GetComponent<Image>();
        // Activation shows the first sprite before any frame passes.
        Assert.Same(sprites[0], image.sprite);

        // Start reverses the list; 0.1 s frames pass the 0.2 s frame time every third frame.
        int[] shown = new int[12];
        for (int i = 0; i < 12; i++) { Frames(1, 0.1f); shown[i] = Array.IndexOf(sprites, image.sprite); }
        Assert.Equal(new[] { 0, 0, 1, 1, 1, 0, 0, 0, 2, 2, 2, 1 }, shown);
        Assert.Equal(1, ends);

        emoji.Pause();
        Frames(6, 0.1f);
        Assert.True(emoji.isPaused);
        Assert.Same(sprites[1], image.sprite);
        emoji.Resume();
        Frames(9, 0.1f);
        // Six paused frames keep the sprite; nine resumed frames make three steps through the
        // three sprites, back to sprites[1] and one more wrap.
        Assert.Same(sprites[1], image.sprite);
        Assert.Equal(2, ends);
        emoji.Stop();
        Frames(6, 0.1f);
        Assert.False(emoji.isPlaying);
        Assert.Same(sprites[2], image.sprite);
    }

    LineEffect Line(LineRenderer[] renderer)
    {
        GameObject go = new GameObject("line");
        go.SetActive(false);
        go.transform.position = new Vector3(1, 2, 0);
        renderer[0] = go.AddComponent<LineRenderer>();
        renderer[0].startWidth = 2;
        renderer[0].sharedMaterial = new Material(Shader.Find("Line"));
        LineEffect line = go.AddComponent<LineEffect>();
        // All four curves start as one empty curve, so a test sets only those it checks.
        line.WidthCurve = line.ActiveCurve = line.UCurve = line.VCurve = new AnimationCurve();
        return line;
    }

    [Fact]
    public void LineEffectLaysItsPointsAndPlaysItsCurves()
    {
        LineRenderer[] r = new LineRenderer[1];
        LineEffect line = Line(r);
        line.SegmentCount = 4;
        line.TilingLengthRatio = 2;
        line.WidthCurve = new AnimationCurve(new Keyframe(0, 1, 0, 1), new Keyframe(1, 2, 1, 0));
        line.UCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
        line.ActiveCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1), new Keyframe(0.75f, 0), new Keyframe(1, 1));
        line.gameObject.SetActive(true);
        line.SetEndPosition(new Vector3(9, 8, 0));
        line.ReStartAllAnimation();

        Assert.Equal(5, r[0].positionCount);
        // SegmentCount 4 gives five points, evenly spaced from (1, 2) to (9, 8) in steps of (2,
        // 1.5); the 10 long line over TilingLengthRatio 2 tiles the texture 5 times.
        for (int i = 0; i < 5; i++) Assert.Equal(new Vector3(1 + 2 * i, 2 + 1.5f * i, 0), r[0].GetPosition(i));
        Assert.Equal(new Vector2(5, 1), r[0].sharedMaterial.GetTextureScale(Shader.PropertyToID("_MainTex")));
        for (int i = 0; i < 3; i++)
        {
            Frames(1, 0.25f);
            // Width is startWidth 2 times WidthCurve, linear from 1 to 2 over a second, and the U
            // offset follows UCurve; both are read at 0, 0.25 and 0.5 s over the first three
            // frames.
            Assert.Equal(2 * (1 + 0.25f * i), r[0].startWidth, 4);
            Assert.Equal(r[0].startWidth, r[0].endWidth);
            Assert.Equal(0.25f * i, r[0].sharedMaterial.GetTextureOffset(Shader.PropertyToID("_MainTex")).x, 4);
        }
        Frames(1, 0.25f);
        // ActiveCurve falls to 0 at 0.75 s, hiding the line, and is back at 1 by 1 s.
        Assert.False(r[0].enabled);
        Frames(1, 0.25f);
        Assert.True(r[0].enabled);
    }

    [Fact]
    public void LineEffectBlendsItsTintColourSegments()
    {
        LineRenderer[] r = new LineRenderer[1];
        LineEffect line = Line(r);
        line.tintColorAry = new[]
        {
            new TintColorElement { color = Color.red, delayTime = 0.25f, durationTime = 1f, isGraident = true },
            new TintColorElement { color = C(0, 1, 0), durationTime = 0.375f },
            new TintColorElement { color = C(0, 0, 1), delayTime = 0.25f, durationTime = 0.5f, isGraident = true },
        };
        line.gameObject.SetActive(true);
        line.SetEndPosition(Vector3.zero);
        line.ReStartAllAnimation();

        // Waits out the delay, blends red to green, holds green, carries the overshoot into blue.
        Color[] expected = { Color.clear, C(0.75f, 0.25f, 0), C(0.5f, 0.5f, 0), C(0.25f, 0.75f, 0), C(0, 1, 0), C(0, 1, 0), C(0, 1, 0), C(0, 0, 1), C(0, 0, 1), C(0, 0, 1) };
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        foreach (Color c in expected)
        {
            Frames(1, 0.25f);
            r[0].GetPropertyBlock(block);
            Assert.Equal(c, block.GetColor(Shader.PropertyToID("_TintColor")));
        }
    }
}
