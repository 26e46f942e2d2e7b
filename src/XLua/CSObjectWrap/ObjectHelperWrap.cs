/*
 * Makes ObjectHelper usable from Lua: a static Get turns a GameObject into an ObjectHelper, and
 * each helper instance exposes RegisterCallback and RemoveCallback, which take a Lua function as
 * an Action<GameObject>. The instance bindings expect the helper as self in slot 1 and the
 * callback in slot 2, matching a colon call such as helper:RegisterCallback(fn).
 */
namespace XLua.CSObjectWrap
{
    using System;
    using XLua;
    using UnityEngine;
    using System.Runtime.CompilerServices;
    using LuaAPI = XLua.LuaDLL.Lua;
    using RealStatePtr = System.IntPtr;
    using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

    public class ObjectHelperWrap
    {
        public static void __Register(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(ObjectHelper);
            // The 2 is the instance-method count and matches the two METHOD_IDX registrations
            // before EndObjectRegister.
            Utils.BeginObjectRegister(type, L, translator, 0, 2, 0, 0, -1);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "RegisterCallback", _m_RegisterCallback);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "RemoveCallback", _m_RemoveCallback);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
            // 2 is the class-field count: the one static function Get plus one.
            Utils.BeginClassRegister(type, L, __CreateInstance, 2, 0, 0);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "Get", _m_Get_xlua_st_);
            Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    ObjectHelper gen_ret = new ObjectHelper();
                    translator.Push(L, gen_ret);
                    return 1;
                }
            }
            catch (System.Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to ObjectHelper constructor!");
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_Get_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The translator converts slot 1 to a GameObject before Get runs, and the
                // translator pushes whatever helper Get returns.
                ObjectHelper objToPush = ObjectHelper.Get((GameObject) translator.GetObject(L, 1, typeof(GameObject)));
                translator.Push(L, objToPush);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_RegisterCallback(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // FastGetCSObj reads the C# object behind slot 1, so these methods must be called
                // with colon syntax. The explicit cast throws if that object is not an
                // ObjectHelper, and the exception comes back to Lua as an error.
                ObjectHelper helper = (ObjectHelper) translator.FastGetCSObj(L, 1);
                // GetDelegate turns the Lua function at slot 2 into an Action<GameObject> that
                // calls back into Lua when invoked.
                Action<GameObject> action = translator.GetDelegate<Action<GameObject>>(L, 2);
                helper.RegisterCallback(action);
                return 0;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_RemoveCallback(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                ObjectHelper helper = (ObjectHelper) translator.FastGetCSObj(L, 1);
                // Mirrors RegisterCallback with the same slots and the same delegate conversion,
                // but hands the delegate to RemoveCallback.
                Action<GameObject> action = translator.GetDelegate<Action<GameObject>>(L, 2);
                helper.RemoveCallback(action);
                return 0;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }
    }
}
