/*
 * Extends EventTrigger with Action fields that scripts can set per pointer event, while the base
 * class still runs its configured triggers. With ignoreDrag set, which is the default, drag events
 * are executed on target instead of raising the drag Actions, so a drag passes through. A click
 * that arrives while a drag started here is still in progress doesn't raise onPointerClick. Get
 * returns the component through GetComponentDefault, or null for a null object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;


[LuaCallCSharp(XLua.GenFlag.No)]
public class GameEventTrigger : UnityEngine.EventSystems.EventTrigger
{
    public Action onPointerEnter;
    public Action onPointerExit;
    public Action onPointerClick;
    public Action<PointerEventData> onBeginDrag;
    public Action<PointerEventData> onDrag;
    public Action<PointerEventData> onEndDrag;

    [Header("事件穿透")]
    public bool ignoreDrag = true;
    public GameObject target;
    private bool bIsDrag;

    #region LuaCallCollective
    private void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
            where T : IEventSystemHandler
    {
        // With no target, the forwarded event is simply dropped.
        if (target == null)
        {
            return;
        }

        ExecuteEvents.Execute(target, data, function);
    }
    #endregion

    public static GameEventTrigger Get(GameObject obj)
    {
        if (obj == null)
        {
            return null;
        }

        return obj.GetComponentDefault<GameEventTrigger>();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // bIsDrag is set in OnBeginDrag and cleared in OnEndDrag, and a click arriving while it is
        // set is ignored.
        if (!bIsDrag)
        {
            if (onPointerClick != null)
                onPointerClick();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (onPointerEnter != null)
            onPointerEnter();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (onPointerExit != null)
            onPointerExit();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        bIsDrag = true;

        if (ignoreDrag)
        {
            this.PassEvent(eventData, ExecuteEvents.beginDragHandler);
        }
        else
        {
            if (onBeginDrag != null)
                onBeginDrag(eventData);
        }

    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if (ignoreDrag)
        {
            this.PassEvent(eventData, ExecuteEvents.dragHandler);
        }
        else
        {
            if (onDrag != null)
                onDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (ignoreDrag)
        {
            this.PassEvent(eventData, ExecuteEvents.endDragHandler);
        }
        else
        {
            if (onEndDrag != null)
                onEndDrag(eventData);
        }
        // The flag is cleared after the end-drag handling so that the next click is accepted.
        bIsDrag = false;
    }

    /// <summary>
    /// Clearing the Actions on destroy releases whatever they capture.
    /// </summary>
    void OnDestroy()
    {
        onDrag = null;
        onBeginDrag = null;
        onEndDrag = null;
        onPointerClick = null;
        onPointerEnter = null;
        onPointerExit = null;
    }
}
