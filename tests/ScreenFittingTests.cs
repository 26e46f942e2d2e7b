/*
 * Checks the screen-fitting components. SceneMatch must size every camera for a standard 1280x720
 * scene as soon as it is added, and not only the camera it sits on. SafeArea must read the
 * screen's safe area once, when it is created, and apply its shift a single time.
 */
using UnityEngine;
using Xunit;

public class ScreenFittingTests : Scene
{
    /// <summary>Standard 1280x720 at 100 px a unit: a narrow landscape shows the standard width (6.4 / aspect), a
    /// wide one the standard height, portrait the height scaled by standard over device aspect.</summary>
    [Theory]
    [InlineData(1024, 768, ScreenOrientation.Landscape, 4.8f)]
    [InlineData(2340, 1080, ScreenOrientation.Landscape, 3.6f)]
    [InlineData(2340, 1080, ScreenOrientation.LandscapeRight, 3.6f)]
    [InlineData(720, 1280, ScreenOrientation.Portrait, 3.6f * 16 / 9 * 16 / 9)]
    public void SceneMatchSizesEveryCameraToShowTheStandardScene(int width, int height, ScreenOrientation orientation, float size)
    {
        // For the portrait row, the device aspect 720/1280 is 9/16 against the standard 16/9, so
        // 3.6 is scaled by (16/9)/(9/16), which is 16/9 twice.
        Screen.width = width;
        Screen.height = height;
        Screen.orientation = orientation;
        Camera other = new GameObject("SceneCamera").AddComponent<Camera>();
        Camera main = new GameObject("MainCamera").AddComponent<Camera>();
        main.gameObject.AddComponent<SceneMatch>();

        Assert.Equal(size, main.orthographicSize, 4);
        Assert.Equal(size, other.orthographicSize, 4);
    }

    [Fact]
    public void SafeAreaTakesTheScreensSafeAreaOnAwakeAndShiftsOnlyOnce()
    {
        Screen.width = 2436;
        Screen.height = 1125;
        Screen.safeArea = new Rect(132, 63, 2172, 1062);
        RectTransform rt = (RectTransform)new GameObject("Top", typeof(RectTransform)).transform;
        rt.anchoredPosition = new Vector2(10, 20);
        SafeArea area = SafeArea.Get(rt.gameObject);
        Screen.safeArea = new Rect(0, 0, 2436, 1125);

        area.MatchAnchoredPosition(0, 0);
        area.MatchAnchoredPosition(2000, 1000);

        // Only x moves, by the 132 left inset read at creation; the later full-screen safe area
        // and the second call change nothing.
        Assert.Equal(new Vector2(10 - 132, 20), rt.anchoredPosition);
        Assert.True(area.IsMatch);
        Assert.Same(area, SafeArea.Get(rt.gameObject));
    }
}
