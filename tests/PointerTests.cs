/*
 * Sends pointer events as the EventSystem does to the game's pass-through components,
 * Collider2DClick, the RoundSelectorListEx carousel and ClickParticle, with Probe recording what
 * reaches a target. The helpers build a canvas with its EventSystem, fill PointerEventData from a
 * fresh RaycastAll so each event goes to the topmost hit, and script clicks, drags and releases in
 * screen pixels, (640, 360) being the canvas centre. The carousel and particle tests then run
 * frames to let easing and bursts finish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Records the pointer events that reach its object.</summary>
class Probe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public List<string> got = new List<string>();
    public void OnPointerDown(PointerEventData e) { got.Add("down"); }
    public void OnPointerUp(PointerEventData e) { got.Add("up"); }
    public void OnPointerClick(PointerEventData e) { got.Add("click"); }
    public void OnBeginDrag(PointerEventData e) { got.Add("begin"); }
    public void OnDrag(PointerEventData e) { got.Add("drag"); }
    public void OnEndDrag(PointerEventData e) { got.Add("end"); }
}

class Scroll : LoopScrollRect { }

/// <summary>A UI on a 1280x720 screen, pointer events sent as the EventSystem sends them.</summary>
public class PointerTests : Scene
{
    /// <summary>
    /// Without a camera the canvas keeps its default overlay mode; ForceUpdateCanvases lays it out
    /// so the first raycast sees the UI.
    /// </summary>
    static Transform UiRoot(Camera cam = null)
    {
        new GameObject("events").AddComponent<EventSystem>();
        Canvas canvas = new GameObject("canvas", typeof(RectTransform)).AddComponent<Canvas>();
        if (cam != null) { canvas.renderMode = RenderMode.ScreenSpaceCamera; canvas.worldCamera = cam; }
        Canvas.ForceUpdateCanvases();
        return canvas.transform;
    }

    static Camera MainCamera()
    {
        Camera cam = new GameObject("camera").AddComponent<Camera>();
        // Tagged MainCamera so main-camera lookups find it; z = -10 puts the origin in front of
        // it.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// <summary>The pointer's state over a fresh raycast, as the input module fills it.</summary>
    static PointerEventData At(float x, float y, float dx = 0, float dy = 0)
    {
        PointerEventData d = new PointerEventData(EventSystem.current) { position = new Vector2(x, y), delta = new Vector2(dx, dy) };
        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(d, hits);
        // With no hit, the default RaycastResult has a null gameObject.
        d.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
        d.rawPointerPress = d.pointerCurrentRaycast.gameObject;
        return d;
    }

    static void Send<T>(PointerEventData d, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
    {
        Send(d.pointerCurrentRaycast.gameObject, d, f);
    }

    static void Click(float x, float y)
    {
        PointerEventData d = At(x, y);
        Send(d, ExecuteEvents.pointerDownHandler);
        Send(d, ExecuteEvents.pointerUpHandler);
        Send(d, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>Press and drag by each delta; Release then sends up, click and end drag, in the input module's order.</summary>
    static void Drag(float x, float y, params float[] deltas)
    {
        // The first delta pair goes with begin drag and is sent again as the first drag: one drag
        // per pair.
        Send(At(x, y), ExecuteEvents.pointerDownHandler);
        Send(At(x, y, deltas[0], deltas[1]), ExecuteEvents.beginDragHandler);
        for (int i = 0; i < deltas.Length; i += 2) Send(At(x, y, deltas[i], deltas[i + 1]), ExecuteEvents.dragHandler);
    }

    static void Release(float x, float y)
    {
        Send(At(x, y), ExecuteEvents.pointerUpHandler);
        Send(At(x, y), ExecuteEvents.pointerClickHandler);
        Send(At(x, y), ExecuteEvents.endDragHandler);
    }

    [Fact]
    public void EventPermeatePassesAClickOnlyOverItsTarget()
    {
        Transform root = UiRoot();
        Button button = Ui("button", root, 0, 0, 200, 100, typeof(Image)).AddComponent<Button>();
        int clicks = 0, callbacks = 0;
        button.onClick.AddListener(() => clicks++);
        EventPermeate cover = Ui("cover", root, 0, 0, 1280, 720, typeof(Image)).AddComponent<EventPermeate>();
        cover.target = button.gameObject;
        cover.AddClickCallBack(e => callbacks++);

        // (640, 360) is on the button, screen 540..740 by 310..410; (100, 100) is not. Both land
        // on the cover, whose callback runs each time, but only the first reaches the button.
        Click(640, 360);
        Click(100, 100);

        Assert.Equal(1, clicks);
        Assert.Equal(2, callbacks);
    }

    [Fact]
    public void EventPermeatePassesPressAndDragButSwallowsTheClickAfterADrag()
    {
        Transform root = UiRoot();
        Probe probe = Ui("probe", root, 0, 0, 200, 100, typeof(Image)).AddComponent<Probe>();
        Toggle toggle = Ui("toggle", root, 300, 0, 100, 100).AddComponent<Toggle>();
        toggle.targetGraphic = Ui("box", toggle.transform, 0, 0, 100, 100, typeof(Image)).GetComponent<Image>();
        EventPermeate cover = Ui("cover", root, 0, 0, 1280, 720, typeof(Image)).AddComponent<EventPermeate>();
        cover.target = probe.gameObject;
        int callbacks = 0;
        cover.AddClickCallBack(e => callbacks++);

        // After a drag the target gets down, begin and up but no drag, click or end, and the
        // callback does not run; a plain click afterwards passes down, up and click.
        Drag(640, 360, 30, 0);
        Release(640, 360);
        Assert.Equal(new[] { "down", "begin", "up" }, probe.got);
        Assert.Equal(0, callbacks);
        Click(640, 360);
        Assert.Equal(new[] { "down", "begin", "up", "down", "up", "click" }, probe.got);

        // The toggle sits 300 right, at screen x 940, so the retargeted click turns it on.
        cover.target = toggle.gameObject;
        Click(940, 360);
        Assert.True(toggle.isOn);
    }

    [Fact]
    public void GameObjectEventPermeatePassesClicksWhileItsTargetIsHovered()
    {
        MainCamera();
        GameObjectEventPermeate permeate = GameObjectEventPermeate.Get(Ui("panel", UiRoot(), 0, 0, 1280, 720, typeof(Image)));
        Probe[] heroes = new Probe[2];
        for (int i = 0; i < 2; i++)
        {
            heroes[i] = new GameObject("hero" + i).AddComponent<Probe>();
            heroes[i].transform.position = new Vector3(i * 4, 0, 0);
            heroes[i].gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        }
        // The second assignment does not replace the first: only hero0 is clicked, at 640; 100
        // hits no hero and 928, over hero1, passes nothing.
        permeate.TargetObj = heroes[0].gameObject;
        permeate.TargetObj = heroes[1].gameObject;
        // One world unit is 72 pixels: hero0 covers 568..712, hero1 856..1000.
        foreach (float x in new float[] { 640, 100, 928 })
        {
            Input.mousePosition = new Vector3(x, 360, 0);
            Frames(1);
            Click(x, 360);
        }
        Assert.Equal(new[] { "click" }, heroes[0].got);
        Assert.Empty(heroes[1].got);

        // After ReTarget hero1 can be set and one click reaches it; after a disable and enable the
        // next click does not.
        permeate.ReTarget();
        permeate.TargetObj = heroes[1].gameObject;
        Frames(1);
        Click(928, 360);
        permeate.enabled = false;
        permeate.enabled = true;
        Click(928, 360);
        Assert.Equal(new[] { "click" }, heroes[1].got);
    }

    [Theory]
    [InlineData(30, 5, true)]
    [InlineData(5, 30, false)]
    public void ListEventPermeatePassesOnlyDragsAlongItsDirection(float dx, float dy, bool passed)
    {
        Transform root = UiRoot();
        Probe probe = Ui("page", root, 0, 0, 1280, 720, typeof(Image)).AddComponent<Probe>();
        GameObject list = Ui("list", root, 0, 0, 400, 400, typeof(Image));
        Scroll scroll = list.AddComponent<Scroll>();
        Set(list.AddComponent<ListEventPermeate>(), "target", probe.gameObject);

        // A mostly horizontal drag (30 by 5) reaches the page as begin, drag and end and disables
        // the scroll until end; 5 by 30 leaves the scroll enabled and the page untouched.
        Send(At(640, 360, dx, dy), ExecuteEvents.beginDragHandler);
        Send(At(640, 360, dx, dy), ExecuteEvents.dragHandler);
        Assert.Equal(!passed, scroll.enabled);
        Send(At(640, 360), ExecuteEvents.endDragHandler);

        Assert.True(scroll.enabled);
        Assert.Equal(passed ? new[] { "begin", "drag", "end" } : new string[0], probe.got);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GameEventTriggerRaisesEnterAndExitIgnoresTheClickEndingADragAndCanPassDrags(bool ignoreDrag)
    {
        Transform root = UiRoot();
        Probe probe = Ui("page", root, 0, 0, 1280, 720, typeof(Image)).AddComponent<Probe>();
        GameEventTrigger trigger = GameEventTrigger.Get(Ui("item", root, 0, 0, 200, 200, typeof(Image)));
        Assert.Same(trigger, GameEventTrigger.Get(trigger.gameObject));
        List<string> got = new List<string>();
        trigger.ignoreDrag = ignoreDrag;
        trigger.target = probe.gameObject;
        trigger.onPointerClick = () => got.Add("click");
        trigger.onBeginDrag = e => got.Add("begin");
        trigger.onDrag = e => got.Add("drag");
        trigger.onEndDrag = e => got.Add("end");
        trigger.onPointerEnter = () => got.Add("enter");
        trigger.onPointerExit = () => got.Add("exit");

        // Without ignoreDrag the trigger reports begin, drag and end but not the click Release
        // sends, then the later Click; with it, the drag events go to the page instead and only
        // enter, click and exit are reported.
        Send(At(640, 360), ExecuteEvents.pointerEnterHandler);
        Drag(640, 360, 10, 0);
        Release(640, 360);
        Click(640, 360);
        Send(At(640, 360), ExecuteEvents.pointerExitHandler);

        Assert.Equal(ignoreDrag ? new[] { "enter", "click", "exit" } : new[] { "enter", "begin", "drag", "end", "click", "exit" }, got);
        Assert.Equal(ignoreDrag ? new[] { "begin", "drag", "end" } : new string[0], probe.got);
    }

    [Fact]
    public void Collider2DClickLetsOnlyPointsInsideItsColliderHit()
    {
        Transform root = UiRoot(MainCamera());
        // On the camera canvas x = -300 is screen 340; the 100x100 collider spans 290..390, so 380
        // hits and 490, still inside the 400-wide image, misses. Plain, with no collider, is hit
        // across its image: 1090 is 150 right of its centre at 940.
        GameObject shaped = Ui("shaped", root, -300, 0, 400, 400, typeof(Image));
        shaped.AddComponent<Collider2DClick>();
        shaped.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
        GameObject plain = Ui("plain", root, 300, 0, 400, 400, typeof(Image));
        plain.AddComponent<Collider2DClick>();
        Frames(1);

        Assert.Same(shaped, At(340 + 40, 360).pointerCurrentRaycast.gameObject);
        Assert.Null(At(340 + 150, 360).pointerCurrentRaycast.gameObject);
        Assert.Same(plain, At(940 + 150, 360).pointerCurrentRaycast.gameObject);
    }

    static RoundSelectorListEx Carousel(List<string> focus)
    {
        // Five copies of card, named 0 to 4, become siblings of the template.
        GameObject list = Ui("list", UiRoot(), 0, 0, 1000, 300, typeof(Image));
        list.SetActive(false);
        GameObject card = Ui("card", list.transform, 0, 0, 200, 300, typeof(Image));
        Ui("icon", card.transform, 0, 0, 100, 100, typeof(Image));
        RoundSelectorListEx c = list.AddComponent<RoundSelectorListEx>();
        Set(c, "template", card);
        Set(c, "isLoop", true);
        // Tangents of 1 make both curves the straight line from (0, 0) to (1, 1).
        AnimationCurve linear = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
        Set(c, "positionCurve", linear);
        Set(c, "scaleCurve", linear);
        list.SetActive(true);
        c.onFocusCell = go => focus.Add(go.name);
        c.LoadData(5);
        return c;
    }

    static RectTransform Card(RoundSelectorListEx c, int i) { return (RectTransform)c.transform.Find(i.ToString()); }

    /// <summary>The names of the carousel's children in sibling order (the last one draws on top).</summary>
    static string[] Children(RoundSelectorListEx c) { return Enumerable.Range(0, c.transform.childCount).Select(i => c.transform.GetChild(i).name).ToArray(); }

    static int[] Xs(RoundSelectorListEx c)
    {
        int[] xs = new int[5];
        for (int i = 0; i < 5; i++) xs[i] = Mathf.RoundToInt(Card(c, i).anchoredPosition.x);
        return xs;
    }

    [Fact]
    public void CarouselOfFiveInLoopModeIsLaidOutDraggedAndSnapped()
    {
        List<string> focus = new List<string>();
        RoundSelectorListEx c = Carousel(focus);
        // Pitch 400 (card 200 + gap 200); centre slot 2 of 3 shown, half a pitch a step on the linear curve.
        Assert.Equal(new[] { 0, -200, 600, 400, 200 }, Xs(c));
        // Card 0 has focus at full scale, every other card at half.
        for (int i = 0; i < 5; i++) Assert.Equal(i == 0 ? 1f : 0.5f, Card(c, i).localScale.x, 4);
        Assert.Equal(new[] { "card", "2", "3", "4", "1", "0" }, Children(c));

        // The deltas total 80 and move current from 0 to 0.8; card 1, now 0.2 of a step from the
        // centre, sits at -0.2 × 200 = -40.
        Drag(640, 360, 50, 0, 30, 0);
        Assert.Equal(0.8f, c.current, 4);
        Assert.Equal(-40, Xs(c)[1]);
        Release(640, 360);
        Assert.Equal(0.8f, c.current, 4);
        // Release leaves current at 0.8; the frames snap it to the nearest index, 1, which takes
        // focus and moves last among the siblings.
        Frames(10);

        Assert.Equal(1f, c.current, 4);
        Assert.Equal(new[] { 200, 0, -200, 600, 400 }, Xs(c));
        Assert.Equal("1", Children(c)[5]);
        Assert.Equal(new[] { "0", "1" }, focus);
    }

    [Fact]
    public void CarouselClickWrapAndBringUpMoveTheFocus()
    {
        List<string> focus = new List<string>();
        RoundSelectorListEx c = Carousel(focus);
        List<int> valid = new List<int>();
        // Each cell's index, or -1 if the cell is inactive or not named after its index.
        c.onCellValid = (i, go) => valid.Add(go.activeSelf && go.name == i.ToString() ? i : -1);
        c.LoadData(5);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, valid);
        // Reloading five reuses the cells: still the template plus five.
        Assert.Equal(6, c.transform.childCount);

        // Screen 840 is 200 right of centre, card 4's slot, so current eases to 4; dragging 120
        // carries it to 5.2, which snaps and wraps to 0.
        Click(840, 360);
        Frames(10);
        Assert.Equal(4f, c.current, 4);
        Drag(640, 360, 120, 0);
        Release(640, 360);
        Frames(10);
        Assert.Equal(0f, c.current, 4);
        Assert.Equal(new[] { "0", "0", "4", "0" }, focus);

        // Without the second argument BringUp moves at once and card 2 is centred; with true it
        // eases over the frames and reports focus.
        c.BringUp("2");
        Assert.Equal(2f, c.current);
        Assert.Equal(0, Xs(c)[2]);
        focus.Clear();
        c.BringUp("3", true);
        Frames(10);
        Assert.Equal(3f, c.current, 4);
        Assert.Equal(new[] { "3" }, focus);
        // IsOnTop holds for the focused card's children, not for another card.
        Assert.True(c.IsOnTop(Card(c, 3).Find("icon").gameObject));
        Assert.False(c.IsOnTop(Card(c, 2).gameObject));

        c.BringUp("0");
        Drag(640, 360, -20, 0);
        Assert.True(c.IsOnTop(Card(c, 0).gameObject));
        Release(640, 360);
        Frames(10);
        Assert.Equal(0f, c.current, 4);

        // Without loop, a click at card 1's screen x still focuses it.
        Set(c, "isLoop", false);
        c.LoadData(5);
        Click(640 + Card(c, 1).anchoredPosition.x, 360);
        Frames(10);
        Assert.Equal(1f, c.current, 4);
    }

    /// <summary>
    /// Two non-looping systems lasting 0.5 and 1 under the burst template; releases spawn copies
    /// named ps_1, ps_2 under fx.
    /// </summary>
    static Transform Fx(Camera cam)
    {
        Transform root = UiRoot(cam);
        GameObject fx = Ui("fx", root, 0, 0, 1280, 720);
        GameObject burst = Ui("burst", fx.transform, 0, 0, 10, 10);
        foreach (float d in new[] { 0.5f, 1f })
        {
            ParticleSystem ps = new GameObject("ps").AddComponent<ParticleSystem>();
            ps.transform.SetParent(burst.transform);
            ParticleSystem.MainModule main = ps.main;
            main.duration = d;
            main.loop = false;
        }
        Set(root.gameObject.AddComponent<ClickParticle>(), "particle_template", burst);
        Frames(1);
        return fx.transform;
    }

    static void MouseUp(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.SetMouseButton(0, false);
        Frames(1, 0.1f);
    }

    [Fact]
    public void ClickParticleReleaseSpawnsABurstThatIsRetiredAndReused()
    {
        Transform fx = Fx(MainCamera());
        // (740, 410) is (100, 50) from the screen centre, where ps_1 is placed.
        MouseUp(740, 410);
        RectTransform ps1 = (RectTransform)fx.Find("ps_1");
        Assert.True(ps1.gameObject.activeSelf);
        Assert.True((ps1.anchoredPosition - new Vector2(100, 50)).magnitude < 1e-3);
        // Still active after seven more 0.1 steps, retired after three more, past the longer
        // system's 1 s.
        Frames(7, 0.1f);
        Assert.True(ps1.gameObject.activeSelf);
        Frames(3, 0.1f);
        Assert.False(ps1.gameObject.activeSelf);

        // The retired ps_1 is reused at (-100, -50); the next release needs ps_2, leaving burst,
        // ps_1 and ps_2.
        MouseUp(540, 310);
        MouseUp(640, 360);
        Assert.True(ps1.gameObject.activeSelf);
        Assert.True((ps1.anchoredPosition - new Vector2(-100, -50)).magnitude < 1e-3);
        Assert.True(fx.Find("ps_2").gameObject.activeSelf);
        Assert.Equal(3, fx.childCount);
    }

    [Fact]
    public void ClickParticlePlaysNothingWithoutACameraCanvas()
    {
        Transform fx = null;
        // With no camera on the canvas both errors are logged and nothing spawns: fx holds only
        // burst.
        string[] log = Logged(() => { fx = Fx(null); MouseUp(640, 360); });
        Assert.Equal(new[] { "[Error] Failed to find camera", "[Error] camera or container is null" }, log.Where(l => l.StartsWith("[Error] ")));
        Assert.Equal(1, fx.childCount);
    }
}
