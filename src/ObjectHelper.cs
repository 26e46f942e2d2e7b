/*
 * Lets Lua-registered callbacks run when a GameObject is destroyed; each registered delegate
 * receives that GameObject. The callback list is detached before it is invoked, so it runs at most
 * once, and any exception is logged instead of being rethrown.
 */
using System;
using UnityEngine;
using XLua;

// 协助处理对象的Destroy触发Lua中的Dispose
[LuaCallCSharp(GenFlag.No)]
public class ObjectHelper : MonoBehaviour
{
    // 仅供Lua使用
    private Action<GameObject> callbacks;

    public static ObjectHelper Get(GameObject obj)
    {
        return obj.GetComponentDefault<ObjectHelper>();
    }

    /// <summary>
    /// If one callback throws, the remaining callbacks in the combined delegate do not run, and the
    /// exception is logged.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            if (callbacks != null)
            {
                // Detaching the delegate first means callbacks that touch this component during
                // invocation see no registered handlers.
                var cbs = callbacks;
                callbacks = null;
                if (cbs != null)
                    cbs(this.gameObject);
            }
        }
        catch (Exception e)
        {
            callbacks = null;
            Debug.LogException(e);
        }
    }

    public void RegisterCallback(Action<GameObject> callBack)
    {
        // Delegates are combined, so registering the same callback twice makes it run twice.
        this.callbacks += callBack;
    }

    public void RemoveCallback(Action<GameObject> callBack)
    {
        this.callbacks -= callBack;
    }
}
