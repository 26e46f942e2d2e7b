// Stand-in for xLua's object translator and its pool, and Utils (class and object registration), on KeraLua.
// C# objects go to Lua as userdata holding an id, with the metatable that the type's wrapper registered (or a plain
// one: tostring, call for delegates); enums as integers, Vector3 as a table {x, y, z}; Lua functions come back as
// delegates of the type asked for, the same delegate for the same function.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using KeraLua;
using XLua.LuaDLL;
using LuaState = KeraLua.Lua;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        internal readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        /// <summary>The translator of L's Lua state (L may be one of its coroutines).</summary>
        public ObjectTranslator Find(IntPtr L)
        {
            lock (translators) return translators[LuaState.FromIntPtr(L).MainThread.Handle];
        }
    }

    public class ObjectTranslator
    {
        internal readonly LuaState state;
        internal int wrapRef, membersRef;
        internal bool disposed;
        readonly int cacheRef;
        int nextId;
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Type, int> metas = new Dictionary<Type, int>();
        readonly HashSet<Type> registered = new HashSet<Type>();
        readonly Dictionary<(IntPtr, Type), Delegate> bridges = new Dictionary<(IntPtr, Type), Delegate>();
        // C# functions handed to Lua: kept alive as long as the state.
        readonly List<LuaFunction> keep = new List<LuaFunction>();

        internal ObjectTranslator(LuaState l)
        {
            state = l;
            // id -> userdata, weak: a userdata that Lua no longer holds is collected and its __gc frees the id.
            l.NewTable();
            l.NewTable();
            l.PushString("v");
            l.SetField(-2, "__mode");
            l.SetMetaTable(-2);
            cacheRef = l.Ref(LuaRegistry.Index);
        }

        /// <summary>Pushes a C# function, wrapped so that its luaL_error raises a Lua error.</summary>
        internal void PushFunction(LuaState l, LuaFunction f)
        {
            l.RawGetInteger(LuaRegistry.Index, wrapRef);
            l.PushCFunction(Keep(f));
            l.Call(1, 1);
        }

        internal LuaFunction Keep(LuaFunction f)
        {
            keep.Add(f);
            return f;
        }

        internal static Type FindType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>Runs XLua.CSObjectWrap.{name}Wrap.__Register once, if that wrapper exists.</summary>
        internal void RegisterWrap(IntPtr L, string typeName)
        {
            Type wrap = FindType("XLua.CSObjectWrap." + typeName.Replace(".", "") + "Wrap");
            if (wrap != null && registered.Add(wrap))
                wrap.GetMethod("__Register").Invoke(null, new object[] { L });
        }

        /// <summary>Pushes a new object metatable for the type and records it.</summary>
        internal int AddMeta(Type type, LuaState l)
        {
            l.NewTable();
            l.PushBoolean(true);
            l.SetField(-2, "__xlua");
            l.PushString(type.FullName);
            l.SetField(-2, "__name");
            l.PushCFunction(Keep(Gc));
            l.SetField(-2, "__gc");
            PushFunction(l, ToStringMeta);
            l.SetField(-2, "__tostring");
            PushFunction(l, CallMeta);
            l.SetField(-2, "__call");
            l.PushCopy(-1);
            return metas[type] = l.Ref(LuaRegistry.Index);
        }

        /// <summary>The metatable that the wrapper of the type, or else of its nearest base, registered; a plain one
        /// (no members) when none has a wrapper.</summary>
        int MetaOf(LuaState l, Type type)
        {
            if (metas.TryGetValue(type, out int meta)) return meta;
            RegisterWrap(l.Handle, type.FullName);
            if (metas.TryGetValue(type, out meta)) return meta;
            if (type.BaseType != null) return metas[type] = MetaOf(l, type.BaseType);
            meta = AddMeta(type, l);
            l.Pop(1);
            return meta;
        }

        public void Push(IntPtr L, object o)
        {
            LuaState l = LuaState.FromIntPtr(L);
            switch (o)
            {
                case null: l.PushNil(); return;
                case string s: l.PushString(s); return;
                case bool b: l.PushBoolean(b); return;
                case Enum e: l.PushInteger(Convert.ToInt64(e)); return;
                case float or double: l.PushNumber(Convert.ToDouble(o)); return;
                case UnityEngine.Vector3 v: PushUnityEngineVector3(L, v); return;
            }
            if (o.GetType().IsPrimitive) { l.PushInteger(Convert.ToInt64(o)); return; }
            int meta = MetaOf(l, o.GetType());
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            if (ids.TryGetValue(o, out int id))
            {
                if (l.RawGetInteger(-1, id) == LuaType.UserData) { l.Remove(-2); return; }
                l.Pop(1);
            }
            else
            {
                id = ++nextId;
                ids[o] = id;
                objects[id] = o;
            }
            Marshal.WriteInt32(l.NewUserData(4), id);
            l.RawGetInteger(LuaRegistry.Index, meta);
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
        }

        public void PushUnityEngineVector3(IntPtr L, UnityEngine.Vector3 val)
        {
            LuaState l = LuaState.FromIntPtr(L);
            l.CreateTable(0, 3);
            l.PushNumber(val.x);
            l.SetField(-2, "x");
            l.PushNumber(val.y);
            l.SetField(-2, "y");
            l.PushNumber(val.z);
            l.SetField(-2, "z");
        }

        /// <summary>The C# object of a userdata that this translator made; null for any other value.</summary>
        public object FastGetCSObj(IntPtr L, int index)
        {
            LuaState l = LuaState.FromIntPtr(L);
            if (l.Type(index) != LuaType.UserData || l.GetMetaField(index, "__xlua") == LuaType.Nil) return null;
            l.Pop(1);
            objects.TryGetValue(Marshal.ReadInt32(l.ToUserData(index)), out object o);
            return o;
        }

        public bool Assignable<T>(IntPtr L, int index) { return Assignable(L, index, typeof(T)); }

        bool Assignable(IntPtr L, int index, Type type)
        {
            switch (LuaState.FromIntPtr(L).Type(index))
            {
                case LuaType.None:
                case LuaType.Nil: return !type.IsValueType;
                case LuaType.Number: return type.IsEnum || type.IsPrimitive && type != typeof(bool) || type == typeof(object);
                case LuaType.String: return type.IsAssignableFrom(typeof(string));
                case LuaType.Boolean: return type.IsAssignableFrom(typeof(bool));
                case LuaType.Function: return typeof(Delegate).IsAssignableFrom(type);
                case LuaType.Table: return IsStruct(type);
                case LuaType.UserData: return type.IsInstanceOfType(FastGetCSObj(L, index));
                default: return false;
            }
        }

        static bool IsStruct(Type type) { return type.IsValueType && !type.IsPrimitive && !type.IsEnum; }

        public void Get<T>(IntPtr L, int index, out T v) { v = (T)GetObject(L, index, typeof(T)); }

        /// <summary>
        /// The value at index for a parameter of the given type: nil is null, a number is converted to an enum or a
        /// numeric type, a table fills a struct's fields, a function becomes a delegate; otherwise the value as it is
        /// (the wrapper's cast then fails on a wrong one).
        /// </summary>
        public object GetObject(IntPtr L, int index, Type type)
        {
            LuaState l = LuaState.FromIntPtr(L);
            switch (l.Type(index))
            {
                case LuaType.Boolean: return l.ToBoolean(index);
                case LuaType.String: return l.ToString(index, false);
                case LuaType.UserData: return FastGetCSObj(L, index);
                case LuaType.Function: return typeof(Delegate).IsAssignableFrom(type) ? Bridge(l, index, type) : null;
                case LuaType.Number:
                    if (type.IsEnum) return Enum.ToObject(type, (long)l.ToNumber(index));
                    if (type.IsPrimitive) return Convert.ChangeType(l.ToNumber(index), type);
                    return l.IsInteger(index) ? l.ToInteger(index) : (object)l.ToNumber(index);
                case LuaType.Table:
                    if (!IsStruct(type)) return null;
                    object s = Activator.CreateInstance(type);
                    foreach (var field in type.GetFields())
                    {
                        l.GetField(index, field.Name);
                        if (l.IsNumber(-1)) field.SetValue(s, Convert.ChangeType(l.ToNumber(-1), field.FieldType));
                        l.Pop(1);
                    }
                    return s;
                default: return null;
            }
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            LuaState l = LuaState.FromIntPtr(L);
            switch (l.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil: return null;
                case LuaType.Function: return (T)(object)Bridge(l, index, typeof(T));
                default: return FastGetCSObj(L, index) as T ?? throw new InvalidCastException("a function or a " + typeof(T).Name + " expected");
            }
        }

        /// <summary>A delegate of the given type that calls the Lua function at index (held in the registry).</summary>
        Delegate Bridge(LuaState l, int index, Type type)
        {
            var key = (l.ToPointer(index), type);
            if (bridges.TryGetValue(key, out Delegate d)) return d;
            l.PushCopy(index);
            var call = new LuaCall { translator = this, fnRef = l.Ref(LuaRegistry.Index) };
            var ps = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            d = Expression.Lambda(type, Expression.Call(Expression.Constant(call), typeof(LuaCall).GetMethod("Invoke"), args), ps).Compile();
            return bridges[key] = d;
        }

        class LuaCall
        {
            internal ObjectTranslator translator;
            internal int fnRef;

            public void Invoke(object[] args)
            {
                if (translator.disposed) throw new ObjectDisposedException("LuaEnv");
                LuaState l = translator.state;
                int top = l.GetTop();
                l.RawGetInteger(LuaRegistry.Index, fnRef);
                foreach (object a in args) translator.Push(l.Handle, a);
                if (l.PCall(args.Length, 0, 0) != LuaStatus.OK)
                {
                    string message = l.ToString(-1, false);
                    l.SetTop(top);
                    throw new Exception(message);
                }
                l.SetTop(top);
            }
        }

        int Gc(IntPtr L)
        {
            LuaState l = LuaState.FromIntPtr(L);
            int id = Marshal.ReadInt32(l.ToUserData(1));
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            // The weak cache lost this userdata before its __gc; a newer userdata there for the same object keeps the id.
            if (l.RawGetInteger(-1, id) == LuaType.Nil && objects.Remove(id, out object o)) ids.Remove(o);
            return 0;
        }

        int ToStringMeta(IntPtr L)
        {
            LuaAPI.lua_pushstring(L, FastGetCSObj(L, 1)?.ToString());
            return 1;
        }

        /// <summary>Calls a delegate with the Lua arguments converted to its parameter types.</summary>
        int CallMeta(IntPtr L)
        {
            try
            {
                if (!(FastGetCSObj(L, 1) is Delegate d)) return LuaAPI.luaL_error(L, "attempt to call a C# object that is not a delegate");
                var ps = d.GetType().GetMethod("Invoke").GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) args[i] = GetObject(L, i + 2, ps[i].ParameterType);
                object result = d.DynamicInvoke(args);
                if (d.Method.ReturnType == typeof(void)) return 0;
                Push(L, result);
                return 1;
            }
            catch (Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + (e.InnerException ?? e));
            }
        }
    }

    /// <summary>
    /// Registration as the wrappers do it. Between Begin and End of an object the stack holds the metatable, then the
    /// method, getter and setter tables (METHOD_IDX, GETTER_IDX, SETTER_IDX); of a class, the class table (CLS_IDX),
    /// its metatable, then the static getter and setter tables. End sets __index/__newindex (LuaEnv's prelude) and
    /// puts the class table in CS.
    /// </summary>
    public static class Utils
    {
        public const int CLS_IDX = -4;
        public const int METHOD_IDX = -3;
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        public const int CLS_GETTER_IDX = -2;
        public const int CLS_SETTER_IDX = -1;

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            LuaState l = LuaState.FromIntPtr(L);
            translator.AddMeta(type, l);
            l.CreateTable(0, method_count);
            l.CreateTable(0, getter_count);
            l.CreateTable(0, setter_count);
        }

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer, lua_CSFunction csNewIndexer, Type base_type, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            SetMembers(LuaState.FromIntPtr(L), translator, false);
        }

        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            LuaState l = LuaState.FromIntPtr(L);
            l.CreateTable(0, class_field_count);
            l.NewTable();
            ObjectTranslatorPool.Instance.Find(L).PushFunction(l, creator.Invoke);
            l.SetField(-2, "__call");
            l.CreateTable(0, static_getter_count);
            l.CreateTable(0, static_setter_count);
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            LuaState l = LuaState.FromIntPtr(L);
            int cls = l.GetTop() - 3;
            l.GetGlobal("CS");
            l.PushCopy(cls);
            l.SetField(-2, type.FullName);
            l.Pop(1);
            SetMembers(l, translator, true);
        }

        /// <summary>The prelude's members(...) on the four registration slots, which it then pops.</summary>
        static void SetMembers(LuaState l, ObjectTranslator translator, bool isStatic)
        {
            int b = l.GetTop() - 3;
            l.RawGetInteger(LuaRegistry.Index, translator.membersRef);
            for (int i = 0; i < 4; i++) l.PushCopy(b + i);
            l.PushBoolean(isStatic);
            l.Call(5, 0);
            l.SetTop(b - 1);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func)
        {
            LuaState l = LuaState.FromIntPtr(L);
            l.PushString(name);
            ObjectTranslatorPool.Instance.Find(L).PushFunction(l, func.Invoke);
            l.RawSet(idx - 2);
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj)
        {
            LuaState l = LuaState.FromIntPtr(L);
            l.PushString(name);
            translator.Push(L, obj);
            l.RawSet(idx - 2);
        }
    }
}
