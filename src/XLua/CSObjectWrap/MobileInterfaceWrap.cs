/*
 * Exposes the static device and platform queries of MobileInterface to Lua scripts through xLua.
 * __Register runs once per Lua state: it fetches that state's ObjectTranslator, registers no
 * instance members, and binds each static query into the class table under its C# name. Each bound
 * callback reads any arguments from the Lua stack starting at slot 1, calls the matching
 * MobileInterface method and pushes the result. Strings go out with lua_pushstring, ints as Lua
 * integers and bools as Lua booleans, while ENetState and AddressFamily values go through the
 * translator.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using XLua;
    using System.Net.Sockets;
    using UnityEngine;
    using System.Runtime.CompilerServices;
    using LuaAPI = XLua.LuaDLL.Lua;
    using RealStatePtr = System.IntPtr;
    using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

    public class MobileInterfaceWrap
    {
        /// <summary>
        /// Needs a live Lua state, because the translator found for L is the one every later push
        /// in these callbacks goes through. Object registration is opened and closed with nothing
        /// in between, since the type exposes nothing on instances; all the work is in the class
        /// registration.
        /// </summary>
        public static void __Register(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(MobileInterface);
            // The zero counts for metamethods, methods, getters and setters match the empty object
            // registration that follows.
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
            // 0x11, that is 17, is the class-field count given to xLua, one more than the sixteen
            // functions registered below, so keep it in step when a binding is added or removed.
            // The two zeros are the static getter and setter counts; none are registered.
            Utils.BeginClassRegister(type, L, __CreateInstance, 0x11, 0, 0);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetNetState", _m_GetNetState_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetNetType", _m_GetNetType_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetSIMOperator", _m_GetSIMOperator_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetPhoneBrand", _m_GetPhoneBrand_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "ConvertIPAddress", _m_ConvertIPAddress_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetOS", _m_GetOS_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetRam", _m_GetRam_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetDeviceModel", _m_GetDeviceModel_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetDeviceName", _m_GetDeviceName_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetDeviceId", _m_GetDeviceId_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "IsMatchNotch", _m_IsMatchNotch_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetBuildVersion", _m_GetBuildVersion_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetApplicationVersion", _m_GetApplicationVersion_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetPlatform", _m_GetPlatform_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetChannel", _m_GetChannel_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "InstallApplication", _m_InstallApplication_xlua_st_);
            Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// The attribute lets an ahead-of-time compiled build hand this static method to native Lua
        /// as a callback; every binding below carries it for the same reason.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Calling the class table passes the table itself as the first argument, so a
                // stack height of exactly one means no constructor arguments were given. Any other
                // count skips this branch and ends in the invalid-arguments error.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    MobileInterface gen_ret = new MobileInterface();
                    translator.Push(L, gen_ret);
                    return 1;
                }
            }
            catch (System.Exception exception)
            {
                // luaL_error raises the exception text as a Lua error, so a C# failure surfaces in
                // the calling script instead of crossing the native boundary. Each catch block
                // below does the same.
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to MobileInterface constructor!");
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ConvertIPAddress_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Slots 1 and 2 are read as strings. A number is converted to its text form, while
                // nil, a missing argument or any other type yields null.
                string ip = LuaAPI.lua_tostring(L, 1);
                string backupIP = LuaAPI.lua_tostring(L, 2);
                string address;
                AddressFamily family;
                MobileInterface.ConvertIPAddress(ip, backupIP, out address, out family);
                // The two out values become two Lua results in this order: the address string,
                // then the AddressFamily through the translator. Returning 2 makes both visible,
                // so a script can write local addr, fam = MobileInterface.ConvertIPAddress(ip,
                // backup).
                LuaAPI.lua_pushstring(L, address);
                translator.Push(L, family);
                return 2;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetApplicationVersion_xlua_st_(RealStatePtr L)
        {
            try
            {
                // Static bindings have no self argument and read nothing from the stack here, so
                // any arguments a script passes are ignored.
                string gen_ret = MobileInterface.GetApplicationVersion();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetBuildVersion_xlua_st_(RealStatePtr L)
        {
            try
            {
                int gen_ret = MobileInterface.GetBuildVersion();
                // The version is an int and reaches Lua as a number, not as the string form used
                // by GetApplicationVersion.
                LuaAPI.xlua_pushinteger(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetChannel_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetChannel();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetDeviceId_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetDeviceId();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetDeviceModel_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetDeviceModel();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetDeviceName_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetDeviceName();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetNetState_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Unlike GetNetType, whose int is pushed with xlua_pushinteger, this enum value is
                // handed to the translator, so scripts receive the translator's form of ENetState
                // rather than a bare number.
                ENetState objToPush = MobileInterface.GetNetState();
                translator.Push(L, objToPush);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetNetType_xlua_st_(RealStatePtr L)
        {
            try
            {
                // The network type comes back as a plain int and is pushed as a Lua integer.
                int gen_ret = MobileInterface.GetNetType();
                LuaAPI.xlua_pushinteger(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetOS_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetOS();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetPhoneBrand_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetPhoneBrand();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetPlatform_xlua_st_(RealStatePtr L)
        {
            try
            {
                int gen_ret = MobileInterface.GetPlatform();
                LuaAPI.xlua_pushinteger(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetRam_xlua_st_(RealStatePtr L)
        {
            try
            {
                // The int result is pushed unchanged as a Lua integer.
                int gen_ret = MobileInterface.GetRam();
                LuaAPI.xlua_pushinteger(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetSIMOperator_xlua_st_(RealStatePtr L)
        {
            try
            {
                string gen_ret = MobileInterface.GetSIMOperator();
                LuaAPI.lua_pushstring(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_InstallApplication_xlua_st_(RealStatePtr L)
        {
            try
            {
                // The single argument at slot 1 is read as a string, null when nil or absent, and
                // passed straight through. The int result is returned to Lua as a number.
                int gen_ret = MobileInterface.InstallApplication(LuaAPI.lua_tostring(L, 1));
                LuaAPI.xlua_pushinteger(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_IsMatchNotch_xlua_st_(RealStatePtr L)
        {
            try
            {
                // The result is pushed as a Lua boolean, not as 0 or 1.
                bool gen_ret = MobileInterface.IsMatchNotch();
                LuaAPI.lua_pushboolean(L, gen_ret);
                return 1;
            }
            catch (Exception exception)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + exception);
            }
        }
    }
}
