// Stand-in for xLua's native bridge (XLua.LuaDLL.Lua). The Lua issue hands these on to KeraLua (real Lua 5.4).
using System;
using System.Runtime.InteropServices;

namespace XLua
{
    public enum LuaTypes { LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN = 1, LUA_TLIGHTUSERDATA = 2, LUA_TNUMBER = 3, LUA_TSTRING = 4, LUA_TTABLE = 5, LUA_TFUNCTION = 6, LUA_TUSERDATA = 7, LUA_TTHREAD = 8 }
    public enum GenFlag { No = 0, GCOptimize = 1 }

    [AttributeUsage(AttributeTargets.All)] public class BlackListAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class LuaCallCSharpAttribute : Attribute { public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { } }
    [AttributeUsage(AttributeTargets.Method)] public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type t) { } }
}

namespace XLua.LuaDLL
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        public static int lua_gettop(IntPtr L) { throw new NotImplementedException(); }
        public static bool lua_isnil(IntPtr L, int index) { throw new NotImplementedException(); }
        public static void lua_pushboolean(IntPtr L, bool value) { throw new NotImplementedException(); }
        public static void lua_pushnumber(IntPtr L, double number) { throw new NotImplementedException(); }
        public static void lua_pushstring(IntPtr L, string str) { throw new NotImplementedException(); }
        public static bool lua_toboolean(IntPtr L, int index) { throw new NotImplementedException(); }
        public static double lua_tonumber(IntPtr L, int index) { throw new NotImplementedException(); }
        public static string lua_tostring(IntPtr L, int index) { throw new NotImplementedException(); }
        public static LuaTypes lua_type(IntPtr L, int index) { throw new NotImplementedException(); }
        public static int luaL_error(IntPtr L, string message) { throw new NotImplementedException(); }
        public static void xlua_pushinteger(IntPtr L, int value) { throw new NotImplementedException(); }
    }
}
