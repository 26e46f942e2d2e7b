using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// The object's component of that type, added when it has none.
    /// </summary>
    public static T GetComponentDefault<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
            component = go.AddComponent<T>();
        return component;
    }

    public static T GetComponentDefault<T>(this Component component) where T : Component
    {
        return component.gameObject.GetComponentDefault<T>();
    }

    public static RectTransform GetRectTransform(this Component component)
    {
        return component.transform as RectTransform;
    }
}
