using UnityEngine;

/// <summary>
/// The scene's UI root: its canvas, the camera that draws it and the canvas size.
/// </summary>
public class UIManager
{
    const string UI_ROOT_NAME = "UIRoot";

    public static GameObject uiRoot { get; private set; }

    public static Canvas rootCanvas { get; private set; }

    public static Camera uiCamera { get; private set; }

    public static float canvasWidth { get; private set; }

    public static float canvasHeight { get; private set; }

    /// <summary>
    /// Width kept clear on each side of a notched screen.
    /// </summary>
    public static float notchWidth { get; set; }

    public void Init()
    {
        uiRoot = GameObject.Find(UI_ROOT_NAME);
        rootCanvas = uiRoot != null ? uiRoot.GetComponentInChildren<Canvas>() : null;
        if (rootCanvas == null)
            return;
        uiCamera = rootCanvas.worldCamera;
        Rect rect = ((RectTransform)rootCanvas.transform).rect;
        canvasWidth = rect.width;
        canvasHeight = rect.height;
    }

    /// <summary>
    /// Moves the UI camera over the root canvas's centre, keeping its own depth.
    /// </summary>
    public static void UpdateUICameraPosition()
    {
        if (uiCamera == null || rootCanvas == null)
            return;
        Vector3 center = rootCanvas.transform.position;
        Vector3 position = uiCamera.transform.position;
        uiCamera.transform.position = new Vector3(center.x, center.y, position.z);
    }
}
