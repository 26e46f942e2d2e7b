// Stand-in for Unity's Shader, Material and MaterialPropertyBlock: no renderer here, so they store the
// properties that scripts set and give them back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        Shader(string name) { this.name = name; }

        /// <summary>The shader of that name (every name is known: there is no renderer to lack one).</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!s_shaders.TryGetValue(name, out s) || !s) s_shaders[name] = s = new Shader(name);
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                int id;
                // IDs count up from 1 in the order names are first asked for; Unity's IDs are
                // other values, so only the equality of IDs for the same name carries over.
                if (!s_ids.TryGetValue(name, out id)) s_ids[name] = id = s_ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>Typed property storage shared by Material and MaterialPropertyBlock.</summary>
    public class PropertySheet
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal T Get<T>(int id, T fallback) { object v; return values.TryGetValue(id, out v) && v is T t ? t : fallback; }
        internal void Set(int id, object value) { values[id] = value; }
    }

    public class Material : Object
    {
        [NonSerialized] PropertySheet m_sheet = new PropertySheet();
        Shader m_shader;

        public Material(Shader shader) { m_shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            m_shader = source.m_shader;
            name = source.name;
            foreach (KeyValuePair<int, object> kv in source.m_sheet.values) m_sheet.values[kv.Key] = kv.Value;
        }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        static int Id(string name) { return Shader.PropertyToID(name); }

        public void SetFloat(string name, float value) { SetFloat(Id(name), value); }
        public void SetFloat(int nameID, float value) { m_sheet.Set(nameID, value); }
        public float GetFloat(string name) { return GetFloat(Id(name)); }
        public float GetFloat(int nameID) { return m_sheet.Get(nameID, 0f); }

        public void SetVector(string name, Vector4 value) { SetVector(Id(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_sheet.Set(nameID, value); }
        public Vector4 GetVector(string name) { return GetVector(Id(name)); }
        public Vector4 GetVector(int nameID) { object v; m_sheet.values.TryGetValue(nameID, out v); return v is Vector4 x ? x : new Vector4(); }

        public void SetColor(string name, Color value) { SetColor(Id(name), value); }
        public void SetColor(int nameID, Color value) { m_sheet.Set(nameID, value); }
        public Color GetColor(string name) { return GetColor(Id(name)); }
        public Color GetColor(int nameID) { object v; m_sheet.values.TryGetValue(nameID, out v); return v is Color c ? c : v is Vector4 x ? new Color(x.x, x.y, x.z, x.w) : Color.white; }

        public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Id(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { m_sheet.Set(-nameID * 2, value); }
        public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Id(name)); }
        public Vector2 GetTextureOffset(int nameID) { return m_sheet.Get(-nameID * 2, Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { SetTextureScale(Id(name), value); }
        public void SetTextureScale(int nameID, Vector2 value) { m_sheet.Set(-nameID * 2 - 1, value); }
        public Vector2 GetTextureScale(string name) { return GetTextureScale(Id(name)); }
        public Vector2 GetTextureScale(int nameID) { return m_sheet.Get(-nameID * 2 - 1, Vector2.one); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertySheet sheet = new PropertySheet();

        public void SetColor(int nameID, Color value) { sheet.Set(nameID, value); }
        public Color GetColor(int nameID) { return sheet.Get(nameID, Color.clear); }
        public void SetFloat(int nameID, float value) { sheet.Set(nameID, value); }
        public float GetFloat(int nameID) { return sheet.Get(nameID, 0f); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            sheet.values.Clear();
            foreach (KeyValuePair<int, object> kv in other.sheet.values) sheet.values[kv.Key] = kv.Value;
        }
    }
}
