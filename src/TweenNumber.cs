/*
 * Counts a Text's number from from to to, writing prefix, the floored value and extension on each
 * step.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

[AddComponentMenu("Tween/Tween Number")]
public class TweenNumber : TweenBase
{
	[Space(5f)]
	[Header("number")]
	public float from;

	public float to;

	public string extension;

	public string prefix;

	Text m_text;

	bool isNaN;

	protected override Tweener OnTween()
	{
		if(m_text == null) {
			m_text = transform.GetComponent<Text>();
		}

		// The quotient is NaN for example when both ends are 0 (0/0). In that case every step
		// shows to instead of the floored running value.
		isNaN = float.IsNaN(from / to);
		m_text.text = string.Format("{0}{1}{2}", prefix, from, extension);
		duration = (duration <= 0) ? 0.06f : duration;

		return DOTween.To(new DOSetter<float>(OnSetString), from, to, duration);
	}

	void OnSetString(float value)
	{
		double shown = 0d;
		if(!isNaN)
			shown = Math.Floor(value);
		else
			shown = to;

		m_text.text = string.Format("{0}{1}{2}", prefix, shown, extension);
	}

}
