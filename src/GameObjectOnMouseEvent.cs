/*
 * Tracks whether the pointer is over this object's collider through Unity's mouse callbacks.
 */
using UnityEngine;

public class GameObjectOnMouseEvent : MonoBehaviour
{
    private bool _isHover;
    public bool IsHover => _isHover;

    private void OnMouseExit()
    {
        _isHover = false;
    }

    private void OnMouseOver()
    {
        _isHover = true;
    }
}
