/*
 * Limits UI raycast hits to points inside a Collider2D on the same object; with no collider, every
 * point counts as a hit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Collider2DClick : MonoBehaviour, ICanvasRaycastFilter
{
    private Collider2D collider;

    private void Start()
    {
        collider = gameObject.GetComponentDefault<Collider2D>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (collider == null)
            return true;
        return collider.OverlapPoint(eventCamera.ScreenToWorldPoint(sp));
    }
}
