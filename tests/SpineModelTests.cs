/*
 * Builds Spine models from short JSON skeletons that give a size, bones, per-skin bounds and
 * animation durations, then checks what SpineModelController and SpineModelUI report back. The
 * checks cover completion callbacks, play requests made before activation, collider, bone and
 * bounds values, swaps between groups of skeleton data, darkness and colour on the property block,
 * time scale, and the guide circle drawn around a model. Frames of 0.1 s keep the durations easy
 * to trace.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpineModelTests : Scene
{
    /// <summary>
    /// Hero's numbers can be traced through the bounds test: a 200x300 skeleton under a 0.01-scaled
    /// child gives a 2x3 collider, and "bone" at (10, 150) plus the child's (1, 2) offset lands at
    /// (1.1, 3.5).
    /// </summary>
    const string Hero = "{'width':200,'height':300,'bones':[{'name':'root'},{'name':'bone','parent':'root','x':10,'y':150}]," +
        "'skins':{'default':[-100,0,200,300],'big':[-150,-20,300,400]},'animations':{'idle':1.05,'attack':0.45}}";
    const string Small = "{'width':80,'height':120,'animations':{'walk':0.25}}";

    static SkeletonDataAsset Asset(string json) { return new SkeletonDataAsset { skeletonJSON = new TextAsset(json) }; }

    /// <summary>A model as its prefab has it: the controller on the root, the skeleton on a scaled child.</summary>
    static SpineModelController Model(List<string> completed, params string[] groups)
    {
        GameObject go = new GameObject("hero"), body = new GameObject("body");
        body.transform.SetParent(go.transform, false);
        body.transform.localPosition = new Vector3(1, 2, 0);
        body.transform.localScale = Vector3.one * 0.01f;
        body.AddComponent<SkeletonAnimation>().skeletonDataAsset = Asset(groups[0]);
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Spine/Skeleton"));
        SpineModelController model = go.AddComponent<SpineModelController>();
        model.SkeletonDataAssets = Array.ConvertAll(groups, Asset);
        // Each completion appends the animation's name, so tests can check both order and count.
        model.onAnimationComplete = completed.Add;
        return model;
    }

    [Fact]
    public void PlayedAnimationReportsItsCompletionOnce()
    {
        List<string> completed = new List<string>();
        SpineModelController model = Model(completed, Hero);

        Assert.True(model.PlayAnimation(0, "attack", false));
        Assert.True(model.PlayAnimation(1, "idle", false));
        // With 0.1 s frames, attack's 0.45 s is first passed on the fifth frame, hence Time.time
        // 0.5, while idle's 1.05 s is still running.
        Assert.True(RunUntil(() => completed.Count > 0, 20, 0.1f));

        Assert.Equal(0.5f, Time.time, 3);
        Assert.Equal(new[] { "attack" }, completed);
        // By 1.5 s idle has ended too, and attack is not reported a second time.
        Frames(10, 0.1f);
        Assert.Equal(new[] { "attack", "idle" }, completed);
    }

    [Fact]
    public void ModelsAskedToPlayBeforeTheyWakePlayOnWaking()
    {
        List<string> completed = new List<string>();
        GameObject go = new GameObject("portrait"), hero = new GameObject("hero");
        go.SetActive(false);
        hero.SetActive(false);
        go.AddComponent<SkeletonGraphic>().skeletonDataAsset = Asset(Small);
        hero.AddComponent<SkeletonAnimation>().skeletonDataAsset = Asset(Hero);
        hero.AddComponent<MeshRenderer>();
        SpineModelUI ui = go.AddComponent<SpineModelUI>();
        SpineModelController model = hero.AddComponent<SpineModelController>();
        model.SkeletonDataAssets = new[] { Asset(Hero) };
        ui.onAnimationComplete = model.onAnimationComplete = completed.Add;

        // Both calls return false while their objects are inactive, yet the requests are kept and
        // play once the objects wake.
        Assert.False(ui.PlayAnimation(0, "walk", false));
        Assert.False(model.PlayAnimation(0, "attack", false));
        go.SetActive(true);
        hero.SetActive(true);
        Frames(6, 0.1f);
        // Six 0.1 s frames cover walk's 0.25 s and attack's 0.45 s, so the two complete in that
        // order.
        Assert.Equal(new[] { "walk", "attack" }, completed);
    }

    [Fact]
    public void ModelTakesItsColliderBonesAndBoundsFromTheSkeleton()
    {
        SpineModelController model = Model(new List<string>(), Hero);

        BoxCollider2D box = model.GetComponent<BoxCollider2D>();
        Assert.Equal(new Vector2(2, 3), box.size);
        Assert.Equal(new Vector2(0, 1.5f), box.offset);
        Assert.Equal(new Vector3(1.1f, 3.5f, 0), model.GetBonePos("bone"));
        // An unknown bone gives the zero vector, and an unknown animation a duration of 0, rather
        // than an error.
        Assert.Equal(Vector3.zero, model.GetBonePos("tail"));
        model.transform.position = new Vector3(5, 0, 0);
        // Moving the root 5 along x shifts the bone's (1.1, 3.5) to (6.1, 3.5).
        Assert.Equal(new Vector3(6.1f, 3.5f, 0), model.GetHipBonePos());
        Assert.Equal(0.45f, model.GetAnimationDuration("attack"));
        Assert.Equal(0f, model.GetAnimationDuration("fly"));
        float x, y, w, h;
        model.GetBounds(out x, out y, out w, out h);
        Assert.Equal(new[] { -100f, 0, 200, 300 }, new[] { x, y, w, h });
    }

    [Fact]
    public void GroupsSwapTheSkeletonAndSkinsChangeItsBounds()
    {
        List<string> completed = new List<string>();
        SpineModelController model = Model(completed, Hero, Small);

        // Group 1 is Small, so its data replaces Hero's, as the width of 80 shows.
        Assert.True(model.PlayAnimation(0, "walk", true, 1));
        Assert.Equal(80, model.SkeletonData.Width);
        // AddAnimation is refused while Small is loaded, but PlayAnimation with group 0 swaps Hero
        // back and succeeds; with no group given, walk is then refused because Hero has no walk.
        Assert.False(model.AddAnimation(0, "attack", false, 0));
        Assert.True(model.PlayAnimation(0, "attack", false, 0));
        Assert.False(model.PlayAnimation(0, "walk", true));
        Assert.Equal(300, model.SkeletonData.Height);

        model.SetSkin("big");
        float x, y, w, h;
        model.GetBounds(out x, out y, out w, out h);
        Assert.Equal(new[] { -150f, -20, 300, 400 }, new[] { x, y, w, h });
        Assert.Throws<ArgumentException>(() => model.SetSkin("gold"));

        Assert.True(model.AddAnimation(0, "attack", false, 0));
        // The first attack ends at 0.45 s, within these 0.5 s; the one added after it has not
        // ended, so only one name is reported.
        Frames(5, 0.1f);
        Assert.Equal(new[] { "attack" }, completed);
    }

    [Fact]
    public void DarknessAndColourGoToThePropertyBlockOnly()
    {
        SpineModelController model = Model(new List<string>(), Hero);
        MeshRenderer renderer = model.GetComponentInChildren<MeshRenderer>();
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        int dark = Shader.PropertyToID("_Darkness"), color = Shader.PropertyToID("_Color");

        // Each pair shows darkness stored as 1 minus the value clamped to 0..1: 0.3 gives 0.7, 2
        // gives 0 and -1 gives 1.
        foreach (var (set, stored) in new[] { (0.3f, 0.7f), (2f, 0f), (-1f, 1f) })
        {
            model.SetDarkness(set);
            renderer.GetPropertyBlock(block);
            Assert.Equal(stored, block.GetFloat(dark), 5);
        }
        model.SetColor(1, 0, 0, 0.5f);
        // Setting darkness after the colour keeps the colour in the same property block.
        model.SetDarkness(0.25f);
        renderer.GetPropertyBlock(block);
        Assert.Equal(new Color(1, 0, 0, 0.5f), block.GetColor(color));
        Assert.Equal(0.75f, block.GetFloat(dark));
        // The shared material's own darkness stays 0.
        Assert.Equal(0f, renderer.sharedMaterial.GetFloat(dark));
    }

    [Fact]
    public void UIModelSwapsItsDataOnlyWhenTheGroupChangesAndHonoursTimeScale()
    {
        GameObject go = new GameObject("portrait");
        go.AddComponent<SkeletonGraphic>().skeletonDataAsset = Asset(Hero);
        SpineModelUI model = go.AddComponent<SpineModelUI>();
        model.SkeletonDataAssets = new[] { Asset(Small), Asset(Small) };
        List<string> completed = new List<string>();
        model.onAnimationComplete = completed.Add;

        // The graphic still holds Hero's data and group 0 counts as already loaded, so attack is
        // found and the width stays 200; asking for group 1 is what swaps in Small.
        Assert.True(model.PlayAnimation(0, "attack", false, 0));
        Assert.Equal(200, model.GetSkeletonWidth());
        Assert.True(model.PlayAnimation(0, "walk", false, 1));
        Assert.Equal(120, model.GetSkeletonHeight());
        Assert.Same(model.SkeletonDataAssets[1], go.GetComponent<SkeletonGraphic>().skeletonDataAsset);

        model.SetTimeScale(2);
        // At time scale 2, two 0.1 s frames advance 0.4 s, past walk's 0.25 s; after the reset,
        // two frames give only 0.2 s and the third reaches 0.3 s.
        Frames(2, 0.1f);
        Assert.Equal(new[] { "walk" }, completed);
        model.ResetTimeScale();
        Assert.True(model.PlayAnimation(0, "walk", false, 1));
        Frames(2, 0.1f);
        Assert.Single(completed);
        Frames(1, 0.1f);
        Assert.Equal(2, completed.Count);
        Assert.Equal(0.25f, model.GetAnimationDuration("walk"));
    }

    [Fact]
    public void GuideCircleEnclosesTheSkeletonAndFollowsIt()
    {
        GameObject canvas = new GameObject("canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        GameObject maskGo = new GameObject("mask", typeof(RectTransform));
        maskGo.transform.SetParent(canvas.transform, false);
        maskGo.SetActive(false);
        GameObjectGuideController guide = maskGo.AddComponent<GameObjectGuideController>();
        guide.rectMat = new Material(Shader.Find("UI/Rect"));
        guide.circleMat = new Material(Shader.Find("UI/Circle"));
        SpineModelController model = Model(new List<string>(), Hero);
        model.transform.position = new Vector3(700, 400, 0);
        Frames(1);
        int moves = 0;

        guide.Guide(canvas, model.gameObject, () => moves++);
        // The circle's radius is the half-diagonal of Hero's 200x300 skeleton, √(100² + 150²).
        Assert.Equal(Mathf.Sqrt(100 * 100 + 150 * 150), guide.circleMat.GetFloat("_Slider"));
        // Centre x is 700 less the screen's 640 centre, and y is 400 less 360 plus 150, half
        // Hero's height; the move to (800, 300) gives (160, 90) the same way.
        Assert.Equal(new Vector3(60, 190, 0), guide.Center);

        model.transform.position = new Vector3(800, 300, 0);
        Frames(2);
        Assert.Equal(new Vector3(160, 90, 0), guide.Center);
        Assert.Equal(2, moves);
    }
}
