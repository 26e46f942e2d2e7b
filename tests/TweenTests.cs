/*
 * Drives each tween component through frames of 0.25 s and checks its value at the middle and at
 * the end, as well as when onComplete fires. It also checks how tweens restart: from the current
 * value, when retargeted with ForceUpdate, and when DotweenEvents is re-enabled or played back.
 * Effect builds a DotweenEvents root with a child DOTweenAnimation, while the two counters record
 * completions and rewinds. With OutQuad easing, progress after one, two and three frames is
 * 0.4375, 0.75 and 0.9375.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tweens run at 0.25 s a frame over 1 s: after two frames the OutQuad-eased progress is 0.75.
/// TweenAlpha, TweenNumber and TweenText have their own tests.
/// </summary>
public class TweenTests : Scene
{
    const float Dt = 0.25f;
    /// <summary>
    /// These counters are bumped by the callbacks; xUnit makes a new instance for each test, so
    /// each test starts both at 0.
    /// </summary>
    int completed, rewound;

    [Fact]
    public void TweenAlphaFadesInAHiddenPanelOverItsDurationRaisesOnCompleteAndReplaysFromTheCurrentAlpha()
    {
        GameObject panel = Ui("ui", null);
        TweenAlpha fade = panel.AddComponent<TweenAlpha>();
        panel.SetActive(false);
        fade.onComplete = () => completed++;

        // Playing a hidden panel activates it and adds a CanvasGroup that starts at alpha 0.
        fade.PlayForward();
        CanvasGroup group = panel.GetComponent<CanvasGroup>();
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, group.alpha);
        Frames(3, Dt);
        // Three frames give 0.9375 progress; onComplete waits for the fourth frame, when the tween
        // is also killed.
        Assert.Equal(0.9375f, group.alpha, 4);
        Assert.Equal(0, completed);
        Frames(1, Dt);
        Assert.Equal(1f, group.alpha);
        Assert.Equal(1, completed);
        Assert.True(fade.isKilled);

        fade.to = 0f;
        fade.currentAsFrom = true;
        group.alpha = 0.8f;
        fade.PlayForward();
        Frames(2, Dt);
        // With currentAsFrom the start is the set 0.8 rather than 1: 0.8 − 0.8 × 0.75 = 0.2.
        Assert.Equal(0.2f, group.alpha, 4);
        Frames(4, Dt);
        Assert.Equal(0f, group.alpha);
        Assert.Equal(2, completed);
    }

    [Fact]
    public void EachComponentTweensItsPropertyThroughTheMiddleToItsEndValue()
    {
        var rows = new List<(string name, TweenBase tween, Func<object> read, string mid, string end)>();
        Transform parent = Ui("ui", null).transform;
        parent.position = new Vector3(100, 0, 0);
        parent.eulerAngles = new Vector3(0, 0, 30);

        Image image = Ui("ui", null).AddComponent<Image>();
        TweenColor color = image.gameObject.AddComponent<TweenColor>();
        color.to = Color.red;
        // Green, blue and alpha at 0.25, 0.25 and 0.75 trace back to a white start with alpha 0.
        rows.Add(("color", color, () => image.color, "RGBA(1.000, 0.250, 0.250, 0.750)", "RGBA(1.000, 0.000, 0.000, 1.000)"));

        Text label = Ui("ui", null).AddComponent<Text>();
        TweenColor rich = label.gameObject.AddComponent<TweenColor>();
        rich.richText = true;
        rich.to = new Color(0, 0, 1, 1);
        // On a Text with richText the colour lands on a material of its own, not on the shared
        // default.
        rows.Add(("material color", rich, () => label.material.color + " " + (label.material != Graphic.defaultGraphicMaterial),
            "RGBA(0.250, 0.250, 1.000, 0.750) True", "RGBA(0.000, 0.000, 1.000, 1.000) True"));

        GameObject filled = Ui("ui", null);
        TweenFillAmount fill = filled.AddComponent<TweenFillAmount>();
        fill.to = 0.8f;
        // The Image is read only after playing, since the tween supplies it: 0.8 × 0.75 = 0.6.
        rows.Add(("fill", fill, () => filled.GetComponent<Image>().fillAmount.ToString("F2"), "0.60", "0.80"));

        foreach (bool local in new[] { false, true })
        {
            Transform t = Ui("ui", parent).transform;
            TweenPath path = t.gameObject.AddComponent<TweenPath>();
            path.localMove = local;
            path.RegisterPathPoint(10, 0, 0);
            path.RegisterPathPoint(10, 10, 0);
            // Both the world and the local path end on the last registered point, (10, 10, 0).
            rows.Add(("path local " + local, path, () => local ? t.localPosition : t.position, "(10.00, 5.00, 0.00)", "(10.00, 10.00, 0.00)"));
        }

        RectTransform anchored = (RectTransform)Ui("ui", null).transform;
        anchored.anchoredPosition = new Vector2(30, 0);
        TweenPosition move = anchored.gameObject.AddComponent<TweenPosition>();
        move.to = new Vector2(50, 80);
        move.lockX = true;
        // lockX holds x at 30 while y goes 0 + 80 × 0.75 = 60.
        rows.Add(("position", move, () => anchored.anchoredPosition, "(30.00, 60.00)", "(30.00, 80.00)"));

        foreach (bool local in new[] { false, true })
        {
            Transform t = Ui("ui", parent).transform;
            t.localPosition = new Vector3(1, 1, 1);
            TweenPosition3D move3 = t.gameObject.AddComponent<TweenPosition3D>();
            move3.localMove = local;
            move3.currentAsFrom = local;
            move3.from = new Vector3(1, 2, 3);
            move3.to = new Vector3(5, 6, 7);
            // The world row starts from from: 1 + 4 × 0.75 = 4. The local row takes the current
            // (1, 1, 1) instead: 1 + 5 × 0.75 = 4.75 and 1 + 6 × 0.75 = 5.5.
            rows.Add(("position3D local " + local, move3, () => local ? t.localPosition : t.position,
                local ? "(4.00, 4.75, 5.50)" : "(4.00, 5.00, 6.00)", "(5.00, 6.00, 7.00)"));
        }

        foreach (bool world in new[] { true, false })
        {
            Transform t = Ui("ui", parent).transform;
            TweenRotation turn = t.gameObject.AddComponent<TweenRotation>();
            turn.useWorldSpace = world;
            turn.to = new Vector3(0, 0, 90);
            // 90 × 0.75 = 67.5 in both rows, so the world row also starts at 0, despite the
            // parent's 30 degree turn.
            rows.Add(("rotation world " + world, turn, () => (world ? t.eulerAngles : t.localEulerAngles).z.ToString("F2"), "67.50", "90.00"));
        }

        GameObject grown = Ui("ui", null);
        grown.SetActive(false);
        TweenScale scale = grown.AddComponent<TweenScale>();
        scale.to = new Vector3(2, 2, 2);
        // Playing activates the hidden object.
        rows.Add(("scale", scale, () => grown.transform.localScale + " " + grown.activeSelf, "(1.50, 1.50, 1.50) True", "(2.00, 2.00, 2.00) True"));

        Transform shaken = Ui("ui", null).transform;
        shaken.localPosition = new Vector3(5, 5, 0);
        TweenShake shake = shaken.gameObject.AddComponent<TweenShake>();
        shake.strength = 3;
        // The shake ends back at its starting local position.
        rows.Add(("shake", shake, () => shaken.localPosition == new Vector3(5, 5, 0) ? "home" : "moved", "moved", "home"));

        RectTransform sized = (RectTransform)Ui("ui", null).transform;
        sized.sizeDelta = new Vector2(20, 10);
        TweenSize size = sized.gameObject.AddComponent<TweenSize>();
        size.currentAsFrom = true;
        size.from = new Vector2(500, 500);
        size.to = new Vector2(100, 50);
        // currentAsFrom wins over from: 20 + 80 × 0.75 = 80 and 10 + 40 × 0.75 = 40.
        rows.Add(("size", size, () => sized.sizeDelta, "(80.00, 40.00)", "(100.00, 50.00)"));
        RectTransform stretched = GuideTests.Stretch("ui", Ui("ui", null, 0, 0, 200, 100).transform);
        TweenSize fit = stretched.gameObject.AddComponent<TweenSize>();
        fit.currentAsFrom = true;
        fit.to = new Vector2(100, 50);
        // The stretched rect starts at its parent's 200x100: 200 − 100 × 0.75 = 125.
        rows.Add(("stretched size", fit, () => stretched.rect.size, "(125.00, 62.50)", "(100.00, 50.00)"));

        Slider slider = Ui("ui", null).AddComponent<Slider>();
        Text progress = Ui("ui", slider.transform).AddComponent<Text>();
        TweenSlider bar = slider.gameObject.AddComponent<TweenSlider>();
        Set(bar, "m_text", progress);
        bar.to = 1f;
        // The slider's text shows the value as a whole percentage.
        rows.Add(("slider", bar, () => slider.value.ToString("F2") + " " + progress.text, "0.75 75%", "1.00 100%"));

        foreach (var r in rows)
        {
            r.tween.onComplete = () => completed++;
            r.tween.PlayForward();
        }
        // Two frames reach the middle of every row with no completion yet; two more end each row
        // and raise onComplete once per row.
        Frames(2, Dt);
        foreach (var r in rows) Assert.Equal(r.name + ": " + r.mid, r.name + ": " + r.read());
        Assert.Equal(0, completed);
        Frames(2, Dt);
        foreach (var r in rows) Assert.Equal(r.name + ": " + r.end, r.name + ": " + r.read());
        Assert.Equal(rows.Count, completed);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ForceUpdateRetargetsTheRunningTweenFromTheCurrentValue(bool isSlider)
    {
        GameObject go = Ui("ui", null);
        Slider slider = isSlider ? go.AddComponent<Slider>() : null;
        TweenSlider bar = isSlider ? go.AddComponent<TweenSlider>() : null;
        TweenFillAmount fill = isSlider ? null : go.AddComponent<TweenFillAmount>();
        TweenBase tween = isSlider ? bar : fill;
        Func<float> value = () => isSlider ? slider.value : go.GetComponent<Image>().fillAmount;
        Action<float> force = isSlider ? bar.ForceUpdate : fill.ForceUpdate;
        if (isSlider) bar.to = 0.5f; else fill.to = 0.5f;
        tween.onComplete = () => completed++;

        tween.PlayForward();
        Frames(2, Dt);
        // 0.5 × 0.75 = 0.375. Forcing the same target keeps the tween running rather than
        // restarting it: one more frame gives 0.5 × 0.9375 = 0.46875.
        Assert.Equal(0.375f, value(), 4);
        force(0.5f);
        Frames(1, Dt);
        Assert.Equal(0.46875f, value(), 4);
        // A new target restarts from the current 0.46875 over a fresh second, and only the
        // retargeted tween's end is counted, so completed is 1.
        force(1f);
        Frames(2, Dt);
        Assert.Equal(0.46875f + 0.53125f * 0.75f, value(), 4);
        Frames(2, Dt);
        Assert.Equal(1f, value());
        Assert.Equal(1, completed);

        if (isSlider) bar.to = 0.5f; else fill.to = 0.5f;
        // With the value already at 1, forcing 1 completes at once without a frame, whatever to
        // holds.
        force(1f);
        Assert.Equal(2, completed);

        if (!isSlider) return;
        // The slider can also be sent back down: from 1 to 0.25 over four frames, completing a
        // third time.
        force(0.25f);
        Frames(4, Dt);
        Assert.Equal(0.25f, value());
        Assert.Equal(3, completed);
    }

    /// <summary>The text when the tween starts and after each step of <paramref name="frames"/> frames, joined by '|'.</summary>
    static string Shown(Text text, TweenBase tween, int steps, int frames)
    {
        tween.PlayForward();
        List<string> seen = new List<string> { text.text };
        for (int i = 0; i < steps; i++)
        {
            Frames(frames, Dt);
            seen.Add(text.text);
        }
        return string.Join("|", seen);
    }

    [Theory]
    [InlineData(0f, -10f, "+0g|+-5g|+-8g|+-10g|+-10g")]
    [InlineData(float.NaN, 5f, "+NaNg|+5g|+5g|+5g|+5g")]
    public void TweenNumberShowsFlooredValuesBetweenPrefixAndExtension(float from, float to, string shown)
    {
        Text text = Ui("ui", null).AddComponent<Text>();
        TweenNumber number = text.gameObject.AddComponent<TweenNumber>();
        number.from = from;
        number.to = to;
        number.prefix = "+"; number.extension = "g";
        // From 0 to −10, the values −4.375, −7.5 and −9.375 floor to −5, −8 and −10; a NaN start
        // shows as NaN, and the first frame goes straight to 5.
        Assert.Equal(shown, Shown(text, number, 4, 1));
    }

    [Theory]
    [InlineData(TweenText.EAnimMode.whole, "|x<b>yz</b>|x<b>yz</b>w")]
    [InlineData(TweenText.EAnimMode.extension, "x|x<b>yz</b>|x<b>yz</b>w")]
    public void TweenTextTypesTheTextOutWithRichTextTagsWhole(TweenText.EAnimMode mode, string shown)
    {
        Text text = Ui("ui", null).AddComponent<Text>();
        text.text = "old";
        TweenText typing = text.gameObject.AddComponent<TweenText>();
        typing.animationMode = mode;
        typing.supportRichText = true;
        typing.str_start = "x";
        typing.extension = "<b>yz</b>w";
        // The old text is replaced. Whole mode starts empty and extension mode starts with "x";
        // tags stay whole, and after two frames both modes show "x<b>yz</b>" before reaching the
        // full text.
        Assert.Equal(shown, Shown(text, typing, 2, 2));
    }

    /// <summary>An effect as a scene loads it: its own DOTweenAnimation (1 s, to x = 10) and a child's (to y = 10).</summary>
    DotweenEvents Effect(float childSeconds, string childId, Action<DotweenEvents, DOTweenAnimation> setUp = null)
    {
        GameObject root = new GameObject("fx");
        root.SetActive(false);
        DOTweenAnimation child = new GameObject("child").AddComponent<DOTweenAnimation>();
        child.transform.SetParent(root.transform);
        child.duration = childSeconds;
        child.id = childId;
        child.endValueV3 = new Vector3(0, 10, 0);
        DotweenEvents events = root.AddComponent<DotweenEvents>();
        // The root's DOTweenAnimation is fetched, not added, so adding DotweenEvents brings one
        // with it.
        root.GetComponent<DOTweenAnimation>().endValueV3 = new Vector3(10, 0, 0);
        setUp?.Invoke(events, child);
        events.onCompleted = () => completed++;
        events.onRewinded = () => rewound++;
        // The root stays inactive until set-up is done, so activation starts the tweens with their
        // final settings.
        root.SetActive(true);
        return events;
    }

    [Fact]
    public void DotweenEventsRaisesOnCompletedOnceAllItsTweensEndRestartsThemOnEnableAndRewindsThem()
    {
        DotweenEvents events = Effect(2f, "fx-child");
        Transform own = events.transform, child = own.GetChild(0);

        Frames(4, Dt);
        Assert.Equal(new Vector3(10, 0, 0), own.localPosition);
        // After 1 s the root's tween is done but the 2 s child is not, so nothing is reported
        // until both have ended.
        Assert.Equal(0, completed);
        Frames(4, Dt);
        Assert.Equal(new Vector3(0, 10, 0), child.localPosition);
        Assert.Equal(1, completed);

        events.SetEnable(false);
        events.SetEnable(true);
        Frames(1, Dt);
        // Disabling and then enabling restarts both tweens from their starts, and 2 s later the
        // second completion arrives.
        Assert.True(own.localPosition.x < 5 && child.localPosition.y < 5);
        Frames(7, Dt);
        Assert.Equal(2, completed);

        events.PlayBack();
        Frames(4, Dt);
        Assert.Equal(Vector3.zero, own.localPosition);
        // Rewinding takes each tween's own duration, and onRewinded waits for the 2 s child.
        Assert.Equal(0, rewound);
        Frames(4, Dt);
        Assert.Equal(Vector3.zero, child.localPosition);
        Assert.Equal(1, rewound);
        Assert.Equal(2, completed);
    }

    [Theory]
    [InlineData(-1, null, true)]
    [InlineData(1, null, true)]
    [InlineData(0, null, false)]
    [InlineData(-1, 0, false)]
    public void DotweenEventsRestartsOnEnableOnlyWhileItsPlayCountIsNotSpent(int initCount, int? countWhenDisabled, bool restarts)
    {
        // The tweens restart for init counts −1 and 1 but not for 0, and a count set to 0 while
        // disabled also stops the restart.
        DotweenEvents events = Effect(1f, "", (e, c) => e._enableInitPlayCount = initCount);
        Frames(4, Dt);
        Assert.Equal(1, completed);

        events.SetEnable(false);
        if (countWhenDisabled != null) events.EnablePlayCount = countWhenDisabled.Value;
        events.SetEnable(true);
        Frames(4, Dt);
        Assert.Equal(restarts ? 2 : 1, completed);
    }

    [Fact]
    public void DotweenEventsLeavesRefusedTweensOutOfItsCount()
    {
        // The child is refused, so the root's 1 s tween alone decides completion. The child still
        // runs its 3 s but adds no second count, and PlayBack reports the root's rewind while
        // leaving the child away from zero.
        DotweenEvents events = Effect(3f, "", (e, c) => Set(e, "_refuseDOTween", new List<DOTweenAnimation> { c }));
        Frames(4, Dt);
        Assert.Equal(1, completed);
        Frames(8, Dt);
        Assert.Equal(new Vector3(0, 10, 0), events.transform.GetChild(0).localPosition);
        Assert.Equal(1, completed);

        events.PlayBack();
        Frames(4, Dt);
        Assert.Equal(1, rewound);
        Assert.NotEqual(Vector3.zero, events.transform.GetChild(0).localPosition);
    }
}
