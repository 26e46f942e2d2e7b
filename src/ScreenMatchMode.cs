/*
 * Configures the CanvasScaler on this object in Awake to scale from the standard reference
 * resolution. It matches height on devices wider than the standard aspect and width otherwise, so
 * the standard area fits inside the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMatchMode : MonoBehaviour
{
    private void Awake()
    {
        CanvasScaler canvasScaler = gameObject.GetComponentDefault<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        canvasScaler.referenceResolution = new Vector2(Definition.STANDARD_WIDTH, Definition.STANDARD_HEIGHT);
        canvasScaler.referencePixelsPerUnit = Definition.PIXEL_PER_UNIT;
        if (Definition.DEVICE_ASPECT >
            Definition.STANDARD_ASPECT)
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0;
        }
    }
}
