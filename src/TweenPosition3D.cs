/*
 * Moves m_rc from from (or its current position) to to, in local or world coordinates as localMove
 * selects.
 */
using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Position3D")]
public class TweenPosition3D : TweenBase
{
	[Space(5f)]
	[Header("Position3D")]
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;

	public bool localMove = false;

	protected override Tweener OnTween()
	{
		if(!m_rc) {
			return null;
		}

		if(localMove) {
			Vector3 t = m_rc.localPosition;
			Vector3 s = currentAsFrom ? t : from;
			// The start is set before the tween is built, so the move begins there and not where
			// the object was.
			m_rc.localPosition = s;
			return m_rc.DOLocalMove(to, duration);
		}
		else {
			Vector3 t = m_rc.position;
			Vector3 s = currentAsFrom ? t : from;
			m_rc.position = s;
			return m_rc.DOMove(to, duration);
		}
	}
}
