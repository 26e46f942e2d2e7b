using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class SafeArea : MonoBehaviour
{
    private bool _isMatch = false;
    public bool IsMatch => _isMatch;

    public float SafeAreaX;
    public float SafeAreaY;

    public float SafeAreaWidth;
    public float SafeAreaHeight;
    public string DeviceModel;

    /// <summary>
    /// 获取组件
    /// </summary>
    public static SafeArea Get(GameObject obj)
    {
        return (obj == null ? null : obj.GetComponentDefault<SafeArea>());
    }

    /// <summary>
    /// 设置anchoredpostion
    /// </summary>
    public void MatchAnchoredPosition(float safeAreaWidth, float safeAreaHeight)
    {
        // Applied once per component, so repeated calls do not keep adding the offset.
        if (_isMatch)
        {
            return;
        }

        // A zero argument keeps the value captured in Awake from Screen.safeArea.
        SafeAreaWidth = safeAreaWidth != 0 ? safeAreaWidth : SafeAreaWidth;
        SafeAreaHeight = safeAreaHeight != 0 ? safeAreaHeight : SafeAreaHeight;

        var rectTransform = this.transform as RectTransform;
        // The shift is the right and top inset, from the safe area's origin and size. For example,
        // screen width 1125, safe x 60 and safe width 1005 give -60 on x.
        rectTransform.anchoredPosition += new Vector2(SafeAreaX + SafeAreaWidth - Screen.width, SafeAreaY + SafeAreaHeight - Screen.height);
        _isMatch = true;
    }

    private void Awake()
    {
        // Read once at wake, so later resolution or orientation changes are not picked up.
        SafeAreaX = Screen.safeArea.x;
        SafeAreaY = Screen.safeArea.y;
        SafeAreaWidth = Screen.safeArea.width;
        SafeAreaHeight = Screen.safeArea.height;
        DeviceModel = SystemInfo.deviceModel;
        Debug.Log("SafeArea Init:" + Screen.safeArea + "DeviceModel:"
                  + DeviceModel);
    }
}
