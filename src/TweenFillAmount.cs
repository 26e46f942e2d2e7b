/*
 * Tweens an Image's fillAmount from from (or its current fill) to to, and ForceUpdate can retarget
 * the bar while it is in use.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tween/Tween Fill Amount")]
public class TweenFillAmount : TweenBase
{
	[Space(5f)]
	[Header("Fill Amount")]
	public float from = 0;

	public float to = 1;

	Image m_image;

	protected override Tweener OnTween()
	{
		if(!m_image) {
			m_image = gameObject.GetComponentDefault<Image>();
		}

		float s = currentAsFrom ? m_image.fillAmount : from;
		m_image.fillAmount = s;

		return m_image.DOFillAmount(to, m_duration);
	}
	public void ForceUpdate(float end)
	{
		if(end == to) {
			return;
		}

		// If the bar already shows end, only a full value of 1 fires onComplete. Otherwise the
		// tween restarts from the current fill, so a fill of 0.4 with end 0.7 runs from 0.4 to
		// 0.7.
		if(end == m_image.fillAmount) {
			if(end == 1) {
				onComplete?.Invoke();
			}
			return;
		}

		to = end;
		var start = m_image.fillAmount;
		m_t.ChangeValues(start, end, duration);
		PlayForward();
	}
}//class end
