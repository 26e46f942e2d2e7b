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
using UnityEngine;
using UnityEngine.Events;

namespace XLua.CSObjectWrap
{
    public class UIGuideControllerWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(UIGuideController);
			Utils.BeginObjectRegister(type, L, translator, 0, 3, 4, 3, -1);
			
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "CloseGuidePanel", _m_CloseGuidePanel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Guide", _m_Guide);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "IsRaycastLocationValid", _m_IsRaycastLocationValid);
			
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "Center", _g_get_Center);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "RectMat", _g_get_RectMat);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "CircleMat", _g_get_CircleMat);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnClickEvent", _g_get_OnClickEvent);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "RectMat", _s_set_RectMat);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "CircleMat", _s_set_CircleMat);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnClickEvent", _s_set_OnClickEvent);
            
			Utils.EndObjectRegister(type, L, translator, null, null, null,
					null, null);

			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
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
                    
                    UIGuideController gen_ret = new UIGuideController();
                    translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UIGuideController constructor!");
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_CloseGuidePanel(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
            
            	
			    gen_to_be_invoked.CloseGuidePanel(  );
			    
			    
			    
			    return 0;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_Guide(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                int gen_param_count = LuaAPI.lua_gettop(L);
            
            {
                if(gen_param_count == 9&& translator.Assignable<UnityEngine.GameObject>(L, 2))
                {
                    if((LuaAPI.lua_isnil(L, 3) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 3))&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)&& translator.Assignable<GuideHollowBase.TranslateType>(L, 7)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 8)&& translator.Assignable<UnityEngine.Events.UnityAction<UnityEngine.GameObject>>(L, 9)) 
                    {
                        UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                        UnityEngine.GameObject _panel = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
                        string _childName = LuaAPI.lua_tostring(L, 3);
                        GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                        float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                        float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                        GuideHollowBase.TranslateType _translateType;translator.Get(L, 7, out _translateType);
                        float _centerTime = (float)LuaAPI.lua_tonumber(L, 8);
                        UnityEngine.Events.UnityAction<UnityEngine.GameObject> _action = translator.GetDelegate<UnityEngine.Events.UnityAction<UnityEngine.GameObject>>(L, 9);
                            
                        gen_to_be_invoked.Guide( _panel, _childName, _guideType, _scale, _scaleTime, _translateType, _centerTime, _action );
                        
                        
                        
                        return 0;
                    }
                    
                }
            }
            {
                if(gen_param_count == 8&& translator.Assignable<UnityEngine.GameObject>(L, 2))
                {
                    if((LuaAPI.lua_isnil(L, 3) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 3))&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)&& translator.Assignable<GuideHollowBase.TranslateType>(L, 7)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 8)) 
                    {
                        UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                        UnityEngine.GameObject _panel = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
                        string _childName = LuaAPI.lua_tostring(L, 3);
                        GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                        float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                        float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                        GuideHollowBase.TranslateType _translateType;translator.Get(L, 7, out _translateType);
                        float _centerTime = (float)LuaAPI.lua_tonumber(L, 8);
                            
                        gen_to_be_invoked.Guide( _panel, _childName, _guideType, _scale, _scaleTime, _translateType, _centerTime );
                        
                        
                        
                        return 0;
                    }
                    
                }
            }
            {
                if(gen_param_count == 7&& translator.Assignable<UnityEngine.GameObject>(L, 2))
                {
                    if((LuaAPI.lua_isnil(L, 3) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 3))&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)&& translator.Assignable<GuideHollowBase.TranslateType>(L, 7)) 
                    {
                        UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                        UnityEngine.GameObject _panel = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
                        string _childName = LuaAPI.lua_tostring(L, 3);
                        GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                        float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                        float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                        GuideHollowBase.TranslateType _translateType;translator.Get(L, 7, out _translateType);
                            
                        gen_to_be_invoked.Guide( _panel, _childName, _guideType, _scale, _scaleTime, _translateType );
                        
                        
                        
                        return 0;
                    }
                    
                }
            }
            {
                if(gen_param_count == 6&& translator.Assignable<UnityEngine.GameObject>(L, 2))
                {
                    if((LuaAPI.lua_isnil(L, 3) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 3))&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)) 
                    {
                        UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                        UnityEngine.GameObject _panel = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
                        string _childName = LuaAPI.lua_tostring(L, 3);
                        GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                        float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                        float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                            
                        gen_to_be_invoked.Guide( _panel, _childName, _guideType, _scale, _scaleTime );
                        
                        
                        
                        return 0;
                    }
                    
                }
            }
            {
                if(gen_param_count == 5&& translator.Assignable<UnityEngine.GameObject>(L, 2))
                {
                    if((LuaAPI.lua_isnil(L, 3) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 3))&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)) 
                    {
                        UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                        UnityEngine.GameObject _panel = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
                        string _childName = LuaAPI.lua_tostring(L, 3);
                        GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                        float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                            
                        gen_to_be_invoked.Guide( _panel, _childName, _guideType, _scale );
                        
                        
                        
                        return 0;
                    }
                    
                }
            }
            {
                if(gen_param_count == 4&& translator.Assignable<UnityEngine.GameObject>(L, 2))
                {
                    if((LuaAPI.lua_isnil(L, 3) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 3))&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)) 
                    {
                        UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                        UnityEngine.GameObject _panel = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
                        string _childName = LuaAPI.lua_tostring(L, 3);
                        GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                            
                        gen_to_be_invoked.Guide( _panel, _childName, _guideType );
                        
                        
                        
                        return 0;
                    }
                    
                }
            }
            {
                if(gen_param_count == 9&& translator.Assignable<UnityEngine.Canvas>(L, 2)&& translator.Assignable<UnityEngine.RectTransform>(L, 3)&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)&& translator.Assignable<GuideHollowBase.TranslateType>(L, 7)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 8)&& translator.Assignable<UnityEngine.Events.UnityAction<UnityEngine.GameObject>>(L, 9)) 
                {
                    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    UnityEngine.Canvas _canvas = (UnityEngine.Canvas)translator.GetObject(L, 2, typeof(UnityEngine.Canvas));
                    UnityEngine.RectTransform _target = (UnityEngine.RectTransform)translator.GetObject(L, 3, typeof(UnityEngine.RectTransform));
                    GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                    float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                    float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                    GuideHollowBase.TranslateType _translateType;translator.Get(L, 7, out _translateType);
                    float _centerTime = (float)LuaAPI.lua_tonumber(L, 8);
                    UnityEngine.Events.UnityAction<UnityEngine.GameObject> _action = translator.GetDelegate<UnityEngine.Events.UnityAction<UnityEngine.GameObject>>(L, 9);
                        
                    gen_to_be_invoked.Guide( _canvas, _target, _guideType, _scale, _scaleTime, _translateType, _centerTime, _action );
                    
                    
                    
                    return 0;
                }
                
            }
            {
                if(gen_param_count == 8&& translator.Assignable<UnityEngine.Canvas>(L, 2)&& translator.Assignable<UnityEngine.RectTransform>(L, 3)&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)&& translator.Assignable<GuideHollowBase.TranslateType>(L, 7)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 8)) 
                {
                    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    UnityEngine.Canvas _canvas = (UnityEngine.Canvas)translator.GetObject(L, 2, typeof(UnityEngine.Canvas));
                    UnityEngine.RectTransform _target = (UnityEngine.RectTransform)translator.GetObject(L, 3, typeof(UnityEngine.RectTransform));
                    GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                    float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                    float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                    GuideHollowBase.TranslateType _translateType;translator.Get(L, 7, out _translateType);
                    float _centerTime = (float)LuaAPI.lua_tonumber(L, 8);
                        
                    gen_to_be_invoked.Guide( _canvas, _target, _guideType, _scale, _scaleTime, _translateType, _centerTime );
                    
                    
                    
                    return 0;
                }
                
            }
            {
                if(gen_param_count == 7&& translator.Assignable<UnityEngine.Canvas>(L, 2)&& translator.Assignable<UnityEngine.RectTransform>(L, 3)&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)&& translator.Assignable<GuideHollowBase.TranslateType>(L, 7)) 
                {
                    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    UnityEngine.Canvas _canvas = (UnityEngine.Canvas)translator.GetObject(L, 2, typeof(UnityEngine.Canvas));
                    UnityEngine.RectTransform _target = (UnityEngine.RectTransform)translator.GetObject(L, 3, typeof(UnityEngine.RectTransform));
                    GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                    float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                    float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                    GuideHollowBase.TranslateType _translateType;translator.Get(L, 7, out _translateType);
                        
                    gen_to_be_invoked.Guide( _canvas, _target, _guideType, _scale, _scaleTime, _translateType );
                    
                    
                    
                    return 0;
                }
                
            }
            {
                if(gen_param_count == 6&& translator.Assignable<UnityEngine.Canvas>(L, 2)&& translator.Assignable<UnityEngine.RectTransform>(L, 3)&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 6)) 
                {
                    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    UnityEngine.Canvas _canvas = (UnityEngine.Canvas)translator.GetObject(L, 2, typeof(UnityEngine.Canvas));
                    UnityEngine.RectTransform _target = (UnityEngine.RectTransform)translator.GetObject(L, 3, typeof(UnityEngine.RectTransform));
                    GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                    float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                    float _scaleTime = (float)LuaAPI.lua_tonumber(L, 6);
                        
                    gen_to_be_invoked.Guide( _canvas, _target, _guideType, _scale, _scaleTime );
                    
                    
                    
                    return 0;
                }
                
            }
            {
                if(gen_param_count == 5&& translator.Assignable<UnityEngine.Canvas>(L, 2)&& translator.Assignable<UnityEngine.RectTransform>(L, 3)&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)) 
                {
                    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    UnityEngine.Canvas _canvas = (UnityEngine.Canvas)translator.GetObject(L, 2, typeof(UnityEngine.Canvas));
                    UnityEngine.RectTransform _target = (UnityEngine.RectTransform)translator.GetObject(L, 3, typeof(UnityEngine.RectTransform));
                    GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                    float _scale = (float)LuaAPI.lua_tonumber(L, 5);
                        
                    gen_to_be_invoked.Guide( _canvas, _target, _guideType, _scale );
                    
                    
                    
                    return 0;
                }
                
            }
            {
                if(gen_param_count == 4&& translator.Assignable<UnityEngine.Canvas>(L, 2)&& translator.Assignable<UnityEngine.RectTransform>(L, 3)&& translator.Assignable<GuideHollowBase.GuideType>(L, 4)) 
                {
                    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    UnityEngine.Canvas _canvas = (UnityEngine.Canvas)translator.GetObject(L, 2, typeof(UnityEngine.Canvas));
                    UnityEngine.RectTransform _target = (UnityEngine.RectTransform)translator.GetObject(L, 3, typeof(UnityEngine.RectTransform));
                    GuideHollowBase.GuideType _guideType;translator.Get(L, 4, out _guideType);
                        
                    gen_to_be_invoked.Guide( _canvas, _target, _guideType );
                    
                    
                    
                    return 0;
                }
                
            }
            
			
			
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UIGuideController.Guide!");
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_IsRaycastLocationValid(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                UnityEngine.Vector2 _point; translator.Get(L, 2, out _point);
                UnityEngine.Camera _eventCamera = (UnityEngine.Camera)translator.GetObject(L, 3, typeof(UnityEngine.Camera));
                
                
                    bool gen_ret = gen_to_be_invoked.IsRaycastLocationValid( _point, _eventCamera );
                    LuaAPI.lua_pushboolean(L, gen_ret);
                    
			    
			    
                return 1;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_Center(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    translator.PushUnityEngineVector3(L, gen_to_be_invoked.Center);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_RectMat(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.RectMat);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_CircleMat(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.CircleMat);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_OnClickEvent(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.OnClickEvent);
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_RectMat(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.RectMat = (UnityEngine.Material)translator.GetObject(L, 2, typeof(UnityEngine.Material));
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_CircleMat(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.CircleMat = (UnityEngine.Material)translator.GetObject(L, 2, typeof(UnityEngine.Material));
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_OnClickEvent(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			    UIGuideController gen_to_be_invoked = (UIGuideController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.OnClickEvent = translator.GetDelegate<UnityEngine.Events.UnityAction>(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
