// Stand-ins for Unity's script attributes. RequireComponent is read by GameObject.AddComponent;
// the editor-only ones carry no behaviour.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's script attributes as markers; unlike Unity's, HeaderAttribute, TooltipAttribute,
    /// SpaceAttribute, TextAreaAttribute and AddComponentMenu here drop their arguments, and
    /// RequireComponent takes at most two types where Unity's also takes three.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    /// <summary>Stand-in for LayerMask: Unity's built-in layer names, and the project's named layers from its
    /// layer setting (the Resources file "TagManager", one "index=name" a line).</summary>
    public struct LayerMask
    {
        static readonly string[] s_builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(s_builtIn, layerName);
            if (i >= 0 && layerName.Length > 0) return i;
            TextAsset setting = Resources.Load<TextAsset>("TagManager");
            foreach (string line in setting == null ? new string[0] : setting.text.Split('\n'))
            {
                string[] kv = line.Trim().Split('=');
                if (kv.Length == 2 && kv[1] == layerName) return int.Parse(kv[0]);
            }
            return -1;
        }
    }
}
