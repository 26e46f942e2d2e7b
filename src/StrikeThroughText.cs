/*
 * This is a UI Text that draws strike-through lines over spans marked <s>...</s>. Setting text, or
 * Start for the serialized value, runs GetOutputText. That method strips the tags into m_Text and
 * records each span as a range of glyph vertex indices in pooled StrikeInfo objects. On a mesh
 * rebuild, OnPopulateMesh first lets base Text emit the glyph quads. DealStrikeInfo then reads
 * those vertices back, groups each span into one box per rendered line, and appends a coloured
 * quad across the middle of each box. The preferred-size overrides measure the stripped text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// 带删除线的Text
/// </summary>
public class StrikeThroughText : Text
{
    /// <summary>
    /// Reused buffer for one strike-line quad; it is refilled for each box before AddUIVertexQuad.
    /// </summary>
    private readonly UIVertex[] m_TempVerts = new UIVertex[4];

    /// <summary>
    /// The lazy match ends at the first &lt;/s&gt;, so "&lt;s&gt;a&lt;/s&gt;b&lt;s&gt;c&lt;/s&gt;"
    /// gives two spans rather than one span that also covers b.
    /// </summary>
    private static readonly Regex s_StrikeRegex = new Regex(@"<s>(.+?)</s>");

    private StringBuilder _textBuilder = new StringBuilder();
    private UIVertex _tempVertex = UIVertex.simpleVert;
    private List<int> _lastRenderIndexs = new List<int>();
    private readonly List<StrikeInfo> m_strikeInfo = new List<StrikeInfo>();

    /// <summary>
    /// Tagged source text, edited in the inspector. m_Text holds the stripped version that base
    /// Text renders.
    /// </summary>
    [TextArea (3, 10), SerializeField]
    protected string _text = string.Empty;

    [SerializeField] private Color m_strikeColor = Color.red;

    public Color strikeColor { get { return m_strikeColor; } }

    /// <summary>
    /// The getter returns the stripped m_Text. After setting "a&lt;s&gt;b&lt;/s&gt;", reading text
    /// gives "ab", while _text keeps the tags.
    /// </summary>
    public override string text
    {
        get
        {
            return m_Text;
        }
        set
        {
            // An empty value clears the rendered text, then _text itself is set to the empty
            // value below.
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(this._text))
                    this._text = "";
                this.m_Text = GetOutputText(value);
                this.SetVerticesDirty();
                this.SetLayoutDirty();
            }
            else
            {
                this.m_Text = GetOutputText(value);
                this.SetVerticesDirty();
                this.SetLayoutDirty();
            }

            _text = value;
        }
    }

    /// <summary>
    /// Rich text is forced on, so any other rich-text tags in the string are interpreted by base
    /// Text.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        this.supportRichText = true;
        this.alignByGeometry = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Converts the serialized _text once at startup, because inspector edits never pass through
    /// the text setter.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        this.m_Text = GetOutputText(this._text);
        this.SetVerticesDirty();
        this.SetLayoutDirty();
    }

    /// <summary>
    /// base.OnPopulateMesh must run first, since DealStrikeInfo reads the glyph vertices it has
    /// just written. The flag stays set for as long as DealStrikeInfo runs, and DealStrikeInfo
    /// populates a second TextGenerator with the same font.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (this.font == null)
            return;
        base.OnPopulateMesh(toFill);
        m_DisableFontTextureRebuiltCallback = true;
        DealStrikeInfo(toFill);
        m_DisableFontTextureRebuiltCallback = false;
    }

    /// <summary>
    /// Measured with no size limit. A width at or above the rect's sizeDelta.x is capped to it
    /// unless horizontal overflow is Overflow. For example, 300 against 200 with Wrap returns 200,
    /// while 150 is returned unchanged.
    /// </summary>
    public override float preferredWidth
    {
        get
        {
            var settings = this.GetGenerationSettings(Vector2.zero);
            float width = this.cachedTextGeneratorForLayout.GetPreferredWidth(this.m_Text, settings) / this.pixelsPerUnit;
            if (!(width < this.rectTransform.sizeDelta.x) && this.horizontalOverflow != HorizontalWrapMode.Overflow)
                return this.rectTransform.sizeDelta.x;
            return width;
        }
    }

    /// <summary>
    /// Measured at the current rect width. A height below sizeDelta.y is raised to it unless
    /// vertical overflow is Overflow: 40 against 100 returns 100, so in that mode the result never
    /// drops under the rect's own height.
    /// </summary>
    public override float preferredHeight
    {
        get
        {
            TextGenerationSettings generationSettings = this.GetGenerationSettings(new Vector2(this.rectTransform.rect.size.x, 0.0f));
            float height = this.cachedTextGeneratorForLayout.GetPreferredHeight(this.m_Text, generationSettings) / this.pixelsPerUnit;
            if (height < this.rectTransform.sizeDelta.y && this.verticalOverflow != VerticalWrapMode.Overflow)
                return this.rectTransform.sizeDelta.y;
            return height;
        }
    }

    /// <summary>
    /// Each call first returns the previous spans to the pool, so m_strikeInfo only ever describes
    /// the latest text. Empty input leaves the list empty and returns "".
    /// </summary>
    private string GetOutputText(string inputText)
    {
        ReleaseStrikeInfos();

        if (string.IsNullOrEmpty(inputText)) return "";

        _textBuilder.Remove(0, _textBuilder.Length);
        int lastIndex = 0;
        foreach (Match match in s_StrikeRegex.Matches(inputText))
        {
            _textBuilder.Append(inputText.Substring(lastIndex, match.Index - lastIndex));
            // Indices count four vertices per character of the stripped text. For "ab<s>cd</s>e",
            // "ab" is appended first, so start = 2*4 = 8. After "cd", end = 4*4 = 16. The span
            // covers vertices 8 to 15, and the output is "abcde".
            int startIndex = _textBuilder.Length * 4;
            string content = match.Groups[1].Value;
            // Removes tags left inside the lazy match: "<s>a<s>b</s>" matches with group "a<s>b",
            // which becomes "ab".
            content = content.Replace("<s>", "").Replace("</s>", "");
            _textBuilder.Append(content);
            int endIndex = _textBuilder.Length * 4;
            var info = Pool<StrikeInfo>.Get();
            info.StartIndex = startIndex;
            info.EndIndex = endIndex;
            m_strikeInfo.Add(info);
            lastIndex = match.Index + match.Length;
        }

        // Appends the tail after the last match, or the whole input when nothing matched.
        _textBuilder.Append(inputText.Substring(lastIndex, inputText.Length - lastIndex));
        return _textBuilder.ToString();
    }

    /// <summary>
    /// Works in two passes: first it turns each span's vertex range into boxes, then it draws one
    /// quad per box.
    /// </summary>
    private void DealStrikeInfo(VertexHelper toFill)
    {
        if (m_strikeInfo.Count > 0)
        {
            for (int i = 0; i < m_strikeInfo.Count; i++)
            {
                // Boxes are rebuilt on every mesh pass. A span starting past the generated
                // vertices, for example in text cut off by the rect, gets no boxes.
                m_strikeInfo[i].Boxes.Clear();
                if (m_strikeInfo[i].StartIndex >= toFill.currentVertCount)
                {
                    continue;
                }

                toFill.PopulateUIVertex(ref _tempVertex, m_strikeInfo[i].StartIndex);
                var pos = _tempVertex.position;
                var bounds = new Bounds(pos, Vector3.zero);

                for (int j = m_strikeInfo[i].StartIndex + 1; j < m_strikeInfo[i].EndIndex; j++)
                {
                    if (j >= toFill.currentVertCount)
                    {
                        break;
                    }

                    toFill.PopulateUIVertex(ref _tempVertex, j);

                    pos = _tempVertex.position;
                    // A vertex left of the box's minimum x means the span has wrapped onto a new
                    // line, so the current box is closed and a new one starts at that vertex.
                    // Within one line, each vertex only extends the box.
                    if (pos.x < bounds.min.x)
                    {
                        m_strikeInfo[i].Boxes.Add(new Rect(bounds.min, bounds.size));
                        bounds = new Bounds(pos, Vector3.zero);
                    }
                    else
                    {
                        bounds.Encapsulate(pos);
                    }
                }

                // Closes the last open box, so a span that stays on one line yields exactly one
                // box.
                m_strikeInfo[i].Boxes.Add(new Rect(bounds.min, bounds.size));
            }

            var size = rectTransform.rect.size;
            var setting = GetGenerationSettings(size);
            // The generator lays out a single "-" only to supply four template vertices; their
            // colour and positions are overwritten below, and the generator goes back to the pool
            // afterwards.
            var workTextGenerator = Pool<TextGenerator>.Get();
            workTextGenerator.Populate("-", setting);
            var lines = workTextGenerator.verts;
            Vector2 pos1 = Vector2.zero;
            float width = 0;
            for (int i = 0; i < m_strikeInfo.Count; i++)
            {
                for (int j = 0; j < m_strikeInfo[i].Boxes.Count; j++)
                {
                    pos1 = m_strikeInfo[i].Boxes[j].position;
                    // Each line starts at the middle of its own box, and is fontSize/4 thick: 6
                    // for size 24.
                    pos1.y = pos1.y + m_strikeInfo[i].Boxes[j].height * 0.5f;
                    width = m_strikeInfo[i].Boxes[j].width;
                    // The corners run top-left, top-right, bottom-right, bottom-left, with the top
                    // edge fontSize/4 above the box's middle.
                    var poses = new Vector3[4]
                    {
                        pos1 + new Vector2(0, fontSize * 0.25f),
                        pos1 + new Vector2(0, fontSize * 0.25f) + new Vector2(width, 0),
                        pos1 + new Vector2(width, 0),
                        pos1
                    };
                    // The quad is added only once all four corners are filled.
                    for (int k = 0; k < 4; k++)
                    {
                        m_TempVerts[k] = lines[k];
                        m_TempVerts[k].color = strikeColor;
                        m_TempVerts[k].position = poses[k];
                        if (k == 3)
                        {
                            toFill.AddUIVertexQuad(m_TempVerts);
                        }
                    }
                }
            }

            Pool<TextGenerator>.Release(workTextGenerator);
        }
        else
        {
            GetOutputText(_text);
        }
    }

    /// <summary>
    /// Returns every span object to the shared pool and empties the list; those objects must not be
    /// used after this.
    /// </summary>
    void ReleaseStrikeInfos()
    {
        for (int i = 0; i < m_strikeInfo.Count; i++)
        {
            Pool<StrikeInfo>.Release(m_strikeInfo[i]);
        }

        m_strikeInfo.Clear();
    }
}

/// <summary>
/// One strike-through span: a range of glyph vertex indices set by GetOutputText, plus the per-line
/// boxes that DealStrikeInfo derives from it on each mesh pass.
/// </summary>
public class StrikeInfo
{
    //删除线起始位置
    public int StartIndex;

    //删除线结束位置
    public int EndIndex;

    //删除线包围盒
    public readonly List<Rect> Boxes = new List<Rect>();
}
