// Stand-in for xLua's native bridge (XLua.LuaDLL.Lua): the members the wrappers call, handed on to the Lua 5.4 C API
// through KeraLua.
using System;
using System.Runtime.InteropServices;
using KeraLua;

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
        /// <summary>
        /// What luaL_error leaves under its message. A C# function cannot raise a Lua error itself: lua_error's longjmp
        /// out of a catch block aborts .NET. So it returns this mark and the message, and the Lua closure that every
        /// C# function is wrapped in (LuaEnv's prelude) raises the error. No Lua code can make this light userdata.
        /// </summary>
        internal static readonly IntPtr ErrorMark = (IntPtr)0x7E770;

        static KeraLua.Lua S(IntPtr L) { return KeraLua.Lua.FromIntPtr(L); }

        public static int lua_gettop(IntPtr L) { return S(L).GetTop(); }
        public static bool lua_isnil(IntPtr L, int index) { return S(L).IsNil(index); }
        public static void lua_pushboolean(IntPtr L, bool value) { S(L).PushBoolean(value); }
        public static void lua_pushnumber(IntPtr L, double number) { S(L).PushNumber(number); }
        public static bool lua_toboolean(IntPtr L, int index) { return S(L).ToBoolean(index); }
        public static double lua_tonumber(IntPtr L, int index) { return S(L).ToNumber(index); }
        public static LuaTypes lua_type(IntPtr L, int index) { return (LuaTypes)S(L).Type(index); }
        public static void xlua_pushinteger(IntPtr L, int value) { S(L).PushInteger(value); }

        /// <summary>A null string is pushed as nil.</summary>
        public static void lua_pushstring(IntPtr L, string str)
        {
            if (str == null) S(L).PushNil();
            else S(L).PushString(str);
        }

        /// <summary>A string or a number as a string; null for anything else.</summary>
        public static string lua_tostring(IntPtr L, int index) { return S(L).ToString(index, false); }

        /// <summary>Returns the count of values to return from the C# function: the error mark and the message.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            KeraLua.Lua l = S(L);
            l.PushLightUserData(ErrorMark);
            l.PushString(message);
            return 2;
        }
    }
}
