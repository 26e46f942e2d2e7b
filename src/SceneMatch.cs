/*
 * Sets this camera's orthographic size once in Awake, in edit mode too, by comparing the device
 * aspect with the standard aspect, then copies that size to each camera found in the scene. In
 * landscape, a device at least as wide as the standard keeps the standard height in view, and a
 * narrower one keeps the standard width.
 */
using UnityEngine;

/// <summary>
/// 场景适配，用于横版游戏。
/// 需要挂在Camera上，且各个Camera的初始Size是对的，运行时修改摄像头的Size。
/// </summary>
[ExecuteInEditMode]
public class SceneMatch : MonoBehaviour
{
    private Camera camera;//修改的Camera
    private Camera[] _cameras;//场景的Camera

    private void Awake()
    {
        camera = GetComponent<Camera>();
        match();
    }

    private void match()
    {
        if (camera == null)
            return;
        if (_cameras == null)
        {
            // The list is gathered only once, so cameras created after this match keep their own
            // size.
            _cameras = FindObjectsOfType<Camera>();
        }

        if (ScreenOrientation.Landscape == Screen.orientation || ScreenOrientation.LandscapeRight == Screen.orientation)
        {
            if (Definition.DEVICE_ASPECT >=
                Definition.STANDARD_ASPECT)
            {
                camera.orthographicSize = Definition.STANDARD_HEIGHT * 0.5f / Definition.PIXEL_PER_UNIT;
            }
            else
            {
                camera.orthographicSize = Definition.STANDARD_WIDTH * 0.5f / Definition.PIXEL_PER_UNIT / Definition.DEVICE_ASPECT;
            }
        }
        else
        {
            //size1是标准高度的一半/pixelPerUnit
            float size1 = Definition.STANDARD_HEIGHT * 0.5f / Definition.PIXEL_PER_UNIT;
            camera.orthographicSize =
                Definition.STANDARD_ASPECT / Definition.DEVICE_ASPECT *
                size1; //根据宽高比来调整标准高度
        }
        //同步场景的camera和主camera的orthographicSize
        for (int i = 0; i < _cameras.Length; i++)
        {
            _cameras[i].orthographicSize = camera.orthographicSize;
        }
    }
}
