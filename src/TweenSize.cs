using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Size")]
public class TweenSize : TweenBase
{
	[Space(5f)]
	[Header("Size")]
	public Vector2 from = new Vector2(0, 0);
	public Vector2 to = new Vector2(0, 0);

	private Vector2 m_now;

	protected override Tweener OnTween()
	{
		if(!m_rc) {
			return null;
		}

		// The size is read from the rect and applied with SetSizeWithCurrentAnchors, so it is the
		// visible rect size even under stretched anchors.
		Vector2 t = currentAsFrom ? m_rc.rect.size : from;

		Vector2 to = this.to;

		m_rc.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, t.x);
		m_rc.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, t.y);
		m_now = t;
		// The getter reads m_now, so the tween starts from the size just applied.
		return DOTween.To(() => { return m_now; }, SetAnchoredSize, to, duration);
	}

	void SetAnchoredSize(Vector2 size)
	{
		m_now = size;
		m_rc.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_now.x);
		m_rc.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_now.y);
	}
}//class end
