/*
 * Passes the owning GameObject to ResourceManager.DecObjectRef when this component is destroyed.
 */
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class AssetReference : UnityEngine.MonoBehaviour
{
    void OnDestroy()
    {
        ResourceManager.DecObjectRef(gameObject);
    }
}
