/*
 * Moves m_rc's anchoredPosition from from (or its current position) to to.
 */
using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Position")]
public class TweenPosition : TweenBase
{
	[Space(5f)]
	[Header("Position")]
	public Vector2 from = new Vector2(0, 0);
	public Vector2 to = new Vector2(0, 0);

	public bool lockX = false;

	public bool lockY = false;

	protected override Tweener OnTween()
	{
		if(!m_rc || (lockX == true && lockY == true)) {
			return null;
		}
		Vector2 t = m_rc.anchoredPosition;
		Vector2 s = currentAsFrom ? t : from;

		// A locked axis keeps its current value at both ends and also overwrites that axis of to,
		// so the change remains on later plays.
		if(lockX) {
			s.x = t.x;
			to.x = t.x;
		}
		if(lockY) {
			s.y = t.y;
			to.y = t.y;
		}

		m_rc.anchoredPosition = s;

		return m_rc.DOAnchorPos(to, duration, false);
	}
}//class end
