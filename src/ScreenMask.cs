/*
 * Stretches this RectTransform over its parent. At the end of the first frame it sets the
 * CanvasScaler to the standard reference resolution and sizes a mask through this object's Image
 * material. The visible area is the canvas minus the part of the virtual canvas that goes beyond
 * MaxWidth or MaxHeight, minus the notch width, and it is centred on the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenMask : MonoBehaviour
{
    public RectTransform target;
    Material mat;
    
    //最大宽高值
    public float MaxWidth = 1560;
    public float MaxHeight = 720;

    private void Awake()
    {
        transform.localScale = Vector3.one;
        target = transform as RectTransform;
        target.anchorMin = Vector2.zero;
        target.anchorMax = Vector2.one;
        target.pivot = new Vector2(0.5f, 0.5f);
        target.offsetMin = Vector2.zero;
        target.offsetMax = Vector2.zero;
        gameObject.GetComponent<Image>().enabled = false;
    }
    // Use this for initialization
    void Start()
    {
        StartCoroutine(Mask());
    }
    IEnumerator Mask()
    {
        //同样的，这里也需要等到一帧结束，确保Canvas已经计算好屏幕分辨率
        yield return new WaitForEndOfFrame();

        float width = 0;
        float height = 0;
        float virtualWidth = 0;
        float virtualHeight = 0;
        CanvasScaler canvasScaler = gameObject.GetComponent<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        canvasScaler.referenceResolution = new Vector2(Definition.STANDARD_WIDTH, Definition.STANDARD_HEIGHT);
        canvasScaler.referencePixelsPerUnit = Definition.PIXEL_PER_UNIT;

        float screenWidth;
        float screenHeight;
        Util.GetScreenResolution(out screenWidth,out screenHeight);
        // A device wider than the standard matches height, so the virtual height is the standard
        // height and the width grows. For example, a 2340x1080 screen with a standard height of
        // 720 gives a virtual width of 2340*720/1080 = 1560.
        if (Definition.DEVICE_ASPECT > Definition.STANDARD_ASPECT)
        {
            canvasScaler.matchWidthOrHeight = 1;
            virtualHeight = Definition.STANDARD_HEIGHT;
            virtualWidth = screenWidth * Definition.STANDARD_HEIGHT /screenHeight;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0;
            virtualWidth = Definition.STANDARD_WIDTH;
            virtualHeight = screenHeight * Definition.STANDARD_WIDTH / screenWidth;
        }

        if (virtualWidth > MaxWidth)
        {
            // Half of the excess goes to each side: a virtual width of 1800 against MaxWidth 1560
            // leaves a margin of 120 on each side.
            width = (virtualWidth - MaxWidth) * 0.5f;
        }

        if (virtualHeight > MaxHeight)
        {
            height = (virtualHeight - MaxHeight) * 0.5f;
        }



        // The notch width is added to the per-side margin, and because that margin is doubled
        // below, it is removed from both sides.
        width += UIManager.notchWidth;

        Vector2 rectSize = (transform as RectTransform).rect.size;
        float maxWidth = rectSize.x - width * 2;
        float maxHeight = rectSize.y - height * 2;
        Image maskImg = gameObject.GetComponent<Image>();
        maskImg.enabled = true;
        mat = maskImg.material;
        mat.SetFloat("_MaskType", 2);
        mat.SetVector("_Center", new Vector4(0,0, maxWidth, maxHeight));
    }
}
