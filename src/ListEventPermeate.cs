/*
 * Forwards drags from a LoopScrollRect to another object when the drag's dominant axis equals
 * direction, so the drag can reach target, such as an enclosing scroll view. While a forwarded
 * drag is in progress, the LoopScrollRect on this object is disabled; it is re-enabled at drag
 * end. IsDrag carries the decision made at drag begin through the drag and end events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ListEventPermeate : MonoBehaviour, IDestroy, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private GameObject target;
    public EScrollDirection direction;
    private LoopScrollRect list;
    private bool IsDrag = false;

    void Awake()
    {
        list = GetComponent<LoopScrollRect>();
    }

    /// <summary>
    /// Does nothing when no target is set; otherwise it executes the handler on target with the
    /// same pointer data.
    /// </summary>
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
        if (target == null)
        {
            return;
        }

        ExecuteEvents.Execute(target, data, function);
    }

    /// <summary>
    /// Only drops the list reference, so later forwarded drags no longer toggle the scroll rect.
    /// </summary>
    public void Destroy(bool onlySelf = true)
    {
        list = null;
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // The first drag delta decides the axis: horizontal when horizontal movement dominates,
        // vertical when vertical dominates or on a tie.
        EScrollDirection dir = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y) ? EScrollDirection.Horizontal : EScrollDirection.Vertical;
        if (dir != direction)
        {
            return;
        }
        IsDrag = true;
        PassEvent(eventData, ExecuteEvents.beginDragHandler);
        if (list != null)
        {
            // Disabling the list keeps it from scrolling at the same time as target for the rest
            // of this drag.
            list.enabled = false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drags whose start axis did not match are ignored here and handled by the list itself.
        if (IsDrag)
        {
            PassEvent(eventData, ExecuteEvents.dragHandler);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsDrag)
        {
            return;
        }
        PassEvent(eventData, ExecuteEvents.endDragHandler);
        // Clearing the flag before re-enabling ensures the next drag makes a fresh axis decision
        // in OnBeginDrag.
        IsDrag = false;
        if (list != null)
        {
            list.enabled = true;
        }
    }
}
