using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a UI Graphic's colour, either directly or through its own material instance when richText
/// is set.
/// </summary>
[AddComponentMenu("Tween/Tween Color")]
public class TweenColor : TweenBase
{
	[Space(5f)][Header("RichText")]
	public bool richText = false;

	[Space(5f)]
	[Header("Color")]
	public Color from = new Color(1f, 1f, 1f, 0f);

	public Color to = new Color(1f, 1f, 1f, 1f);

	Graphic m_graphic;

	Material mat;

	protected override Tweener OnTween()
	{
		if(!m_graphic) {
			m_graphic = GetComponent<Graphic>();
		}
		if(!m_graphic) {
			return null;
		}

		Color s = currentAsFrom ? m_graphic.color : from;

		m_graphic.color = s;

		// A material copy is made once, reused on later plays and destroyed with the component, so
		// the fade does not change the material shared by other graphics.
		if(richText) {
			if(mat == null) {
				mat = new Material(m_graphic.material);
				mat.hideFlags = HideFlags.HideAndDontSave;
				m_graphic.material = mat;
			}
			m_graphic.materialForRendering.color = s;
			return m_graphic.materialForRendering.DOColor(to, duration);
		}
		else {
			return m_graphic.DOColor(to, duration);
		}
	}

	void OnDestroy() {
		if(mat != null) {
			Destroy(mat);
		}
	}
}//class end
