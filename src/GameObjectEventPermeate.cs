/*
 * Forwards pointer clicks received by this object to a separate target object, but only while the
 * target's GameObjectOnMouseEvent reports that the pointer is over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;

[RequireComponent(typeof(GameObjectOnMouseEvent))]
[LuaCallCSharp(GenFlag.No)]
public class GameObjectEventPermeate : MonoBehaviour, IDestroy, IPointerClickHandler
{
    private GameObjectOnMouseEvent _gameObjectOnMouseEvent;
    private GameObject _targetObj;

    public GameObject TargetObj
    {
        get => _targetObj;
        // Only the first non-null target is taken; later assignments are ignored until ReTarget or
        // OnDisable clears it.
        set
        {
            if (value != null && _targetObj == null)
            {
                _gameObjectOnMouseEvent = value.GetComponentDefault<GameObjectOnMouseEvent>();
                _targetObj = value;
            }
        }
    }

    public void ReTarget()
    {
        _gameObjectOnMouseEvent = null;
        _targetObj = null;
    }

    public static GameObjectEventPermeate Get(GameObject obj)
    {
        return obj == null ? null : obj.GetComponentDefault<GameObjectEventPermeate>();
    }

    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
        where T : IEventSystemHandler
    {
        if (_gameObjectOnMouseEvent == null || _targetObj == null)
        {
            return;
        }

        // ExecuteEvents.Execute runs handlers on the target object only, not on its parents.
        ExecuteEvents.Execute<T>(_targetObj.gameObject, data, function);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The hover flag comes from the target's component, so a click passes through only when
        // the pointer is also over the target's collider.
        if (_gameObjectOnMouseEvent != null && _gameObjectOnMouseEvent.IsHover)
        {
            PassEvent(eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    private void OnDisable()
    {
        _gameObjectOnMouseEvent = null;
        _targetObj = null;
    }

    public void Destroy(bool onlySelf = true)
    {
    }
}
