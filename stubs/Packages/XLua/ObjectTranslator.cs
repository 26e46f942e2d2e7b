// Stand-in for xLua's object translator, its pool, Utils (class and object registration) and LuaEnv.
// The Lua issue makes them work on KeraLua.
using System;
using XLua.LuaDLL;

namespace XLua
{
    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        public ObjectTranslator Find(IntPtr L) { throw new NotImplementedException(); }
    }

    public class ObjectTranslator
    {
        public bool Assignable<T>(IntPtr L, int index) { throw new NotImplementedException(); }
        public object FastGetCSObj(IntPtr L, int index) { throw new NotImplementedException(); }
        public void Get<T>(IntPtr L, int index, out T v) { throw new NotImplementedException(); }
        public T GetDelegate<T>(IntPtr L, int index) where T : class { throw new NotImplementedException(); }
        public object GetObject(IntPtr L, int index, Type type) { throw new NotImplementedException(); }
        public void Push(IntPtr L, object o) { throw new NotImplementedException(); }
        public void PushUnityEngineVector3(IntPtr L, UnityEngine.Vector3 val) { throw new NotImplementedException(); }
    }

    public static class Utils
    {
        public const int CLS_IDX = -4;
        public const int METHOD_IDX = -3;
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        public const int CLS_GETTER_IDX = -2;
        public const int CLS_SETTER_IDX = -1;

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1) { throw new NotImplementedException(); }
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer, lua_CSFunction csNewIndexer, Type base_type, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer) { throw new NotImplementedException(); }
        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count) { throw new NotImplementedException(); }
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator) { throw new NotImplementedException(); }
        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func) { throw new NotImplementedException(); }
        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj) { throw new NotImplementedException(); }
    }

    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);
        public void AddLoader(CustomLoader loader) { throw new NotImplementedException(); }
        public object[] DoString(string chunk, string chunkName = "chunk") { throw new NotImplementedException(); }
        public void Dispose() { }
    }
}
