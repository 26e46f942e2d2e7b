/*
 * Binds the static Init, RebuildNavMesh and EnableBatchUpdate of NavMesh to Lua through xLua, plus
 * a constructor reached by calling the class table with no arguments. Only the constructor returns
 * a value to Lua, and C# exceptions are re-raised as Lua errors.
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

    public class NavMeshWrap
    {
        public static void __Register(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(NavMesh);
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
            // 4 is one more than the three static functions registered below; keep it in step with
            // them.
            Utils.BeginClassRegister(type, L, __CreateInstance, 4, 0, 0);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "Init", _m_Init_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "RebuildNavMesh", _m_RebuildNavMesh_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "EnableBatchUpdate", _m_EnableBatchUpdate_xlua_st_);
            Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The class table arrives as the only stack value when the script passes no
                // arguments, so exactly one means a parameterless construction.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    NavMesh gen_ret = new NavMesh();
                    translator.Push(L, gen_ret);
                    return 1;
                }
            }
            catch (System.Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to NavMesh constructor!");
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_EnableBatchUpdate_xlua_st_(RealStatePtr L)
        {
            try
            {
                // lua_toboolean follows Lua truthiness: only nil and false give false. Passing 0
                // from a script therefore passes true.
                NavMesh.EnableBatchUpdate(LuaAPI.lua_toboolean(L, 1));
                return 0;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_Init_xlua_st_(RealStatePtr L)
        {
            try
            {
                NavMesh.Init();
                return 0;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_RebuildNavMesh_xlua_st_(RealStatePtr L)
        {
            try
            {
                // RebuildNavMesh has two overloads, so the binding picks one by argument count and
                // type. No arguments calls the parameterless form. One nil or string argument
                // calls the string form, with nil arriving as null. A single number, a table or
                // two arguments matches neither branch and falls through to the invalid-arguments
                // error.
                int gen_param_count = LuaAPI.lua_gettop(L);
                if (gen_param_count == 0)
                {
                    NavMesh.RebuildNavMesh();
                    return 0;
                }
                if ((gen_param_count == 1) && (LuaAPI.lua_isnil(L, 1) || (LuaAPI.lua_type(L, 1) == LuaTypes.LUA_TSTRING)))
                {
                    NavMesh.RebuildNavMesh(LuaAPI.lua_tostring(L, 1));
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to NavMesh.RebuildNavMesh!");
        }
    }
}
