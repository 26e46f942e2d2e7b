// Stand-in for Unity UI's Text and TextGenerator: a plain monospace layout (each character half the font
// size wide, one font size tall, four vertices a character), from the rect's top left, wrapping at the
// rect's width unless the horizontal overflow is Overflow. Rich-text tags are left out when rich text is on.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public bool richText;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public Color color;
    }

    public class TextGenerator
    {
        static readonly Regex s_tags = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>");
        readonly List<UI.UIVertex> m_verts = new List<UI.UIVertex>();

        public IList<UI.UIVertex> verts { get { return m_verts; } }

        static string Visible(string str, TextGenerationSettings s) { return s.richText ? s_tags.Replace(str ?? "", "") : str ?? ""; }
        static float CharWidth(TextGenerationSettings s) { return Math.Max(s.fontSize, 1) * 0.5f; }
        static float LineHeight(TextGenerationSettings s) { return Math.Max(s.fontSize, 1); }

        /// <summary>Each character's line and column, wrapping at the extents' width.</summary>
        static List<KeyValuePair<int, int>> Layout(string text, TextGenerationSettings s)
        {
            List<KeyValuePair<int, int>> cells = new List<KeyValuePair<int, int>>();
            float cw = CharWidth(s);
            int perLine = s.horizontalOverflow == HorizontalWrapMode.Wrap && s.generationExtents.x > 0
                ? Math.Max(1, (int)Math.Floor(s.generationExtents.x / cw + 1e-4f)) : int.MaxValue;
            int line = 0, col = 0;
            foreach (char c in text)
            {
                if (c == '\n') { cells.Add(new KeyValuePair<int, int>(line, col)); line++; col = 0; continue; }
                if (col >= perLine) { line++; col = 0; }
                cells.Add(new KeyValuePair<int, int>(line, col++));
            }
            return cells;
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_verts.Clear();
            string text = Visible(str, settings);
            float cw = CharWidth(settings), lh = LineHeight(settings);
            float left = -settings.pivot.x * settings.generationExtents.x;
            float top = (1f - settings.pivot.y) * settings.generationExtents.y;
            List<KeyValuePair<int, int>> cells = Layout(text, settings);
            for (int i = 0; i < cells.Count; i++)
            {
                float w = text[i] == '\n' ? 0f : cw;
                float x = left + cells[i].Value * cw, y = top - cells[i].Key * lh;
                Add(new Vector3(x, y), settings.color, new Vector2(0, 1));
                Add(new Vector3(x + w, y), settings.color, new Vector2(1, 1));
                Add(new Vector3(x + w, y - lh), settings.color, new Vector2(1, 0));
                Add(new Vector3(x, y - lh), settings.color, new Vector2(0, 0));
            }
            return true;
        }

        void Add(Vector3 p, Color c, Vector2 uv)
        {
            UI.UIVertex v = UI.UIVertex.simpleVert;
            v.position = p;
            v.color = c;
            v.uv0 = uv;
            m_verts.Add(v);
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            TextGenerationSettings s = settings;
            s.horizontalOverflow = HorizontalWrapMode.Overflow;
            string text = Visible(str, s);
            int widest = 0;
            foreach (KeyValuePair<int, int> cell in Layout(text, s)) widest = Math.Max(widest, cell.Value + 1);
            foreach (string line in text.Split('\n')) widest = Math.Max(widest, line.Length);
            return widest * CharWidth(s);
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            string text = Visible(str, settings);
            if (text.Length == 0) return 0f;
            int lines = 0;
            foreach (KeyValuePair<int, int> cell in Layout(text, settings)) lines = Math.Max(lines, cell.Key + 1);
            if (text.EndsWith("\n")) lines++;
            return lines * LineHeight(settings);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [NonSerialized] protected bool m_DisableFontTextureRebuiltCallback;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [NonSerialized] TextGenerator m_generator;
        [NonSerialized] TextGenerator m_layoutGenerator;

        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
        /// <summary>
        /// These are plain auto-properties here, so changing one marks nothing dirty, unlike
        /// Unity's Text, whose setters for them mark the graphic dirty for a rebuild.
        /// </summary>
        public bool supportRichText { get; set; } = true;
        public bool alignByGeometry { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        public float pixelsPerUnit
        {
            get { Canvas c = canvas; return c != null ? c.scaleFactor : 1f; }
        }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? "";
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public TextGenerator cachedTextGenerator { get { return m_generator ?? (m_generator = new TextGenerator()); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return m_layoutGenerator ?? (m_layoutGenerator = new TextGenerator()); } }

        public virtual float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }

        public virtual float preferredHeight
        {
            get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0f))) / pixelsPerUnit; }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = m_Font, fontSize = m_FontSize, richText = supportRichText,
                horizontalOverflow = horizontalOverflow, verticalOverflow = verticalOverflow, generationExtents = extents,
                pivot = rectTransform.pivot, color = color,
            };
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (m_Font == null) return;
            Rect r = rectTransform.rect;
            TextGenerator gen = cachedTextGenerator;
            // Positions stay in generator units; Unity's Text generates at the canvas scale factor
            // and multiplies each vertex by one over pixelsPerUnit, so the two differ on a scaled
            // canvas.
            gen.Populate(m_Text, GetGenerationSettings(r.size));
            IList<UIVertex> verts = gen.verts;
            for (int i = 0; i + 3 < verts.Count; i += 4)
            {
                UIVertex[] quad = { verts[i], verts[i + 1], verts[i + 2], verts[i + 3] };
                toFill.AddUIVertexQuad(quad);
            }
        }
    }
}
