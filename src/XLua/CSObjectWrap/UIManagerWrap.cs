#if USE_UNI_LUA
using LuaAPI = UniLua.Lua;
using RealStatePtr = UniLua.ILuaState;
using LuaCSFunction = UniLua.CSharpFunctionDelegate;
#else
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
#endif

using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UIManagerWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(UIManager);
			Utils.BeginObjectRegister(type, L, translator, 0, 1, 0, 0, -1);
			
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Init", _m_Init);
			
			Utils.EndObjectRegister(type, L, translator, null, null, null,
					null, null);

			Utils.BeginClassRegister(type, L, __CreateInstance, 2, 6, 1);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "UpdateUICameraPosition", _m_UpdateUICameraPosition_xlua_st_);
            
			
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "uiCamera", _g_get_uiCamera);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "rootCanvas", _g_get_rootCanvas);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "canvasWidth", _g_get_canvasWidth);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "canvasHeight", _g_get_canvasHeight);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "uiRoot", _g_get_uiRoot);
            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "notchWidth", _g_get_notchWidth);
            
			Utils.RegisterFunc(L, Utils.CLS_SETTER_IDX, "notchWidth", _s_set_notchWidth);
            
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            try
            {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    UIManager gen_ret = new UIManager();
                    translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UIManager constructor!");
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_Init(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
			    UIManager gen_to_be_invoked = (UIManager)translator.FastGetCSObj(L, 1);
            
            	
			    gen_to_be_invoked.Init(  );
			    
			    
			    
			    return 0;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_UpdateUICameraPosition_xlua_st_(RealStatePtr L)
        {
            try {
                
                {
                    
                    UIManager.UpdateUICameraPosition(  );
                    
                    
                    
                    return 0;
                }
                
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_uiCamera(RealStatePtr L)
        {
            try {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                translator.Push(L, UIManager.uiCamera);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_rootCanvas(RealStatePtr L)
        {
            try {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                translator.Push(L, UIManager.rootCanvas);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_canvasWidth(RealStatePtr L)
        {
            try {
                
			    LuaAPI.lua_pushnumber(L, UIManager.canvasWidth);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_canvasHeight(RealStatePtr L)
        {
            try {
                
			    LuaAPI.lua_pushnumber(L, UIManager.canvasHeight);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_uiRoot(RealStatePtr L)
        {
            try {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                translator.Push(L, UIManager.uiRoot);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_notchWidth(RealStatePtr L)
        {
            try {
                
			    LuaAPI.lua_pushnumber(L, UIManager.notchWidth);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_notchWidth(RealStatePtr L)
        {
		    try {
                
			    UIManager.notchWidth = (float)LuaAPI.lua_tonumber(L, 1);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
