/*
 * Scales the transform from from (or its current scale) to to. With startVisible the object is
 * activated first, so the whole scale is seen.
 */
using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Scale")]
public class TweenScale : TweenBase
{
	[Space(5f)]
	[Header("Scale")]
	public Vector3 from;
	public Vector3 to;

	public bool startVisible = true;

	protected override Tweener OnTween()
	{
		if(startVisible) {
			gameObject.SetActive(true);
		}

        Vector3 s = currentAsFrom ? transform.localScale : from;

        transform.localScale = s;


		return transform.DOScale(to, duration);
	}
}
