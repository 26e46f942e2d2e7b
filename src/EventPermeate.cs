/*
 * Forwards pointer events from the object it sits on to a target GameObject, so a press can pass
 * through to something underneath. Each handler raycasts at the pointer and executes the event on
 * target only when target, or for a Toggle its target graphic, is among the hits. A click is
 * dropped when a drag began after the last press. Registered click callbacks run after every click
 * that isn't dropped, whether or not it was forwarded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class EventPermeate : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDestroy, IBeginDragHandler
{
    System.Action<PointerEventData> OnPointerClickCallBack;
    [HideInInspector]
    public GameObject target;
    private bool bIsDrag = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Each press clears the drag flag and OnBeginDrag sets it, so only a press and release
        // without a drag counts as a click.
        bIsDrag = false;
        this.PassEvent(eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.PassEvent(eventData, ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!target || bIsDrag)
            return;

        this.PassEvent(eventData, ExecuteEvents.pointerClickHandler);

        if (OnPointerClickCallBack != null)
            OnPointerClickCallBack(eventData);
    }

    public void AddClickCallBack(System.Action<PointerEventData> action)
    {
        OnPointerClickCallBack += action;
    }

    public void RemoveClickCallBack(System.Action<PointerEventData> action)
    {
        OnPointerClickCallBack -= action;
    }

    /// <summary>
    /// Returns whether the event was executed. Hit order is ignored, so target need only appear
    /// somewhere in the results. For a Toggle, the match is tested on its targetGraphic, but the
    /// event is still sent to target itself.
    /// </summary>
    public bool PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
            where T : IEventSystemHandler
    {
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);

        GameObject current = data.pointerCurrentRaycast.gameObject;
        GameObject passTarget = target;
        if(target != null)
        {
            var toggle = target.GetComponent<Toggle>();
            if(toggle != null)
            {
                passTarget = toggle.targetGraphic.gameObject;
            }
        }

        for (int i = 0; i < results.Count; i++)
        {
            if (passTarget == results[i].gameObject)
            {
                ExecuteEvents.Execute(target, data, function);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only clears the click callbacks; the GameObject is left in place.
    /// </summary>
    public void Destroy(bool onlySelf = true)
    {
        OnPointerClickCallBack = null;
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        bIsDrag = true;
        this.PassEvent(eventData, ExecuteEvents.beginDragHandler);
    }
}
