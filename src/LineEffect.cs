/*
 * Builds a straight multi-point line to a given end position and animates it over time. Awake
 * caches the renderer, the shader property IDs, the shared material and its starting texture
 * offset, and OnEnable restarts the animations while OnDisable stops them. The width and colour
 * start steps return early until SetEndPosition has run, so those animations begin only when
 * ReStartAllAnimation is called after it. Update advances each running animation by Time.deltaTime
 * times TimeScale. Offset and tiling are written to the shared material, while the tint goes
 * through a MaterialPropertyBlock on this renderer.
 */
using UnityEngine;
using XLua;

/// <summary>
/// Stretches a LineRenderer from this transform to a set end point and drives width, texture
/// offset, tint colour and visibility from curves scaled by TimeScale.
/// </summary>
public class LineEffect : MonoBehaviour {

    private LineRenderer _lineRender;
    private Vector3 endPos;
    private bool lineIsCreated = false;

    //Line Width Aniamtion
    private bool isPlayingWidthAni = false; //标识Curve，为了一触发就Play
    private float initWidth;    //初始选择的宽度
    public AnimationCurve WidthCurve;
    private float widthAnimationPassTime;

    //Line Active Curve
    private bool isPlayingActiveAni = false;
    public AnimationCurve ActiveCurve;
    private float activeAnimationPassTime;

    /// <summary>
    /// Number of equal segments; the line gets SegmentCount + 1 points, and Awake turns 0 into 1 so
    /// SetEndPosition never divides by zero.
    /// </summary>
    public int SegmentCount = 1;

    //Texture(uv) AnimationCurve
    private MaterialPropertyBlock mpb;
    private int textureId;
    public string TextureName = "_MainTex";
    private Material lineRenderMat;
    public AnimationCurve UCurve;
    public AnimationCurve VCurve;
    private Vector2 uvOffset;
    private float uvAnimationPassTime;
    private bool isPlayingUVAni = false;

    //Tine Color
    //有一个时间细节需要注意的地方，分段的时间不能重叠
    //如除了第分段的开始时间为该段开始的结束时间，分段的结束时间为该段开始的开始时间加渐变时间【相当于redundanceStartTime】
    public TintColorElement[] tintColorAry;
    private bool isPlayingColorAnim = false;
    private int tintColorId;
    public string TintColorName = "_TintColor";
    private int curColorIndex;

    private float TimeScale = 1;
    //TilingRatio是一个手动调整的值，用于典型场景的时候效果比较好
    [SetAttribute("updateTiling")]
    public float TilingLengthRatio = 1;
    [SetAttribute("updateTiling")]
    public float TilingWidthCount = 1;
    void Awake() {
        _lineRender = GetComponent<LineRenderer>();
        if (SegmentCount == 0) {
            SegmentCount = 1;
        }
        textureId = Shader.PropertyToID(TextureName);
        tintColorId = Shader.PropertyToID(TintColorName);

        mpb = new MaterialPropertyBlock();
        // Reading material would give this renderer its own copy, so the offset and tiling edits
        // below change the shared asset and reach every renderer that uses it.
        lineRenderMat = _lineRender.sharedMaterial;//这边记住，不能用material.
        if (lineRenderMat != null) {
            // Kept as the fallback offset for any axis whose UV curve is empty.
            uvOffset = lineRenderMat.GetTextureOffset(textureId);
            Debug.Log(uvOffset);
        }
        ReStartAllAnimation();
    }

    void OnEnable() {
        ReStartAllAnimation();
    }

    void OnDisable() {
        StopAllAnimation();
    }

    public void SetEndPosition(Vector3 endPos) {
        this.endPos = endPos;
        var startPos = transform.position; //调用C#的Getter
        var posOffset = endPos - startPos;
        _lineRender.positionCount = SegmentCount + 1;
        Vector3[] poss = new Vector3[SegmentCount + 1];
        // Points are spaced evenly: with SegmentCount 2, start (0,0,0) and end (4,0,0) they fall
        // at x = 0, 2 and 4.
        for (int i = 0; i <= SegmentCount; i++) {
            poss[i] = startPos + posOffset * ((float)i / SegmentCount);
        }
        _lineRender.SetPositions(poss);
        if (!lineIsCreated) {
            // Captured only on the first call, because later the start width may already be scaled
            // by the width curve.
            initWidth = _lineRender.startWidth;
        }
        lineIsCreated = true;
        updateTiling();
    }

    private void startLineWidthAnimation() {
        if (!lineIsCreated || WidthCurve.length == 0) {
            return;
        }
        isPlayingWidthAni = true;
        widthAnimationPassTime = 0;
        playWidthAnimation();
    }

    private void playWidthAnimation() {
        if (isPlayingWidthAni && lineIsCreated && WidthCurve.length > 0) {
            var res = WidthCurve.Evaluate(widthAnimationPassTime);
            // Curve values scale the captured width, e.g. 0.2 × 1.5 gives 0.3 for both ends; time
            // advances after sampling, so the first frame uses the curve at 0.
            var widRes = initWidth * res;
            _lineRender.startWidth = widRes;
            _lineRender.endWidth = widRes;
            widthAnimationPassTime += Time.deltaTime * TimeScale;
        }
    }

    private void startUVAnimation() {
        if (lineRenderMat == null || !lineIsCreated) {
            return;
        }
        uvAnimationPassTime = 0;
        isPlayingWidthAni = true;
    }

    private void playUVAnimation() {
        if (isPlayingWidthAni && lineRenderMat != null && lineIsCreated) {
            // An empty curve leaves that axis at the material's original offset, e.g. with only
            // UCurve set, V stays uvOffset.y.
            if (UCurve.length > 0 || VCurve.length > 0) {
                var U = uvOffset.x;
                var V = uvOffset.y;
                if (UCurve.length > 0) {
                    U = UCurve.Evaluate(uvAnimationPassTime);
                }
                if (VCurve.length > 0) {
                    V = VCurve.Evaluate(uvAnimationPassTime);
                }
                 lineRenderMat.SetTextureOffset(textureId, new Vector2(U, V));
                uvAnimationPassTime += Time.deltaTime * TimeScale;
            }
        }
    }

    private void startColorAnimation() {
        if (tintColorAry == null || tintColorAry.Length == 0 || lineRenderMat == null || !lineIsCreated) {
            return;
        }
        isPlayingColorAnim = true;
        curColorIndex = 0;
        tintColorAry[0].passTime = 0;
    }

    private void playColorAnimation() {
        if (isPlayingColorAnim && lineIsCreated && lineRenderMat != null) {
            // Each tint element waits delayTime, then over durationTime either blends toward the
            // next element's colour (gradient and not the last) or holds its own. The overshoot
            // past the duration is written into the next element's passTime: with delay 0.1,
            // duration 0.5 and passTime 0.7, curPassTime is 0.6 and the next element starts at
            // 0.1. When the last element ends, playback stops.
            var curColor = tintColorAry[curColorIndex];
            curColor.passTime += Time.deltaTime * TimeScale;
            if (curColor.passTime > curColor.delayTime) {
                var curPassTime = curColor.passTime - curColor.delayTime;
                Color curRes;
                if (curColor.isGraident && curColorIndex < tintColorAry.Length - 1) {
                    var value = Mathf.Clamp01(curPassTime / curColor.durationTime); //如果超过了loop一次的时间，那就不能用
                    curRes = Color.Lerp(curColor.color, tintColorAry[curColorIndex + 1].color, value);
                }
                else {//非渐变
                    curRes = curColor.color;
                }
                mpb.SetColor(tintColorId, curRes);
                if (curPassTime >= curColor.durationTime) {  //进入下一个颜色段，更新当前颜色段序号，并将时间清0
                    if (curColorIndex == tintColorAry.Length - 1) {
                        isPlayingColorAnim = false;
                        return;
                    }
                    curColorIndex++;
                    tintColorAry[curColorIndex].passTime = curPassTime - curColor.durationTime;//将多余的时间
                }
            }
        }
    }

    private void startActiveAnim() {
        isPlayingActiveAni = true;
        activeAnimationPassTime = 0;
    }

    private void playActiveAnim() {
        if (isPlayingActiveAni && lineIsCreated && ActiveCurve != null && ActiveCurve.length > 0) {
            // Curve values above 0.5 mean visible. Only the renderer is switched, so Update keeps
            // running and a later rise of the curve shows the line again.
            var curAct = ActiveCurve.Evaluate(activeAnimationPassTime) > 0.5;
            if (_lineRender.enabled != curAct) {
                _lineRender.enabled = curAct;
            }
            activeAnimationPassTime += Time.deltaTime * TimeScale;
        }
    }

    //更新平铺
    private void updateTiling() {
        // Horizontal tiling follows line length: a 10-unit line with TilingLengthRatio 2 repeats
        // the texture 5 times, while TilingWidthCount sets the vertical repeat. endPos is the zero
        // vector until SetEndPosition runs.
        if (lineRenderMat == null) {
            return;
        }
        var startPos = transform.position; //调用C#的Getter
        var dis = Vector3.Distance(endPos, startPos);
        var xTiling = dis / TilingLengthRatio;
        lineRenderMat.SetTextureScale(textureId, new Vector2(xTiling, TilingWidthCount));
    }

    public void ReStartAllAnimation() {
        startLineWidthAnimation();
        startUVAnimation();
        startColorAnimation();
        startActiveAnim();
    }

    /// <summary>
    /// Only clears the flags; width, offset and renderer visibility stay where the last frame left
    /// them.
    /// </summary>
    public void StopAllAnimation() {
        isPlayingWidthAni = false;
        isPlayingColorAnim = false;
        isPlayingUVAni = false;
        isPlayingActiveAni = false;
    }
    /// <summary>
    /// frame  1 start 设置宽度初始值
    /// frame  2 play  使用宽度初始值更新设置宽度
    /// </summary>
    void Update() {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        playWidthAnimation();
        playUVAnimation();
        playColorAnimation();
        playActiveAnim();
        // The block is pushed only while the colour animation runs, so after it stops the renderer
        // keeps the last pushed block.
        if (isPlayingColorAnim) {
            _lineRender.SetPropertyBlock(mpb);
        }
    }
}
