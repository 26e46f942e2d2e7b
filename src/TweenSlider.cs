/*
 * Tweens a Slider's value from from (or its current value) to to. When a Text is assigned, it
 * shows the value as a whole percentage. ForceUpdate retargets the tween while it is in use.
 */
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

[AddComponentMenu("Tween/Tween Slider")]
public class TweenSlider : TweenBase
{
	[Space(5f)]
	[Header("values")]
	public float from;

	public float to;

	[Space(5f)]
	[Header("progress text")]
	[SerializeField]
	Text m_text;

	Slider slider;

	protected override Tweener OnTween()
	{
		if(slider == null) {
			slider = GetComponent<Slider>();
		}

		float t = slider.value;
		float s = currentAsFrom ? t : from;
		slider.value = s;
		// The label floors value times 100, so 0.999 shows 99% and only 1 shows 100%.
		return DOTween.To(new DOSetter<float>(value => { slider.value = value; if(m_text != null) { m_text.text = string.Format("{0}%", Mathf.FloorToInt(value * 100)); } }), s, to, duration);
	}

	public void ForceUpdate(float end)
	{
		if(end == to) {
			return;
		}

		// If the slider already shows end, only a value of 1 fires onComplete.
		if(end == slider.value) {
			if(end == 1) {
				Debug.Log("ForceUpdate onComplete");
				onComplete?.Invoke();
			}
			return;
		}

		to = end;

		var start = slider.value;
		// The running tween is re-aimed from the slider's current value. When it is gone, the
		// current value is kept in from and PlayForward is still called.
		if(m_t != null) {
			m_t = m_t.ChangeValues(start, end, duration);
		}
		else {
			Debug.LogError("tween has been killed, please recreate it");
			from = slider.value;
		}
		PlayForward();
	}

}
