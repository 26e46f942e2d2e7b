// Stand-in for UnityEngine.AndroidJavaClass. The Java side is the device, which is not here: a static call is
// logged with its class, method and arguments and answers the return type's default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made so far, as "class.method(arg, ...)", for the host to read.</summary>
        public static readonly List<string> calls = new List<string>();

        readonly string m_className;

        public AndroidJavaObject(string className) { m_className = className; }

        string Record(string methodName, object[] args)
        {
            string call = m_className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")";
            lock (calls) calls.Add(call);
            Debug.Log("AndroidJavaClass " + call);
            return call;
        }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return default(ReturnType);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
