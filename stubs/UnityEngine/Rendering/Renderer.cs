// Stand-in for Unity's renderers: no drawing here; they keep their materials, property block, colour,
// sprite and line points for the scripts that read them back.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_sharedMaterial;
        [NonSerialized] MaterialPropertyBlock m_block = new MaterialPropertyBlock();

        public Material sharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
        public bool enabled { get; set; } = true;

        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (m_sharedMaterial != null && !m_sharedMaterial.name.EndsWith(" (Instance)"))
                    m_sharedMaterial = new Material(m_sharedMaterial) { name = m_sharedMaterial.name + " (Instance)" };
                return m_sharedMaterial;
            }
            set { m_sharedMaterial = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_block); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block.CopyFrom(properties); }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        Sprite m_sprite;
        Vector2? m_size;

        public Color color { get; set; } = Color.white;
        public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }

        /// <summary>The drawn size in world units: the sprite's size unless set.</summary>
        public Vector2 size
        {
            get { return m_size ?? (m_sprite != null ? m_sprite.bounds.size : Vector3.zero); }
            set { m_size = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return m_positions.Length; }
            set { Array.Resize(ref m_positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < m_positions.Length && i < positions.Length; i++) m_positions[i] = positions[i];
        }

        public Vector3 GetPosition(int index) { return m_positions[index]; }
    }
}
