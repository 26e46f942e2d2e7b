// Stand-in for xLua's LuaEnv: a Lua 5.4 state (KeraLua) with the global CS, whose CS.{Type} registers
// XLua.CSObjectWrap.{Type}Wrap on first read; DoString; AddLoader, whose loaders `require` asks before the files;
// print goes to Debug.Log.
using System;
using System.Collections.Generic;
using System.Text;
using KeraLua;
using LuaState = KeraLua.Lua;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        // Arguments: the error mark, then the C# print, CS lookup and require searcher. Returns wrap (a C# function
        // in a closure that raises its luaL_error) and members(a, b, getters, setters, static), which sets __index and
        // __newindex: for an object, a is its metatable and b its method table; for a class, a is the class table
        // (functions and constants are its fields) and b its metatable, and static getters and setters take no object.
        const string Prelude = @"
local M, log, loadtype, searcher = ...
local rawequal, error, tostring, select, setmetatable, concat = rawequal, error, tostring, select, setmetatable, table.concat
local function check(a, ...)
  if rawequal(a, M) then error((...), 2) end
  return a, ...
end
local function wrap(f) return function(...) return check(f(...)) end end
local function members(a, b, getters, setters, static)
  local mt, methods = a, b
  if static then mt, methods = b, {}; setmetatable(a, b) end
  mt.__index = function(o, k)
    local m = methods[k]
    if m ~= nil then return m end
    local g = getters[k]
    if g == nil then return nil end
    if static then return g() end
    return g(o)
  end
  mt.__newindex = function(o, k, v)
    local s = setters[k]
    if s == nil then error('no field ' .. tostring(k) .. ' to set', 2) end
    if static then return s(v) end
    return s(o, v)
  end
end
print = function(...)
  local t = {...}
  for i = 1, select('#', ...) do t[i] = tostring(t[i]) end
  log(concat(t, '\t', 1, select('#', ...)))
end
CS = setmetatable({}, { __index = wrap(loadtype) })
table.insert(package.searchers, 2, wrap(searcher))
return wrap, members";

        readonly LuaState L = new LuaState { Encoding = Encoding.UTF8 };
        readonly IntPtr handle;
        readonly ObjectTranslator translator;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();

        public LuaEnv()
        {
            handle = L.Handle;
            translator = new ObjectTranslator(L);
            lock (ObjectTranslatorPool.Instance.translators) ObjectTranslatorPool.Instance.translators[handle] = translator;
            L.LoadString(Prelude, "=xlua");
            L.PushLightUserData(LuaAPI.ErrorMark);
            L.PushCFunction(translator.Keep(Print));
            L.PushCFunction(translator.Keep(LoadType));
            L.PushCFunction(translator.Keep(Search));
            L.Call(4, 2);
            translator.membersRef = L.Ref(LuaRegistry.Index);
            translator.wrapRef = L.Ref(LuaRegistry.Index);
        }

        public void AddLoader(CustomLoader loader) { loaders.Add(loader); }

        /// <summary>Runs the chunk; returns its results; a Lua error is thrown as an Exception with Lua's message.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            int top = L.GetTop();
            LuaStatus status = L.LoadBuffer(Encoding.UTF8.GetBytes(chunk), chunkName);
            if (status == LuaStatus.OK) status = L.PCall(0, -1, 0);
            if (status != LuaStatus.OK)
            {
                string message = L.ToString(-1, false);
                L.SetTop(top);
                throw new Exception(message);
            }
            object[] results = new object[L.GetTop() - top];
            for (int i = 0; i < results.Length; i++) results[i] = translator.GetObject(handle, top + 1 + i, typeof(object));
            L.SetTop(top);
            return results;
        }

        int Print(IntPtr l)
        {
            UnityEngine.Debug.Log(LuaAPI.lua_tostring(l, 1));
            return 0;
        }

        /// <summary>CS's __index(CS, name): registers the wrapper of that name, then answers what it put in CS.</summary>
        int LoadType(IntPtr l)
        {
            try
            {
                string name = LuaAPI.lua_tostring(l, 2);
                if (name != null) translator.RegisterWrap(l, name);
                LuaState s = LuaState.FromIntPtr(l);
                s.PushCopy(2);
                s.RawGet(1);
                return 1;
            }
            catch (Exception e)
            {
                return LuaAPI.luaL_error(l, "c# exception:" + (e.InnerException ?? e));
            }
        }

        /// <summary>A searcher of package.searchers: the first loader that answers bytes for the module gives its chunk.</summary>
        int Search(IntPtr l)
        {
            LuaState s = LuaState.FromIntPtr(l);
            string name = s.ToString(1, false);
            try
            {
                foreach (CustomLoader loader in loaders)
                {
                    string path = name;
                    byte[] bytes = loader(ref path);
                    if (bytes == null) continue;
                    if (s.LoadBuffer(bytes, "@" + path) != LuaStatus.OK)
                        return LuaAPI.luaL_error(l, string.Format("error loading module '{0}' from {1}:\n\t{2}", name, path, s.ToString(-1, false)));
                    s.PushString(path);
                    return 2;
                }
            }
            catch (Exception e)
            {
                return LuaAPI.luaL_error(l, "c# exception:" + e);
            }
            s.PushString("no custom loader gives '" + name + "'");
            return 1;
        }

        public void Dispose()
        {
            if (translator.disposed) return;
            translator.disposed = true;
            L.Close();
            lock (ObjectTranslatorPool.Instance.translators) ObjectTranslatorPool.Instance.translators.Remove(handle);
        }
    }
}
