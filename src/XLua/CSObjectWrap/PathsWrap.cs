/*
 * Publishes the Paths class to Lua through xLua as three static functions and a set of read-only
 * static values. __Register binds Init, GetAssetPath and IsPackedSprite, copies PACKED_SPRITE_PATH
 * into the class table as a plain value, and installs five static getters that read rootPath,
 * screenShotPath, headIconPath, projectName and applicationPath on each access. No setters are
 * registered, so scripts cannot assign these fields through this binding. Every callback turns a
 * C# exception into a Lua error.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;


namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    public class PathsWrap 
    {
		public static void __Register(RealStatePtr L)
		{
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Paths);
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);

			
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

		    // The arguments 5, 5, 0 are the class-field count (three functions, one constant, plus
		    // one), the static getter count (matching the five CLS_GETTER_IDX registrations) and
		    // the static setter count.
		    Utils.BeginClassRegister(type, L, __CreateInstance, 5, 5, 0);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "Init", _m_Init_xlua_st_);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "GetAssetPath", _m_GetAssetPath_xlua_st_);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "IsPackedSprite", _m_IsPackedSprite_xlua_st_);
			
			
			// The value is read once, when __Register runs, and stored in the class table. Unlike
			// the getters below, a reassignment of the C# field after registration is not seen
			// from Lua.
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "PACKED_SPRITE_PATH", Paths.PACKED_SPRITE_PATH);
			
            // Each getter reads its static field at the moment Lua indexes the name, so Lua always
            // sees the field's current value.
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "rootPath", _g_get_rootPath);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "screenShotPath", _g_get_screenShotPath);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "headIconPath", _g_get_headIconPath);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "projectName", _g_get_projectName);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "applicationPath", _g_get_applicationPath);
            
			
		    Utils.EndClassRegister(type, L, translator);
		}

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // As in the other wrappers, the class table is the sole stack value when no
                // constructor arguments are given; any other count reaches the invalid-arguments
                // error.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    
                    Paths gen_ret = new Paths();
                    translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to Paths constructor!");
        }
        
        
        
        
        
        
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_Init_xlua_st_(RealStatePtr L)
        {
            try {
                
            
                // Nothing is read from the stack and nothing is pushed, so the binding returns
                // zero results to Lua.
                Paths.Init(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetAssetPath_xlua_st_(RealStatePtr L)
        {
            try {
                
            
                {
                    // A nil or missing argument gives null, and a number is converted to its text
                    // form before GetAssetPath sees it. The resulting string is the single value
                    // returned.
                    string path = LuaAPI.lua_tostring(L, 1);
                    
                        string gen_ret = Paths.GetAssetPath( path );
                        LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_IsPackedSprite_xlua_st_(RealStatePtr L)
        {
            try {
                
            
                {
                    string name = LuaAPI.lua_tostring(L, 1);
                    
                        // Pushed as a Lua boolean, so a false result is falsy in scripts, whereas
                        // an integer 0 would not be.
                        bool gen_ret = Paths.IsPackedSprite( name );
                        LuaAPI.lua_pushboolean(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_rootPath(RealStatePtr L)
        {
            try {
            
                // The push sits inside the try, so a throwing field read is reported as a Lua
                // error. The count of one result is returned only after a successful push.
                LuaAPI.lua_pushstring(L, Paths.rootPath);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_screenShotPath(RealStatePtr L)
        {
            try {
            
                LuaAPI.lua_pushstring(L, Paths.screenShotPath);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_headIconPath(RealStatePtr L)
        {
            try {
            
                LuaAPI.lua_pushstring(L, Paths.headIconPath);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_projectName(RealStatePtr L)
        {
            try {
            
                LuaAPI.lua_pushstring(L, Paths.projectName);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_applicationPath(RealStatePtr L)
        {
            try {
            
                // Same pattern as the other getters: the value is read fresh on each access and
                // pushed as a single string result.
                LuaAPI.lua_pushstring(L, Paths.applicationPath);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
    }
}
