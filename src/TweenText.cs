/*
 * Animates a Text's content in one of two modes. In whole mode the text is cleared and str_start
 * plus extension is typed in. In extension mode str_start is shown at once and only extension is
 * typed after it through ExtensionChanged. Both modes pass scrambleMode and scrambleChars to the
 * typing, and supportRichText is copied to the Text before it starts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tween/Tween Text")]
public class TweenText : TweenBase
{
	[Space(5f)]
	[Header("content of text component")]
	public string str_start;
	[Tooltip("if value equals to empty, will be rendered with one by one mode")]
	public string extension;

	[Tooltip("default value is none.")]
	public ScrambleMode scrambleMode;

    [Tooltip("if not empty. will use this as scamble value.")]
    public string scrambleChars = "";

    [Tooltip("support rich text")]
    public bool supportRichText = true;

	[Tooltip("animation mode of text")]
	public EAnimMode animationMode = EAnimMode.whole;
	public enum EAnimMode
	{
		whole,
		extension,
	}


	Text m_text;

	/// <summary>
	/// This is the getter for the extension tween, so each play types the extension starting from
	/// an empty string.
	/// </summary>
	string GetDefault()
	{
		return "";
	}

    void ExtensionChanged(string val)
    {
		if (isKilled)
			return;
        m_text.text = string.Format("{0}{1}", str_start, val);
    }

    protected override Tweener OnTween()
	{
		if(!m_text) {
			m_text = GetComponent<Text>();
		}

		if(!m_text) {
			return null;
		}

        m_text.supportRichText = this.supportRichText;

		switch(animationMode) {
			case EAnimMode.whole: {
					var txt_val = string.Format("{0}{1}", str_start, extension);
					m_text.text = "";
					return m_text.DOText(txt_val, duration, supportRichText, scrambleMode, scrambleChars);
				}

			case EAnimMode.extension: {
					m_text.text = this.str_start;
					// SetTarget ties the tween to m_text, so DOTween calls that use the Text as
					// target also reach this tween.
					var t = DOTween.To(GetDefault, ExtensionChanged, this.extension, this.duration).SetOptions(supportRichText, scrambleMode, scrambleChars).SetTarget(m_text);
                    return t;
                }

		}

		// An animationMode outside the two listed values produces no tween.
		return null;
	}
}//class end
