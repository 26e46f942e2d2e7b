// Stand-in for Unity UI's Graphic, MaskableGraphic, BaseMeshEffect, VertexHelper and UIVertex. There is no
// renderer: a graphic whose vertices are dirty is rebuilt in the frame's canvas step through OnPopulateMesh
// and then every mesh modifier on its object, and the result is kept in `vertices` and `indices`.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Holds only position, colour and uv0; Unity's UIVertex also carries normal, tangent and
    /// further uv channels.
    /// </summary>
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;

        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        readonly List<int> m_indices = new List<int>();

        public int currentVertCount { get { return m_verts.Count; } }

        public void Clear() { m_verts.Clear(); m_indices.Clear(); }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            m_verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2) { m_indices.Add(idx0); m_indices.Add(idx1); m_indices.Add(idx2); }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_verts.Count;
            for (int i = 0; i < 4; i++) m_verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        /// <summary>Replaces the mesh with a list of triangles, three vertices each (as Unity's does).</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            Clear();
            m_verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) m_indices.Add(i);
        }

        /// <summary>The mesh as a triangle list: one vertex for each index.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_indices) stream.Add(m_verts[i]);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_verts[i]; }

        internal UIVertex[] Vertices() { return m_verts.ToArray(); }
        internal int[] Indices() { return m_indices.ToArray(); }

        public void Dispose() { Clear(); }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper vh);
    }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        static readonly List<Graphic> s_graphics = new List<Graphic>();
        static Material s_defaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] bool m_verticesDirty = true;
        [NonSerialized] UIVertex[] m_builtVerts = new UIVertex[0];
        [NonSerialized] int[] m_builtIndices = new int[0];

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_defaultMaterial == null) s_defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_defaultMaterial;
            }
        }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering { get { return material; } }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        /// <summary>The vertices and triangle indices of the last rebuild.</summary>
        public UIVertex[] vertices { get { return m_builtVerts; } }
        public int[] indices { get { return m_builtIndices; } }

        protected override void OnEnable()
        {
            if (!s_graphics.Contains(this)) s_graphics.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable() { s_graphics.Remove(this); }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Both have empty bodies here, so only vertex changes lead to a rebuild; Unity's versions
        /// mark the layout for a rebuild and the material for an update on the canvas renderer.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { m_verticesDirty = true; }
        public virtual void SetMaterialDirty() { }

        /// <summary>
        /// Returns the rect unchanged; Unity's snaps it to whole pixels when the canvas is pixel
        /// perfect.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        /// <summary>A quad over the rect in this graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Rebuilds the mesh now: OnPopulateMesh, then every mesh modifier on this object, disabled ones too
        /// (as in Unity, each effect checks IsActive itself).</summary>
        public virtual void Rebuild()
        {
            m_verticesDirty = false;
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (IMeshModifier m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
            m_builtVerts = vh.Vertices();
            m_builtIndices = vh.Indices();
        }

        internal static void RebuildDirty()
        {
            foreach (Graphic g in s_graphics.ToArray())
                if (g && g.m_verticesDirty && g.isActiveAndEnabled)
                {
                    try { g.Rebuild(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        /// <summary>Whether a screen point counts as a hit on this graphic: inside its rect, and let through by every
        /// raycast filter on its object and above it, as Unity's Graphic.Raycast decides.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            // Unity's Graphic.Raycast also stops climbing at a canvas with override sorting and
            // lets a CanvasGroup block raycasts; this loop climbs to the root and only asks
            // raycast filters.
            if (!isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                    if (c is ICanvasRaycastFilter f && !f.IsRaycastLocationValid(sp, eventCamera)) return false;
                }
            }
            return true;
        }

        /// <summary>The raycast targets under a screen point, topmost first (later in the hierarchy draws on top).</summary>
        internal static List<RaycastResult> RaycastUnder(Vector2 position)
        {
            // Topmost is judged only by depth-first position under the graphic's own root
            // transform; Unity's GraphicRaycaster orders by canvas sorting order and then by each
            // graphic's depth within its canvas.
            List<KeyValuePair<int, Graphic>> hits = new List<KeyValuePair<int, Graphic>>();
            foreach (Graphic g in s_graphics.ToArray())
            {
                if (!g || !g.raycastTarget || !g.isActiveAndEnabled) continue;
                Canvas c = g.canvas;
                if (c == null) continue;
                Canvas root = c.rootCanvas;
                Camera cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, position, cam)) continue;
                if (!g.Raycast(position, cam)) continue;
                hits.Add(new KeyValuePair<int, Graphic>(DrawOrder(g.transform), g));
            }
            hits.Sort((a, b) => b.Key.CompareTo(a.Key));
            List<RaycastResult> results = new List<RaycastResult>();
            foreach (KeyValuePair<int, Graphic> h in hits)
                results.Add(new RaycastResult { gameObject = h.Value.gameObject });
            return results;
        }

        static int DrawOrder(Transform t)
        {
            int order = 0;
            Transform root = t.root;
            Count(root, t, ref order);
            return order;
        }

        static bool Count(Transform node, Transform target, ref int order)
        {
            if (node == target) return true;
            order++;
            for (int i = 0; i < node.childCount; i++)
                if (Count(node.GetChild(i), target, ref order)) return true;
            return false;
        }
    }

    /// <summary>
    /// Adds nothing here; Unity's MaskableGraphic is clipped by Mask and RectMask2D.
    /// </summary>
    public class MaskableGraphic : Graphic { }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
