/*
 * Drives UIGuideController and GameObjectGuideController on one fixed canvas, following the hole
 * through the material properties _Center, _Slider, _SliderX and _SliderY as it eases in size and
 * position. Clicks go through EventSystem raycasts, so a hit on the guide's own object means the
 * mask took the click, and a hit on the button means the hole let it through. The last theory
 * builds its own canvas to check ScreenMask and CanvasScaler matching at other screen sizes.
 */
using System.Collections.Generic;
using Renvoro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GuideHollowBase;

/// <summary>
/// The tutorial guide on a 1920x1080 screen: a camera canvas scaled to 1280x720 (1.5 px a unit), a panel
/// whose "Root/Button" is centred at (200, 100) in canvas space, and the guide panel's mask on top.
/// </summary>
public class GuideTests : Scene
{
    readonly Camera cam;
    readonly Canvas canvas;
    readonly GameObject panel, guidePanel;
    readonly RectTransform button;
    readonly UIGuideController guide;
    readonly EventSystem events;

    /// <summary>
    /// Screen size is set before the canvas is built. The controller is added under an inactive
    /// Mask and gets both materials before the mask is reactivated; one frame then passes before
    /// any test runs.
    /// </summary>
    public GuideTests()
    {
        Screen.width = 1920;
        Screen.height = 1080;
        canvas = UiCanvas(out cam);
        panel = Stretch("Panel", canvas.transform).gameObject;
        Transform root = Ui("Root", panel.transform, 100, 50, 600, 400).transform;
        button = (RectTransform)Ui("Button", root, 100, 50, 160, 80, typeof(Image), typeof(Button)).transform;
        guidePanel = Stretch("GuidePanel", canvas.transform).gameObject;
        guide = Inactive(Stretch("Mask", guidePanel.transform).gameObject).AddComponent<UIGuideController>();
        guide.RectMat = new Material(Shader.Find("Guide/Rect"));
        guide.CircleMat = new Material(Shader.Find("Guide/Circle"));
        guide.gameObject.SetActive(true);
        events = new GameObject("EventSystem").AddComponent<EventSystem>();
        Frames(1);
    }

    /// <summary>
    /// Used by the constructor and the ScreenMask theory; Canvas adds no CanvasScaler, so the
    /// root's scaler read in the theory comes with ScreenMatchMode.
    /// </summary>
    internal static Canvas UiCanvas(out Camera cam)
    {
        cam = new GameObject("UICamera").AddComponent<Camera>();
        cam.orthographicSize = 3.6f;
        Canvas canvas = new GameObject("UIRoot", typeof(RectTransform)).AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam;
        canvas.gameObject.AddComponent<ScreenMatchMode>();
        return canvas;
    }

    /// <summary>
    /// Zero offsets with anchors 0..1 make the rect fill its parent exactly.
    /// </summary>
    internal static RectTransform Stretch(string name, Transform parent)
    {
        RectTransform rt = (RectTransform)Ui(name, parent, 0, 0, 0, 0).transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        return rt;
    }

    /// <summary>
    /// Compares four components to two decimals; a Vector2 argument widens to z = w = 0, so the
    /// material's z and w must be zero too.
    /// </summary>
    static void Near(Vector4 expected, Vector4 actual)
    {
        float[] e = { expected.x, expected.y, expected.z, expected.w }, a = { actual.x, actual.y, actual.z, actual.w };
        for (int i = 0; i < 4; i++) Assert.Equal(e[i], a[i], 2);
    }

    /// <summary>Clicks the topmost raycast target at a screen point, as the input module does; gives that target.</summary>
    GameObject Click(Vector2 screen)
    {
        PointerEventData data = new PointerEventData(events) { position = screen };
        List<RaycastResult> hits = new List<RaycastResult>();
        events.RaycastAll(data, hits);
        Send(hits[0].gameObject, data, ExecuteEvents.pointerClickHandler);
        return hits[0].gameObject;
    }

    // The button spans canvas x 120..280, y 60..140: screen (1140..1380, 630..750).
    static readonly Vector2 inside = new Vector2(1360, 700), outside = new Vector2(1460, 690);

    /// <summary>
    /// Fails unless RunUntil sees both the scale and the move easing stop within its limit of 100.
    /// </summary>
    void Settle(GuideHollowBase hollow)
    {
        Assert.True(RunUntil(() => !hollow.IsScaling && !hollow.IsMoving, 100));
    }

    [Fact]
    public void ACircleGuideOnAPanelButtonEasesItsHoleAndLetsOnlyTheTargetBeClickedWhichClosesThePanel()
    {
        int clicks = 0;
        guide.OnClickEvent += () => clicks++;
        // Scale 3, time 0.5: the hole starts at three times the button's half-diagonal r =
        // sqrt(80² + 40²) ≈ 89.44 and eases down to r.
        guide.Guide(panel, "Root/Button", GuideType.Circle, 3f, 0.5f);
        Material mat = guide.CircleMat;
        float r = Mathf.Sqrt(80 * 80 + 40 * 40);
        Near(new Vector2(200, 100), mat.GetVector("_Center"));
        Near(guide.Center, mat.GetVector("_Center"));
        Assert.Equal(3 * r, mat.GetFloat("_Slider"), 2);

        // Inside maps to canvas (266.7, 106.7), about 67 from the centre and so within even the
        // final circle, yet the mask takes the click while the hole is easing.
        Assert.Equal(guide.gameObject, Click(inside));
        Frames(7);
        // Seven frames in, the radius is about halfway from 3r to r.
        float half = mat.GetFloat("_Slider");
        Assert.InRange(half, 1.8f * r, 2.2f * r);
        Assert.Equal(0, clicks);

        Settle(guide.GetComponent<UICircleGuideHollow>());
        Assert.Equal(r, mat.GetFloat("_Slider"), 3);
        // Outside maps to canvas (333.3, 100), 133.3 from the centre and beyond r, so the mask
        // keeps it even once settled.
        Assert.Equal(guide.gameObject, Click(outside));
        Assert.Equal(0, clicks);
        Assert.Equal(button.gameObject, Click(inside));
        Assert.Equal(1, clicks);
        Assert.False(guidePanel.activeSelf);
        // Invoking onClick directly does not raise OnClickEvent again.
        button.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void TheRectHollowAndASlowMoveEaseToTheTargetAndAGuideWithoutTargetTakesEveryClick()
    {
        // A null panel leaves CircleMat off the mask's Image; the Spine call that follows uses
        // CircleMat and centres on the button.
        guide.Guide((GameObject)null, "Root/Button", GuideType.Circle);
        Assert.NotEqual(guide.CircleMat, guide.GetComponent<Image>().material);
        guide.Guide(canvas, button, GuideType.Spine);
        Assert.Same(guide.CircleMat, guide.GetComponent<Image>().material);
        Near(new Vector2(200, 100), guide.Center);

        List<GameObject> arrived = new List<GameObject>();
        // The rect hole starts at centre zero with half sizes 2 × (80, 40) = (160, 80).
        guide.Guide(canvas, button, GuideType.Rect, 2f, 0.5f, TranslateType.Slow, 1f, arrived.Add);
        Material mat = guide.RectMat;
        Near(Vector4.zero, mat.GetVector("_Center"));
        Near(new Vector2(160, 80), new Vector2(mat.GetFloat("_SliderX"), mat.GetFloat("_SliderY")));
        // Fifteen frames in, the centre is halfway to (200, 100) while the half sizes are already
        // within 1/15 of (80, 40); the mask still blocks inside and the arrival callback has not
        // run.
        Frames(15);
        Near(new Vector2(100, 50), mat.GetVector("_Center"));
        Assert.InRange(mat.GetFloat("_SliderX"), 80, 80 * (1 + 1f / 15) + 0.01f);
        Assert.InRange(mat.GetFloat("_SliderY"), 40, 40 * (1 + 1f / 15) + 0.01f);
        Assert.True(guide.IsRaycastLocationValid(inside, cam));
        Assert.Empty(arrived);
        // Settled, the half sizes are half the button's 160x80, arrived holds the button, and
        // inside is no longer a valid raycast location for the mask.
        Settle(guide.GetComponent<UIRectGuideHollow>());
        Near(new Vector2(200, 100), mat.GetVector("_Center"));
        Near(new Vector2(80, 40), new Vector2(mat.GetFloat("_SliderX"), mat.GetFloat("_SliderY")));
        Assert.Equal(new[] { button.gameObject }, arrived);
        Assert.False(guide.IsRaycastLocationValid(inside, cam));

        // An empty path gives a zero-size hole, so the mask is valid everywhere and takes the
        // click.
        guide.Guide(panel, "", GuideType.Circle, 2f);
        Assert.Equal(0f, guide.CircleMat.GetFloat("_Slider"));
        Assert.True(guide.IsRaycastLocationValid(inside, cam));
        Assert.Equal(guide.gameObject, Click(inside));
    }

    [Fact]
    public void AGameObjectGuideCirclesASpriteAtItsScreenPosition()
    {
        GameObject go = Inactive(Stretch("ObjectMask", guidePanel.transform).gameObject);
        GameObjectGuideController objectGuide = go.AddComponent<GameObjectGuideController>();
        objectGuide.rectMat = guide.RectMat;
        objectGuide.circleMat = new Material(Shader.Find("Guide/Circle"));
        go.SetActive(true);
        // 200x100 pixels at Sprite.Create's default 100 pixels per unit make a 2x1 unit sprite; at
        // 100 canvas units a world unit, (1.5, -0.8) lands at (150, -80) and the radius is half
        // the 200x100 diagonal, sqrt(100² + 50²) ≈ 111.8.
        SpriteRenderer sprite = new GameObject("Hero").AddComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), new Vector2(0.5f, 0.5f));
        sprite.transform.position = new Vector3(1.5f, -0.8f, 5f);

        objectGuide.Guide(canvas.gameObject, sprite.gameObject);
        Frames(3);
        Near(new Vector2(150, -80), objectGuide.circleMat.GetVector("_Center"));
        Assert.Equal(Mathf.Sqrt(100 * 100 + 50 * 50), objectGuide.circleMat.GetFloat("_Slider"), 3);
    }

    [Theory]
    [InlineData(2560, 1080, 1, 1706.667f - 206.667f, 720)]
    [InlineData(1024, 768, 0, 1280 - 60, 960 - 240)]
    public void TheScreenMaskLeavesTheMarginsAndTheNotchMasked(int width, int height, float match, float boxWidth, float boxHeight)
    {
        // 2560x1080 is wider than 16:9, so height is matched (1) and the canvas is 2560 × 720 /
        // 1080 ≈ 1706.667 wide; 1024x768 matches width (0), giving a 1280 x 960 canvas.
        Screen.width = width;
        Screen.height = height;
        Canvas root = UiCanvas(out _);
        GameObject go = Stretch("ScreenMask", root.transform).gameObject;
        go.AddComponent<CanvasScaler>();
        go.AddComponent<Image>().material = new Material(Shader.Find("UI/ScreenMask"));
        go.AddComponent<ScreenMask>();
        Assert.False(go.GetComponent<Image>().enabled);
        // notchWidth is static, so finally puts it back to 0 even if the frame throws.
        UIManager.notchWidth = 30;
        try { Frames(1); }
        finally { UIManager.notchWidth = 0; }

        Assert.True(go.GetComponent<Image>().enabled);
        Material mat = go.GetComponent<Image>().material;
        Assert.Equal(2f, mat.GetFloat("_MaskType"));
        Near(new Vector4(0, 0, boxWidth, boxHeight), mat.GetVector("_Center"));
        Assert.Equal(match, go.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(match, root.GetComponent<CanvasScaler>().matchWidthOrHeight);
    }
}
